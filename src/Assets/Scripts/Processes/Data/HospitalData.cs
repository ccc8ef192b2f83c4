/*
 * Tracks one hospital's confirmed and asymptomatic patients against its capacity, together with
 * its build countdown; while buildLeftDays is above zero the hospital counts as having no room.
 * GameData spreads patients over its hospital list through these methods.
 */
using UnityEngine;

[System.Serializable]
public class HospitalData {

    /// <summary>
    /// Static, so it is shared by all hospitals and is not part of any instance's serialized data;
    /// GetNextId increments it before returning, so the first id is 1.
    /// </summary>
    public static int nextId;
    
    public int id;
    public string name;
    public int positiveNum;
    public int asymptomaticNum;
    public int capacity;
    public int buildLeftDays;
    public int buildTotalDays;

    public bool HasLeftCapacity()
    {
        return buildLeftDays <= 0 && positiveNum + asymptomaticNum < capacity;
    }

    public int GetLeftCapacity()
    {
        if (buildLeftDays > 0)
        {
            return 0;
        }
        return capacity - positiveNum - asymptomaticNum;
    }

    /// <summary>
    /// Adds patients without checking capacity or build state; GameData.UseHospitalCapacity limits
    /// the amount to GetLeftCapacity before calling this.
    /// </summary>
    public void UseCapacity(int value, bool positive)
    {
        if (positive)
        {
            positiveNum += value;
        }
        else
        {
            asymptomaticNum += value;
        }
    }

    /// <summary>
    /// Returns the part of value that could not be released here. A hospital under construction
    /// returns all of it. With 3 confirmed patients, releasing 5 empties the ward and returns 2.
    /// </summary>
    public int ReleaseCapacity(int value, bool positive)
    {
        if (buildLeftDays > 0)
        {
            return value;
        }
        if (positive)
        {
            if (positiveNum >= value)
            {
                positiveNum -= value;
                return 0;
            }
            else
            {
                value -= positiveNum;
                positiveNum = 0;
                return value;
            }
        }
        else
        {
            if (asymptomaticNum >= value)
            {
                asymptomaticNum -= value;
                return 0;
            }
            else
            {
                value -= asymptomaticNum;
                asymptomaticNum = 0;
                return value;
            }
        }
    }

    public static int GetNextId()
    {
        nextId += 1;
        return nextId;
    }
}

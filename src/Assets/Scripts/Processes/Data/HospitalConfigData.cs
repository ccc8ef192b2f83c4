/*
 * Serializable settings for one hospital size, with its capacity, price and build time; ids 1 to 3
 * name the small, middle and big sizes.
 */
using UnityEngine;

[System.Serializable]
public class HospitalConfigData
{
    public const int ID_SMALL = 1;
    public const int ID_MIDDLE = 2;
    public const int ID_BIG = 3;
    
    public int id;
    public int capacity;
    public int money;
    public int time;
}

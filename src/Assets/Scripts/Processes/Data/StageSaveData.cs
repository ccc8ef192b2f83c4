/*
 * Stores a player's saved stage progress for three stage modes: one stage id for the default mode,
 * one for reverse mode, and one stage id per speed for speed mode. GetCurrentStageId and
 * SetCurrentStageId choose the slot from the mode constant. In speed mode both read the key from
 * GetSpeed, so speed must be set before reading or writing that mode's progress. The dictionary
 * and the obstacle list are created on first write, so a null collection reads as empty.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class StageSaveData
{
    public static StageSaveData Instance;

    //start of config
    public int stageId;

    public int reverseStageId;

    /// <summary>
    /// Maps a speed value to the stage id reached at that speed; it stays null until the first
    /// speed-mode write.
    /// </summary>
    public Dictionary<int, int> speedStageDict;
    //end of config

    //start of state
    public int speed;

    public int speedMaxStageId;

    public int speedMaxSpeedId;

    public LinkedList<ObstacleData> adObstacleDatas;
    //end of state

    public int GetCurrentStageId(int stageMode)
    {
        switch (stageMode) 
        {
            case Constant.STAGE_MODE_REVERSE:
                return reverseStageId;
            case Constant.STAGE_MODE_SPEED:
                if (speedStageDict == null) 
                {
                    return 0;
                }
                // A speed with no entry leaves currentStageId at 0, the same result as a null
                // dictionary.
                speedStageDict.TryGetValue(GetSpeed(), out int currentStageId);
                return currentStageId;
            default:
                return stageId;
        }
    }

    public void SetCurrentStageId(int stageMode, int newStageId)
    {
        switch (stageMode)
        {
            case Constant.STAGE_MODE_REVERSE:
                reverseStageId = newStageId;
                break;
            case Constant.STAGE_MODE_SPEED:
                if (speedStageDict == null)
                {
                    // Created here on first use so that saved data without speed progress can
                    // still be written.
                    speedStageDict = new Dictionary<int, int>();
                }
                speedStageDict[GetSpeed()] = newStageId;
                break;
            default:
                stageId = newStageId;
                break;
        }
    }

    public void AddAdObstacleData(ObstacleData obstacleData)
    {
        if (adObstacleDatas == null)
        {
            // Obstacles are appended at the tail, so the list keeps insertion order.
            adObstacleDatas = new LinkedList<ObstacleData>();
        }
        adObstacleDatas.AddLast(obstacleData);
    }

    public int GetAdObstacleCount()
    {
        if (adObstacleDatas == null) 
        {
            return 0;
        }
        return adObstacleDatas.Count;
    }

    public int GetSpeed()
    {
        // An unset speed of 0 falls back to 2, the lowest speed that GetMaxSpeed scans.
        if (speed != 0)
        {
            return speed;
        }
        return 2;
    }

    public int GetMaxSpeed(int maxStageId)
    {
        if (speedStageDict == null) 
        {
            return GetSpeed();
        }
        // Returns the first speed, counting up from 2, whose recorded stage is below maxStageId,
        // and a missing entry counts as stage 0; with {2: 10} and maxStageId 5, speed 2 is skipped
        // and 3 is returned, provided 3 is below the cap.
        for (int speedId = 2; speedId < Constant.SPEED_STAGE_MAX_SPEED; speedId++){
            speedStageDict.TryGetValue(speedId, out int stageId);
            if (stageId < maxStageId)
            {
                return speedId;
            }
        }
        // Reached only when every scanned speed has a stage at or above maxStageId.
        return Constant.SPEED_STAGE_MAX_SPEED;
    }
}

/*
 * Holds a virus's base reproduction number, fatality rate and vaccine coverage, and turns them
 * into randomized per-day rates for an outbreak simulation. The spread methods multiply reproNum
 * by (1 - vaccineRate) and by a ratio chosen from contact distance or mode. The transition methods
 * look up a base rate in a step table keyed by days spent in the current state, multiply it by a
 * random factor from 0.5 to 1.5, and cap the result at 1. Randomness comes from
 * UnityEngine.Random, so repeated calls differ.
 */
using UnityEngine;

[System.Serializable]
public class VirusData
{
    public float reproNum;

    public float fatalityRate;

    /// <summary>
    /// Not set by the constructor, so it starts at 0 (no vaccine effect) until assigned.
    /// </summary>
    public float vaccineRate;
    
    private int day;

    public VirusData(float reproNum, float fatalityRate)
    {
        this.reproNum = reproNum;
        this.fatalityRate = fatalityRate;
    }

    /// <summary>
    /// The distance-0 ratio depends on lockdown: without lockdown it is 0.5, and with lockdown it
    /// is 0.2 if preciseContain is set, else 0.05. Any distance above 2 gets 0.002.
    /// </summary>
    public float GetReproNumByDistance(int distance, bool lockdown, bool preciseContain)
    {
        float ratio;
        switch (distance)
        {
            case 0:
                if (lockdown)
                {
                    ratio = preciseContain ? 0.2f : 0.05f;
                }
                else {
                    ratio = 0.5f;
                }
                break;
            case 1:
                ratio = 0.2f;
                break;
            case 2:
                ratio = 0.05f;
                break;
            default:
                ratio = 0.002f;
                break;
        }
        // For example, reproNum 2, vaccineRate 0.5 and distance 1 give 2 × 0.5 × 0.2 = 0.2, then a
        // factor from 0.3 to 1.7 gives 0.06 to 0.34.
        return reproNum * (1 - vaccineRate) * ratio * Random.Range(0.3f, 1.7f);
    }

    public float GetAcidTestReproNum()
    {
        // Uses a fixed ratio of 0.2 with a narrower random factor than the distance-based spread.
        return reproNum * (1 - vaccineRate) * 0.2f * Random.Range(0.5f, 1.5f);
    }

    public float GetReproNumInStreamMode() 
    {
        // A fixed ratio with no random factor, so this result is deterministic.
        return GetReproNum(0.04f);
    }

    public float GetReproNum(float reproRatio) 
    {
        return reproNum * (1 - vaccineRate) * reproRatio;
    }

    /// <summary>
    /// Days 0 and 1 return 0 before any random factor is applied. The base rate then rises to 0.9
    /// by day 14, and from day 15 it is 1.
    /// </summary>
    public float GetRecoverToAsymptomaticRate(int relativeDay)
    {
        float ratio = 0;
        switch (relativeDay)
        {
            case 0:
            case 1:
                return 0;
            case 2:
            case 3:
                ratio = 0.05f;
                break;
            case 4:
            case 5:
                ratio = 0.1f;
                break;
            case 6:
            case 7:
                ratio = 0.2f;
                break;
            case 8:
                ratio = 0.3f;
                break;
            case 9:
                ratio = 0.4f;
                break;
            case 10:
                ratio = 0.5f;
                break;
            case 11:
                ratio = 0.6f;
                break;
            case 12:
                ratio = 0.7f;
                break;
            case 13:
                ratio = 0.8f;
                break;
            case 14:
                ratio = 0.9f;
                break;
            default:
                ratio = 1;
                break;
        }
        ratio *= Random.Range(0.5f, 1.5f);
        // The cap matters because a base of 0.7 or more times a factor near 1.5 would exceed 1;
        // for example, day 12 gives 0.7 × 1.5 = 1.05, which becomes 1.
        ratio = Mathf.Min(ratio, 1f);
        return ratio;
    }

    /// <summary>
    /// Base rates step up every three days, from 0.01 on days 2–4 to 0.075 from day 11.
    /// </summary>
    public float GetAsymptomaticToPositiveRate(int relativeDay)
    {
        float ratio = 0;
        switch (relativeDay)
        {
            case 0:
            case 1:
                return 0;
            case 2:
            case 3:
            case 4:
                ratio = 0.01f;
                break;
            case 5:
            case 6:
            case 7:
                ratio = 0.02f;
                break;
            case 8:
            case 9:
            case 10:
                ratio = 0.04f;
                break;
            default:
                ratio = 0.075f;
                break;
        }
        ratio *= Random.Range(0.5f, 1.5f);
        ratio = Mathf.Min(ratio, 1f);
        return ratio;
    }

    /// <summary>
    /// Returns 0 for the first four days, then rises by 0.1 per day up to a base of 0.8 from day
    /// 11.
    /// </summary>
    public float GetAsymptomaticToHealthyRate(int relativeDay)
    {
        float ratio = 0;
        switch (relativeDay)
        {
            case 0:
            case 1:
            case 2:
            case 3:
                return 0;
            case 4:
                ratio = 0.1f;
                break;
            case 5:
                ratio = 0.2f;
                break;
            case 6:
                ratio = 0.3f;
                break;
            case 7:
                ratio = 0.4f;
                break;
            case 8:
                ratio = 0.5f;
                break;
            case 9:
                ratio = 0.6f;
                break;
            case 10:
                ratio = 0.7f;
                break;
            default:
                ratio = 0.8f;
                break;
        }
        ratio *= Random.Range(0.5f, 1.5f);
        ratio = Mathf.Min(ratio, 1f);
        return ratio;
    }

    public float GetPositiveToDeadRate(int relativeDay)
    {
        int startDay = 20;
        if (relativeDay <= startDay)
        {
            return 0;
        }
        // Integer division makes the rate step every four days after day 20: days 21–24 give 1
        // step and 25–28 give 2. Day 25 with fatalityRate 1 and no vaccine gives 2 × 0.003 =
        // 0.006, before the random factor.
        return Mathf.Min((((relativeDay - startDay - 1) / 4) + 1) * 0.003f * fatalityRate * (1 - vaccineRate) * Random.Range(0.5f, 1.5f), 1);
    }

    /// <summary>
    /// Returns 0 through day 7, and the base rate reaches 1 from day 38 onward.
    /// </summary>
    public float GetPositiveToHealthyRate(int relativeDay) 
    {
        if (relativeDay <= 7) 
        {
            return 0;
        }
        float ratio = 0;
        switch (relativeDay) 
        {
            case 8:
                ratio = 0.03f;
                break;
            case 9:
            case 10:
            case 11:
            case 12:
                ratio = 0.05f;
                break;
            case 13:
                ratio = 0.1f;
                break;
            case 14:
                ratio = 0.2f;
                break;
            case 15:
            case 16:
            case 17:
            case 18:
            case 19:
                ratio = 0.25f;
                break;
            case 20:
            case 21:
            case 22:
                ratio = 0.3f;
                break;
            case 23:
            case 24:
            case 25:
                ratio = 0.35f;
                break;
            case 26:
            case 27:
            case 28:
                ratio = 0.4f;
                break;
            case 29:
            case 30:
            case 31:
                ratio = 0.45f;
                break;
            case 32:
            case 33:
            case 34:
                ratio = 0.5f;
                break;
            case 35:
            case 36:
            case 37:
                ratio = 0.75f;
                break;
            default:
                ratio = 1f;
                break;
        }
        ratio *= Random.Range(0.5f, 1.5f);
        ratio = Mathf.Min(ratio, 1f);
        return ratio;
    }
}

/*
 * Serializable counters for one epidemic snapshot: running totals, per-step increments and a peak
 * infection rate.
 */
using UnityEngine;

[System.Serializable]
public class EpidemicData {
    
    public int totalNum;
    public int positiveNum;
    public int accumulatePositiveNum;
    public int asymptomaticNum;
    public int foundAsymptomaticNum;
    public int deadNum;
    public int quarantinedNum; // 已隔离的确诊
    public int toQuarantineNum; // 未隔离的确诊
    
    public int addedPositiveNum;
    public int addedAsymptomaticNum;
    public int addedFoundAsymptomaticNum;
    public int addedDeadNum;
    public int addedHealthyNum;
    public int addedFoundHealthyNum;

    public float maxInfetionRate;

    /// <summary>
    /// Confirmed cases plus detected asymptomatic cases, minus those already isolated; for example
    /// 40 + 10 − 30 = 20 cases quarantining at home.
    /// </summary>
    public int GetHomeQuarantineNum()
    {
        return positiveNum + foundAsymptomaticNum - quarantinedNum;
    }
}

/*
 * Serializable record of one community's remaining case counts on a given day.
 */
using System;

/// <summary>
/// 每日疫情数据
/// </summary>
[Serializable]
public class CommunityDailyEpidemicData{
    public int day;
    public int leftAsymptomaticNum;
    public int leftPositiveNum;
    public int leftRecoverNum;
}

using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// 小区数据
/// </summary>
[Serializable]
public class CommunityData{
    /// <summary>
    /// 中文名
    /// </summary>
    public string cname;
    /// <summary>
    /// 小区id（1 - 9）
    /// </summary>
    public int id;
    /// <summary>
    /// 小区门数
    /// </summary>
    public int gates;
    /// <summary>
    /// 小区中心点第几份
    /// </summary>
    public int pos;
    /// <summary>
    /// 小区第几行
    /// </summary>
    public int row;
    /// <summary>
    /// 小区第几列
    /// </summary>
    public int column;
    /// <summary>
    /// 小区在横向 比完整小区少的份数
    /// </summary>
    public int diffX;
    /// <summary>
    /// 小区在纵向 比完整小区少的份数
    /// </summary>
    public int diffY;
    /// <summary>
    /// 初始总人数
    /// </summary>
    public int totalNum;
    /// <summary>
    /// 健康人数
    /// </summary>
    public int healthyNum;
    /// <summary>
    /// 无症状人数
    /// </summary>
    public int asymptomaticNum;
    /// <summary>
    /// 无症状人数（已发现的）
    /// </summary>
    public int foundAsymptomaticNum;
    /// <summary>
    /// 无症状人数（已隔离）
    /// </summary>
    public int quarantinedAsymptomaticNum;
    /// <summary>
    /// 无症状人数（已隔离，但隔离人数满了）
    /// </summary>
    public int toQuarantineAsymptomaticNum;
    /// <summary>
    /// 确诊人数
    /// </summary>
    public int positiveNum;
    /// <summary>
    /// 确诊且已隔离人数
    /// </summary>
    public int quarantinedPositiveNum;
    /// <summary>
    /// 确诊人数（已隔离，但隔离人数满了）
    /// </summary>
    public int toQuarantinePositiveNum;
    /// <summary>
    /// 死亡人数
    /// </summary>
    public int deadNum;
    /// <summary>
    /// 感染者——上次结算时的数量，用于统计感染速度
    /// </summary>
    public int lastInfectorNum;
    /// <summary>
    /// 当前感染方块群感染者比例
    /// </summary>
    public float streamModeInfectionRatio;
    /// <summary>
    /// 非免疫人群数量
    /// </summary>
    public int nonImmuneHealthyNum;
    /// <summary>
    /// 累计感染人数
    /// </summary>
    public int accumulatePositiveNum;
    /// <summary>
    /// 累计治愈人数
    /// </summary>
    public int accumulateRecoverNum;
    /// <summary>
    /// 累计被发现治愈人数
    /// </summary>
    public int accumulateFoundRecoverNum;
    /// <summary>
    /// 新增感染人数
    /// </summary>
    public int addedPositiveNum;
    /// <summary>
    /// 新增无症状人数
    /// </summary>
    public int addedAsymptomaticNum;
    /// <summary>
    /// 新增隔离人数
    /// </summary>
    public int addedFoundAsymptomaticNum;
    /// <summary>
    /// 新增死亡人数
    /// </summary>
    public int addedDeadNum;
    /// <summary>
    /// 新增治愈人数
    /// </summary>
    public int addedRecoverNum;
    /// <summary>
    /// 新增隔离确诊人数
    /// </summary>
    public int addedFoundRecoverNum;
    /// <summary>
    /// 是否封锁
    /// </summary>
    public LockState lockState;
    /// <summary>
    /// 已连续封锁天数
    /// </summary>
    public int continuousLockdownDays;
    /// <summary>
    /// 是否核酸检测
    /// </summary>
    public bool acidTest;
    /// <summary>
    /// 地事件导致的传播增幅
    /// </summary>
    public float extraReproRatio;
    /// <summary>
    /// 翻墙导致额外的感染人数
    /// </summary>
    public int extraInfectionNum;
    /// <summary>
    /// 是否骚动（幽浮事件影响，骚动的小区会显示为小区边框闪烁）
    /// </summary>
    public bool riot;
    /// <summary>
    /// 民心值
    /// </summary>
    public int morale;
    /// <summary>
    /// 物资数量
    /// </summary>
    public int goods;
    /// <summary>
    /// 发放物资——每天的
    /// </summary>
    public int grantGoods;
    /// <summary>
    /// 已发放物资天数（供给一天的为一天）
    /// </summary>
    public int grantGoodsDays;
    /// <summary>
    /// 发放总次数
    /// </summary>
    public int totalGrantTimes;
    /// <summary>
    /// 无视政府要求物资次数
    /// </summary>
    public int askForGoodsIgnoreTimes;
    /// <summary>
    /// 情侣出游事件记录
    /// </summary>
    public List<StarData> starDatas;
    /// <summary>
    /// Written by ToCommunityConfigStr under the keys normalNum, rampageNum and microNum, matching
    /// the CommunityConfigData fields.
    /// </summary>
    public int stageNormalNum;
    public int stageRampageNum;
    public int stageMicroNum;
    /// <summary>
    /// 每日疫情数据
    /// </summary>
    public LinkedList<CommunityDailyEpidemicData> dailyEpidemicDatas = new LinkedList<CommunityDailyEpidemicData>();
    /// <summary>
    /// 历史政策
    /// </summary>
    public LinkedList<CommunityPolicyData> historyPolicyDatas = new LinkedList<CommunityPolicyData>();

    /// <summary>
    /// InLockdown treats LOCKING and LOCKED as locked down. UNLOCKING is not.
    /// </summary>
    public enum LockState{UNLOCKED, LOCKING, LOCKED, UNLOCKING}
    public override string ToString(){
        StringBuilder builder = new StringBuilder();
        builder.Append("=========================================\n");
        builder.Append("小区名：").Append(cname).Append("\n");
        builder.Append("总人数：").Append(totalNum).Append("\n");
        builder.Append("健康人数：").Append(healthyNum).Append("\n");
        builder.Append("无症状人数：").Append(asymptomaticNum).Append("\n");
        builder.Append("无症状人数（已发现）：").Append(foundAsymptomaticNum).Append("\n");
        builder.Append("现有确诊人数：").Append(positiveNum).Append("\n");
        builder.Append("累计确诊人数：").Append(accumulatePositiveNum).Append("\n");
        builder.Append("死亡人数：").Append(deadNum).Append("\n");
        builder.Append("昨日新增确诊人数：").Append(addedPositiveNum).Append("\n");
        builder.Append("昨日新增无症状人数：").Append(addedAsymptomaticNum).Append("\n");
        builder.Append("昨日新增死亡人数：").Append(addedDeadNum).Append("\n");
        builder.Append("昨日新增治愈人数：").Append(addedRecoverNum).Append("\n");
        builder.Append("每日疫情：").Append("\n");
        foreach(CommunityDailyEpidemicData dailyEpidemicData in dailyEpidemicDatas){
            builder.Append("day").Append(dailyEpidemicData.day).Append("：剩余无症状人数：").Append(dailyEpidemicData.leftAsymptomaticNum).Append("，剩余确诊人数：").Append(dailyEpidemicData.leftPositiveNum).Append("，剩余治愈人数：").Append(dailyEpidemicData.leftRecoverNum).Append("\n");
        }
        builder.Append("=========================================");
        return builder.ToString();
    }
    /// <summary>
    /// Writes a single config object with the same field names as CommunityConfigData. The stage*
    /// counts go out under their plain names.
    /// </summary>
    public string ToCommunityConfigStr(){
        StringBuilder builder = new StringBuilder();
        builder.Append("{\"id\":").Append(id).Append(",");
        builder.Append("\"gates\":").Append(gates).Append(",");
        builder.Append("\"pos\":").Append(pos).Append(",");
        builder.Append("\"row\":").Append(row).Append(",");
        builder.Append("\"column\":").Append(column).Append(",");
        builder.Append("\"diffX\":").Append(diffX).Append(",");
        builder.Append("\"diffY\":").Append(diffY).Append(",");
        builder.Append("\"totalNum\":").Append(totalNum).Append(",");
        builder.Append("\"normalNum\":").Append(stageNormalNum).Append(",");
        builder.Append("\"rampageNum\":").Append(stageRampageNum).Append(",");
        builder.Append("\"microNum\":").Append(stageMicroNum).Append("}");
        return builder.ToString();
    }
    /// <summary>
    /// Keeps at most the 7 newest policies, dropping the oldest from the head. For example, adding
    /// an 8th policy removes the first one.
    /// </summary>
    public void AddPolicyData(CommunityPolicyData policyData){
        historyPolicyDatas.AddLast(policyData);
        while(historyPolicyDatas.Count > 7){
            historyPolicyDatas.RemoveFirst();
        }
    }
    public bool InLockdown(){
        return lockState == LockState.LOCKING || lockState == LockState.LOCKED;
    }
    public void AddStarData(StarData starData){
        if(starDatas == null){
            starDatas = new List<StarData>();
        }
        starDatas.Add(starData);
    }
    /// <summary>
    /// 获取居家隔离人数
    /// </summary>
    /// <returns></returns>
    public int GetHomeQuarantineNum(){
        // People isolated at home are found cases not yet in quarantine. For example, 10 positive
        // + 5 found asymptomatic - 4 - 3 quarantined = 8.
        return positiveNum + foundAsymptomaticNum - quarantinedPositiveNum - quarantinedAsymptomaticNum;
    }
    /// <summary>
    /// 将要隔离人数
    /// </summary>
    /// <returns></returns>
    public int GetToQuarantineNum(){
        // People queued for quarantine who are still waiting because quarantine capacity is full.
        return toQuarantinePositiveNum + toQuarantineAsymptomaticNum;
    }
    /// <summary>
    /// 还需隔离人数
    /// </summary>
    /// <returns></returns>
    public int GetNeedQuarantineNum(){
        // Not clamped at zero. For example, 8 at home - 2 queued = 6 still needing quarantine.
        return GetHomeQuarantineNum() - GetToQuarantineNum();
    }
}

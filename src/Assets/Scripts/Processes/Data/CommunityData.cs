using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Newtonsoft.Json;

public class BigWhiteObstacleData : LineObstacleData{
    public int totalCost;
    public LinkedList<int> costs;
    /// <summary>
    /// 消耗累加
    /// </summary>
    /// <param name="cost"></param>
    /// <param name="first">消耗插到头部还是尾部</param>
    public void AddCost(int cost, bool first){
        if(costs == null){
            costs = new LinkedList<int>();
        }
        if(first){
            costs.AddFirst(cost);
        }else{
            costs.AddLast(cost);
        }
    }
    /// <summary>
    /// 设置消耗值
    /// </summary>
    /// <param name="cost"></param>
    /// <param name="first"></param>
    public void SetCost(int cost, bool first){
        if(costs == null || costs.Count == 0){
            return;
        }
        if(first){
            costs.First.Value = cost;
        }else{
            costs.Last.Value = cost;
        }
    }
    /// <summary>
    /// 获取消耗值
    /// </summary>
    /// <param name="first">获取head还是tail的值</param>
    /// <returns></returns>
    public int GetCost(bool first){
        if(costs == null || costs.Count == 0){
            return 0;
        }
        if(first){
            return costs.First.Value;
        }else{
            return costs.Last.Value;
        }
    }
    /// <summary>
    /// 消耗清零
    /// </summary>
    /// <param name="first"></param>
    public void RemoveCost(bool first){
        if(costs == null || costs.Count == 0){
            return;
        }
        if(first){
            costs.RemoveFirst();
        }else{
            costs.RemoveLast();
        }
    }
}
[Serializable]
public class BoxObstacleData : ObstacleData{
    /// <summary>
    /// 横向长度
    /// </summary>
    public float width;
    /// <summary>
    /// 纵向长度
    /// </summary>
    public float height;
    public override string ToObstacleConfigStr(){
        StringBuilder builder = new StringBuilder();
        builder.Append("{\"type\":").Append(type).Append(",");
        builder.Append("\"width\":").Append(width).Append(",");
        builder.Append("\"height\":").Append(height).Append("}");
        return builder.ToString();
    }
}
/// <summary>
/// 通用游戏数据
/// </summary>
[Serializable]
public class CommonGameData{
    /// <summary>
    /// 行数
    /// </summary>
    public int rows;
    /// <summary>
    /// 列数
    /// </summary>
    public int columns;
    /// <summary>
    /// 小区数据
    /// </summary>
    public List<CommunityData> communityDatas;
    /// <summary>
    /// 障碍物数据
    /// </summary>
    public LinkedList<ObstacleData> obstacleDatas;
    /// <summary>
    /// 大白数量
    /// </summary>
    public int bigWhiteNum;
    public int leftBigWhiteNum;
    /// <summary>
    /// 设置的大白障碍物数据
    /// </summary>
    public HashSet<LineObstacleData> bigWhiteObstacleDatas;
    public int streamNum;
    /// <summary>
    /// 获取第id份的小区数据
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public CommunityData GetCommunityData(int id){
        return communityDatas[id - 1];
    }
    public void RemoveBigWhiteObstacleData(LineObstacleData lineObstacleData){
        if(bigWhiteObstacleDatas == null || bigWhiteObstacleDatas.Count == 0){
            return;
        }
        bigWhiteObstacleDatas.Remove(lineObstacleData);
    }
    public void AddBigWhiteObstacleData(LineObstacleData lineObstacleData){
        if(bigWhiteObstacleDatas == null){
            bigWhiteObstacleDatas = new HashSet<LineObstacleData>();
        }
        bigWhiteObstacleDatas.Add(lineObstacleData);
    }
    public void AddObstacleData(ObstacleData obstacleData, bool addFirst){
        if(obstacleDatas == null){
            obstacleDatas = new LinkedList<ObstacleData>();
        }
        if(addFirst){
            obstacleDatas.AddFirst(obstacleData);
        }else{
            obstacleDatas.AddLast(obstacleData);
        }
    }
    public void RemoveObstacleData(ObstacleData obstacleData){
        if(obstacleDatas == null){
            return;
        }
        obstacleDatas.Remove(obstacleData);
    }
    public void CancelUsedObstacleDatas(){
        bigWhiteObstacleDatas = null;
        if(obstacleDatas == null || obstacleDatas.Count <= 0){
            return;
        }
        foreach(ObstacleData stageObstacleData in obstacleDatas){
            stageObstacleData.used = false;
        }
    }
}
/// <summary>
/// 小区配置数据——配置表用
/// </summary>
public class CommunityConfigData{
    /// <summary>
    /// 小区id（0 - 8）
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
    /// 总人数
    /// </summary>
    public int totalNum;
    /// <summary>
    /// 普通人数
    /// </summary>
    public int normalNum;
    /// <summary>
    /// 初始感染者人数
    /// </summary>
    public int rampageNum;
    /// <summary>
    /// 机器微粒人数
    /// </summary>
    public int microNum;
    public CommunityConfigData(){ }
}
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
        return positiveNum + foundAsymptomaticNum - quarantinedPositiveNum - quarantinedAsymptomaticNum;
    }
    /// <summary>
    /// 将要隔离人数
    /// </summary>
    /// <returns></returns>
    public int GetToQuarantineNum(){
        return toQuarantinePositiveNum + toQuarantineAsymptomaticNum;
    }
    /// <summary>
    /// 还需隔离人数
    /// </summary>
    /// <returns></returns>
    public int GetNeedQuarantineNum(){
        return GetHomeQuarantineNum() - GetToQuarantineNum();
    }
}
/// <summary>
/// 小区事件数据
/// </summary>
public class CommunityEventData : EventData{//data0：小区
    public CommunityData communityData;
    public override string GetIntro(){
        switch(id){
            case ID_GOODS_CORRUPTION:
                return string.Format("昨日，多名来自<color=#FFD700>{0}</color>的居民反映没有收到政府发放的物资，不知道这批物资去了哪里。<color=red>（小区发放物资清0）</color>", communityData.cname);
            case ID_ROTTEN_MEAT:
                return string.Format("昨日，多名来自<color=#FFD700>{0}</color>的居民反映发放的猪肉已变质。目前政府已紧急召回这批变质猪肉，并启动相关调查问责程序。<color=red>（小区发放物资-{1}，民心-{2}）</color>", communityData.cname, ((float)args[0]).ToString("P0"), args[1]);
            case ID_BUMP_INTO_STAR:
                return string.Format("昨日，<color=#FFD700>{0}</color>的网友爆料{3}<color=#FFD700>{1}</color>下楼做核酸时被认出，他也大方地同工作人员合照。<color=#7CFC00>（小区民心+{2}）</color>", communityData.cname, args[0], args[1], args[2]);
            case ID_ASK_FOR_GOODS:
                return string.Format("昨日，<color=#FFD700>{0}</color>的居民拿喇叭追着居委会管理人员不停地喊话：“我们要物资！我们要饿死了！”。\n<i>1、发放物资（<color=#BFEFFF>小区发放1日份物资</color>，<color=#7CFC00>民心+{1}</color>）\n2、置之不理</i>", communityData.cname, args[0]);
            case ID_FRAUD_FOR_GOODS:
                return string.Format("据调查，<color=#FFD700>{0}</color>索要物资的居民家中存粮充足，并不存在物资短缺的情况。当事人也表示实在是居家隔离太无聊所以才整了那么一出闹剧。<color=#7CFC00>（小区民心+{1}）</color>", communityData.cname, args[0]);
            case ID_RIOT:
                return string.Format("<color=#FFD700>{0}</color>昨日发生大规模骚乱。据称，由于小区居民索要物资的请求多次被政府无视，居民出于无奈，为了生存，只能出此下策。<color=red>（小区内感染几率增加，民心-{1}）</color>", communityData.cname, args[0]);
            case ID_FLIP_WALL:
                return string.Format("昨日，市公安局接到群众举报，有一男子翻墙进入<color=#FFD700>{0}</color>。目前该名男子已被民警带走。<color=red>（小区内感染几率增加）</color>", communityData.cname);
            case ID_HAIR_CUT:
                return string.Format("{0}<color=#FFD700>{1}</color>为小区居民理发。据悉，<color=#FFD700>{2}</color>由于长期处于封闭管理，居民没有办法打理自己的形象，多数已经邋遢不堪。<color=#7CFC00>（小区民心+{3}）</color>", args[2], args[0], communityData.cname, args[1]);
            case ID_SELL_GOODS:
                return string.Format("<color=#FFD700>{0}</color>有人打电话找你合作，说他可以把物资高价卖给小区居民，并承诺五五分成。\n<i>1、同意合作<color=#BFEFFF>（物资-{1}，资金+{2}万）</color>\n2、索要更高利润\n3、请他去公安局喝茶<color=#7CFC00>（小区民心+{3}）</color></i>", communityData.cname, args[0], args[1], args[2]);
            case ID_SELL_GOODS2:
                if((bool)args[0]){
                    return string.Format("那人做出了让步，同意多分你三成（物资-{0}，资金+{1}万）", args[1], args[2]);
                } else{
                    return "你的要价太高，那人拒绝与你合作";
                }
            default:
                return base.GetIntro();
        }
    }
    public override void ProcessEvent(GameData gameData){
        switch(id){
            case ID_GOODS_CORRUPTION:
                ProcessGoodsCorruption(gameData);
                break;
            case ID_ROTTEN_MEAT:
                ProcessRottenMeat(gameData);
                break;
            case ID_BUMP_INTO_STAR:
                ProcessBumpIntoStar(gameData);
                break;
            case ID_ASK_FOR_GOODS:
                break;
            case ID_FRAUD_FOR_GOODS:
                ProcessFraudForGoods(gameData);
                break;
            case ID_RIOT:
                ProcessRiot(gameData);
                break;
            case ID_FLIP_WALL:
                ProcessFlipWall(gameData);
                break;
            case ID_HAIR_CUT:
                ProcessHairCut(gameData);
                break;
            case ID_SELL_GOODS2:
                ProcessSellGoods2(gameData);
                break;
            default:
                base.ProcessEvent(gameData);
                break;
        }
    }
    /// <summary>
    /// 物资被贪污
    /// </summary>
    /// <param name="gameData"></param>
    private void ProcessGoodsCorruption(GameData gameData){
        communityData.grantGoods = 0;
        communityData.totalGrantTimes -= communityData.grantGoodsDays;
        communityData.grantGoodsDays = 0;
    }
    /// <summary>
    /// 物资变质
    /// </summary>
    /// <param name="gameData"></param>
    private void ProcessRottenMeat(GameData gameData){
        int decGoodsNum = (int)(communityData.grantGoods * (float)args[0]);
        communityData.grantGoods -= decGoodsNum;
        int decMorale = (int)args[1];
        int morale = communityData.morale - decMorale;
        morale = Mathf.Max(0, morale);
        communityData.morale = morale;
    }
    /// <summary>
    /// 撞到明星
    /// </summary>
    /// <param name="gameData"></param>
    private void ProcessBumpIntoStar(GameData gameData){
        int morale = communityData.morale + (int)args[1];
        morale = Mathf.Min(morale, Constant.COMMUNITY_MORALE_LIMIT);
        communityData.morale = morale;
    }
    /// <summary>
    /// 谎报索要物资
    /// </summary>
    /// <param name="gameData"></param>
    private void ProcessFraudForGoods(GameData gameData){
        int morale = communityData.morale + (int)args[0];
        morale = Mathf.Min(morale, Constant.COMMUNITY_MORALE_LIMIT);
        communityData.morale = morale;
    }
    /// <summary>
    /// 骚动
    /// </summary>
    /// <param name="gameData"></param>
    private void ProcessRiot(GameData gameData){
        int decMorale = (int)args[0];
        int morale = communityData.morale - decMorale;
        morale = Mathf.Max(morale, 0);
        communityData.morale = morale;
        communityData.extraReproRatio += (float)args[1];
    }
    /// <summary>
    /// 翻墙
    /// </summary>
    /// <param name="gameData"></param>
    private void ProcessFlipWall(GameData gameData){
        communityData.extraInfectionNum += (int)args[0];
    }
    /// <summary>
    /// 居民理发
    /// </summary>
    /// <param name="gameData"></param>
    private void ProcessHairCut(GameData gameData){
        int morale = communityData.morale + (int)args[1];
        morale = Mathf.Min(morale, Constant.COMMUNITY_MORALE_LIMIT);
        communityData.morale = morale;
    }
    /// <summary>
    /// 共用
    /// </summary>
    /// <param name="gameData"></param>
    /// <param name="value"></param>
    private void ProcessAddMoraleCommon(GameData gameData, int value){
        int morale = communityData.morale + value;
        morale = Mathf.Min(morale, Constant.COMMUNITY_MORALE_LIMIT);
        communityData.morale = morale;
    }
    private void ProcessSellGoods2(GameData gameData){
            if((bool)args[0]){
                int decGoodsNum = (int)args[1];
                gameData.goods -= decGoodsNum;
                DataBinder.Instance.Goods = gameData.goods;
                communityData.goods += decGoodsNum;
                int incMoney = (int)args[2];
                gameData.money += incMoney;
                DataBinder.Instance.Money = gameData.money;
            }
    }
    public override bool ProcessOption(GameData gameData, int option){
        switch(id){
            case ID_ASK_FOR_GOODS:
                return ProcessAskForGoodsOption(gameData, option);
            case ID_SELL_GOODS:
                return ProcessSellGoodsOption(gameData, option);
            default:
                return base.ProcessOption(gameData, option);
        }
    }
    /// <summary>
    /// 处理索要物资事件选项
    /// </summary>
    /// <param name="gameData"></param>
    /// <param name="option"></param>
    /// <returns></returns>
    private bool ProcessAskForGoodsOption(GameData gameData, int option){
        if(option == OPTION_1){
            int costGoodsNum = GameUtils.GetCostGoodsNum(communityData, 1);
            if(costGoodsNum > gameData.goods){
                LightPromptPanel.Instance.Show(Constant.TEXT_GOODS_NOT_ENOUGH);
                return false;
            }
            gameData.goods -= costGoodsNum;
            DataBinder.Instance.Goods = gameData.goods;
            communityData.grantGoods += costGoodsNum;
            communityData.grantGoodsDays++;
            communityData.totalGrantTimes++;
            int morale = communityData.morale + (int)args[0];
            morale = Mathf.Min(morale, Constant.COMMUNITY_MORALE_LIMIT);
            communityData.morale = morale;
            communityData.askForGoodsIgnoreTimes = 0;
            LightPromptPanel.Instance.Show(string.Format("给{0}发放了{1}物资", communityData.cname, costGoodsNum.ToString("N0")));
            return true;
        } else{
            if(UnityEngine.Random.Range(0f, 1f) < 0.2f){
                CommunityEventData eventData = new CommunityEventData();
                eventData.id = ID_FRAUD_FOR_GOODS;
                eventData.communityData = communityData;
                eventData.args = new object[]{Constant.EVENT_FRAUD_FOR_GOODS_MORALE};
                eventData.ProcessEvent(gameData);
                gameData.eventDatas.AddFirst(eventData);
            } else{
                communityData.askForGoodsIgnoreTimes++;
            }
        }
        return true;
    }
    /// <summary>
    /// 处理卖物资
    /// </summary>
    /// <param name="gameData"></param>
    /// <param name="option"></param>
    /// <returns></returns>
    private bool ProcessSellGoodsOption(GameData gameData, int option){
        if(option == OPTION_1){
            int decGoodsNum = (int)args[0];
            if(decGoodsNum > gameData.goods){
                LightPromptPanel.Instance.Show(Constant.TEXT_GOODS_NOT_ENOUGH2);
                return false;
            }
            gameData.goods -= decGoodsNum;
            DataBinder.Instance.Goods = gameData.goods;
            communityData.goods += decGoodsNum;
            int incMoney = (int)args[1];
            gameData.money += incMoney;
            DataBinder.Instance.Money = gameData.money;
            LightPromptPanel.Instance.Show(string.Format("物资-{0}，资金+{1}万", decGoodsNum.ToString("N0"), incMoney.ToString("N0")));
            return true;
        } else if(option == OPTION_2){
            int decGoodsNum = (int)args[0];
            if(decGoodsNum > gameData.goods){
                LightPromptPanel.Instance.Show(Constant.TEXT_GOODS_NOT_ENOUGH2);
                return false;
            }
            int incMoney = (int)((int)args[1] * 1.6f);
            CommunityEventData eventData = new CommunityEventData();
            eventData.id = ID_SELL_GOODS2;
            eventData.communityData = communityData;
            bool success = UnityEngine.Random.Range(0f, 1f) < 0.5f;
            eventData.args = new object[]{
                success,
                decGoodsNum,
                incMoney
            };
            eventData.ProcessEvent(gameData);
            gameData.eventDatas.AddFirst(eventData);
            return true;
        } else{
            ProcessAddMoraleCommon(gameData, (int)args[2]);
            return true;
        }
    }
}
/// <summary>
/// 政策数据
/// </summary>
[Serializable]
public class CommunityPolicyData{
    public bool lockdown;//是否封锁
    public bool acidTest;//是否核酸检测
}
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

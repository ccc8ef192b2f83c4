/*
 * Community events: GetIntro builds the rich-text description for each event id from communityData
 * and args. ProcessEvent applies the effects that need no choice, and ProcessOption carries out
 * the player's answer for events with options. args is positional, and each boxed value must have
 * exactly the type its cast expects, since unboxing to another type throws InvalidCastException.
 * Morale losses stop at 0 and gains at COMMUNITY_MORALE_LIMIT. Changes to city goods or money are
 * copied to DataBinder. Some options create a follow-up event, process it at once and put it at
 * the front of gameData.eventDatas.
 */
using UnityEngine;

/// <summary>
/// 小区事件数据
/// </summary>
public class CommunityEventData : EventData{//data0：小区
    /// <summary>
    /// This is the community every handler reads and changes. GetIntro also reads its cname, so it
    /// must be set before any method is called.
    /// </summary>
    public CommunityData communityData;
    public override string GetIntro(){
        // Each intro reads args by position, and the layout for each id matches the casts in the
        // matching Process method.
        switch(id){
            case ID_GOODS_CORRUPTION:
                return string.Format("昨日，多名来自<color=#FFD700>{0}</color>的居民反映没有收到政府发放的物资，不知道这批物资去了哪里。<color=red>（小区发放物资清0）</color>", communityData.cname);
            case ID_ROTTEN_MEAT:
                // args[0] is the fraction of granted goods lost, shown as a whole percentage, and
                // args[1] is the morale loss.
                return string.Format("昨日，多名来自<color=#FFD700>{0}</color>的居民反映发放的猪肉已变质。目前政府已紧急召回这批变质猪肉，并启动相关调查问责程序。<color=red>（小区发放物资-{1}，民心-{2}）</color>", communityData.cname, ((float)args[0]).ToString("P0"), args[1]);
            case ID_BUMP_INTO_STAR:
                // The placeholders are used out of order: args[2] is printed before the name in
                // args[0], and args[1] is the morale gain.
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
                // Again the order differs from args: args[2] opens the sentence, args[0] is the
                // highlighted name and args[1] is the morale gain.
                return string.Format("{0}<color=#FFD700>{1}</color>为小区居民理发。据悉，<color=#FFD700>{2}</color>由于长期处于封闭管理，居民没有办法打理自己的形象，多数已经邋遢不堪。<color=#7CFC00>（小区民心+{3}）</color>", args[2], args[0], communityData.cname, args[1]);
            case ID_SELL_GOODS:
                return string.Format("<color=#FFD700>{0}</color>有人打电话找你合作，说他可以把物资高价卖给小区居民，并承诺五五分成。\n<i>1、同意合作<color=#BFEFFF>（物资-{1}，资金+{2}万）</color>\n2、索要更高利润\n3、请他去公安局喝茶<color=#7CFC00>（小区民心+{3}）</color></i>", communityData.cname, args[0], args[1], args[2]);
            case ID_SELL_GOODS2:
                // args[0] is the success flag rolled in ProcessSellGoodsOption; args[1] and
                // args[2] are shown only on success.
                if((bool)args[0]){
                    return string.Format("那人做出了让步，同意多分你三成（物资-{0}，资金+{1}万）", args[1], args[2]);
                } else{
                    return "你的要价太高，那人拒绝与你合作";
                }
            default:
                return base.GetIntro();
        }
    }
    /// <summary>
    /// ID_SELL_GOODS has no case here, so it goes to the base handler; its effects come only
    /// through ProcessOption.
    /// </summary>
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
                // Nothing changes until the player answers in ProcessAskForGoodsOption.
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
        // Wipes the pending grant and removes the days it covered from the running total; for
        // example, totalGrantTimes 5 with grantGoodsDays 2 becomes 3.
        communityData.grantGoods = 0;
        communityData.totalGrantTimes -= communityData.grantGoodsDays;
        communityData.grantGoodsDays = 0;
    }
    /// <summary>
    /// 物资变质
    /// </summary>
    /// <param name="gameData"></param>
    private void ProcessRottenMeat(GameData gameData){
        // The loss is truncated: grantGoods 1000 with args[0] 0.25f removes 250, while grantGoods
        // 3 loses 0. args[0] must be a boxed float.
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
        // args[1] is the gain; args[0] and args[2] only feed the intro text.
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
        // The ratio adds up across riots, so each riot raises the community's extra reproduction
        // ratio further.
        communityData.extraReproRatio += (float)args[1];
    }
    /// <summary>
    /// 翻墙
    /// </summary>
    /// <param name="gameData"></param>
    private void ProcessFlipWall(GameData gameData){
        // Adds to the extra infections rather than replacing them.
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
        // Used by the third selling option, whose morale gain is args[2].
        int morale = communityData.morale + value;
        morale = Mathf.Min(morale, Constant.COMMUNITY_MORALE_LIMIT);
        communityData.morale = morale;
    }
    /// <summary>
    /// Runs when ProcessSellGoodsOption creates the follow-up event, before it is shown. Goods are
    /// checked there, not here, and go to the community's own goods rather than grantGoods. On
    /// failure nothing changes.
    /// </summary>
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
    /// <summary>
    /// For the two ids handled here, returns false only when the chosen option cannot be paid for,
    /// after showing the not-enough-goods prompt; every other choice returns true.
    /// </summary>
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
            // Cost of one day's supply for this community; the tests expect it to equal totalNum.
            int costGoodsNum = GameUtils.GetCostGoodsNum(communityData, 1);
            if(costGoodsNum > gameData.goods){
                LightPromptPanel.Instance.Show(Constant.TEXT_GOODS_NOT_ENOUGH);
                return false;
            }
            gameData.goods -= costGoodsNum;
            DataBinder.Instance.Goods = gameData.goods;
            communityData.grantGoods += costGoodsNum;
            // Both the current run of granted days and the lifetime count grow;
            // ProcessGoodsCorruption later takes back grantGoodsDays from the total.
            communityData.grantGoodsDays++;
            communityData.totalGrantTimes++;
            int morale = communityData.morale + (int)args[0];
            morale = Mathf.Min(morale, Constant.COMMUNITY_MORALE_LIMIT);
            communityData.morale = morale;
            // A granted request resets the count of ignored requests.
            communityData.askForGoodsIgnoreTimes = 0;
            LightPromptPanel.Instance.Show(string.Format("给{0}发放了{1}物资", communityData.cname, costGoodsNum.ToString("N0")));
            return true;
        } else{
            // Any option other than OPTION_1 counts as ignoring. With probability 0.2 the request
            // turns out to be fake: the fraud event applies its morale gain at once and is queued
            // first, so it is shown next, and the ignore count stays unchanged.
            if(UnityEngine.Random.Range(0f, 1f) < 0.2f){
                CommunityEventData eventData = new CommunityEventData();
                eventData.id = ID_FRAUD_FOR_GOODS;
                eventData.communityData = communityData;
                // ProcessFraudForGoods unboxes this value as an int, so the constant must be an
                // int.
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
            // args layout for ID_SELL_GOODS: [0] goods sold, [1] money gained, [2] morale gain for
            // refusing; the tests use 5000, 51 and 5.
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
            // The stock check comes before the roll, so asking for more fails at once when goods
            // are short, even if the deal would have been refused.
            if(decGoodsNum > gameData.goods){
                LightPromptPanel.Instance.Show(Constant.TEXT_GOODS_NOT_ENOUGH2);
                return false;
            }
            // Asking for more raises the money by 60% and truncates, so 51 becomes 81.
            int incMoney = (int)((int)args[1] * 1.6f);
            CommunityEventData eventData = new CommunityEventData();
            eventData.id = ID_SELL_GOODS2;
            eventData.communityData = communityData;
            // Even odds; the outcome is fixed now and stored as args[0] of the follow-up.
            bool success = UnityEngine.Random.Range(0f, 1f) < 0.5f;
            eventData.args = new object[]{
                success,
                decGoodsNum,
                incMoney
            };
            // The follow-up moves its goods and money at once and is queued first, so its text is
            // the next one shown.
            eventData.ProcessEvent(gameData);
            gameData.eventDatas.AddFirst(eventData);
            return true;
        } else{
            // Option 3, and any other value, refuses the deal and adds args[2] morale.
            ProcessAddMoraleCommon(gameData, (int)args[2]);
            return true;
        }
    }
}

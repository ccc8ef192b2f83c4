/*
 * Defines the game's random events: their ids, dialog types, display names and intro text, the
 * effects they apply to GameData, and static generators that decide whether an event can happen
 * now. GenerateEvent dispatches on an id to a generator. The generator checks day, epidemic, star
 * or community conditions. It returns null when they fail, or otherwise a new EventData (a
 * CommunityEventData for community-bound events) with its args filled in. The args array is
 * positional, so each event's generator, intro text and processors must agree on the order and
 * type of its slots. Effects that change totals push the new value to DataBinder.Instance, and
 * related community events are kept apart through GameData.HasCommunityEventData.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EventData
{
    /// <summary>
    /// Event ids; GameData compares them against EventData.id when searching eventDatas, and passes
    /// EventConfigData.eventId to GetName.
    /// </summary>
    public const int ID_VIRUS_VARIATION = 1;
    public const int ID_GOODS_SUPPORT = 2;
    public const int ID_MC_SUPPORT = 3;
    public const int ID_AEROBICS = 4;
    public const int ID_GOODS_CORRUPTION = 5;
    public const int ID_ROTTEN_MEAT = 6;
    public const int ID_BUMP_INTO_STAR = 7;
    public const int ID_ASK_FOR_GOODS = 8;
    public const int ID_FRAUD_FOR_GOODS = 9;
    public const int ID_RIOT = 10;
    public const int ID_FLIP_WALL = 11;
    public const int ID_HAIR_CUT = 12;
    public const int ID_HOSPITAL_DONE = 13;
    public const int ID_TAX_INCOME = 14;
    public const int ID_SELL_GOODS = 15;
    public const int ID_SELL_GOODS2 = 16;
    
    /// <summary>
    /// Dialog kinds returned by GetEventType.
    /// </summary>
    public const int TYPE_CONFIRM = 0;
    public const int TYPE_CHOOSE_2 = 1;
    public const int TYPE_CHOOSE_3 = 2;
    
    public const int OPTION_CONFIRM = 0;
    public const int OPTION_1 = 1;
    public const int OPTION_2 = 2;
    public const int OPTION_3 = 3;

    public int id;
    /// <summary>
    /// The slots are boxed objects; the processors unbox them with (int) casts, so a slot read that
    /// way must hold an int, or the cast throws InvalidCastException.
    /// </summary>
    public object[] args;

    /// <summary>
    /// Only ID_ASK_FOR_GOODS returns the two-choice type and only ID_SELL_GOODS the three-choice
    /// type; every other id is a plain confirmation.
    /// </summary>
    public virtual int GetEventType()
    {
        switch (id)
        {
            case ID_ASK_FOR_GOODS:
                return TYPE_CHOOSE_2;
            case ID_SELL_GOODS:
                return TYPE_CHOOSE_3;
        }

        return TYPE_CONFIRM;
    }

    /// <summary>
    /// Returns null for an id with no case. EventConfigDatasToString appends that null, which
    /// StringBuilder treats as an empty string.
    /// </summary>
    public static string GetName(int id)
    {
        switch (id)
        {
            case ID_VIRUS_VARIATION:
                return "病毒变异";
            case ID_GOODS_SUPPORT:
                return "物资驰援";
            case ID_MC_SUPPORT:
                return "支援队伍";
            case ID_AEROBICS:
                return "跳操";
            case ID_GOODS_CORRUPTION:
                return "物资去向";
            case ID_ROTTEN_MEAT:
                return "变质猪肉";
            case ID_BUMP_INTO_STAR:
                return "偶遇明星";
            case ID_ASK_FOR_GOODS:
                return "索要物资";
            case ID_FRAUD_FOR_GOODS:
                return "索要物资（续）";
            case ID_RIOT:
                return "骚乱";
            case ID_FLIP_WALL:
                return "翻墙";
            case ID_HAIR_CUT:
                return "理发";
            case ID_HOSPITAL_DONE:
                return "方舱落成";
            case ID_TAX_INCOME:
                return "税收";
            case ID_SELL_GOODS:
                return "倒卖物资";
            case ID_SELL_GOODS2:
                return "倒卖物资（续）";
        }

        return null;
    }
    
    /// <summary>
    /// This base version has text for five ids and returns null for the rest. The strings use Unity
    /// rich-text color tags and index into args, so args must be long enough; the aerobics text,
    /// for example, reads args[0] through args[2].
    /// </summary>
    public virtual string GetIntro()
    {
        switch (id)
        {
            case ID_VIRUS_VARIATION:
                return "近日，科学家团队在样本中发现了病毒的新变异毒株。据悉，该变异毒株具有更强的传染性和致病性。";
            case ID_GOODS_SUPPORT:
                return $"携手抗疫！昨日，一批装载着大米、牛奶、面包等驰援物资的货车抵达我市，助力我市疫情防控早日取得胜利。<color=#7CFC00>（物资+{args[0]}）</color>";
            case ID_MC_SUPPORT:
                return $"白衣执甲，同心抗疫！来自各地的医疗队伍紧急支援我市，已于昨日抵达。<color=#7CFC00>（医护人员+{args[0]}）</color>";
            case ID_AEROBICS:
                return $"近日，{args[2]}<color=#FFD700>{args[0]}</color>网络直播跳健身操，吸引了大批居家隔离的群众参与。<color=#7CFC00>（所有封闭管理的小区民心+{args[1]}）</color>";
            case ID_HOSPITAL_DONE:
                return $"经过{args[0]}个昼夜的努力拼搏，<color=#FFD700>{args[1]}</color>终于落成并投入使用。";
            case ID_TAX_INCOME:
                // args[0] is used twice, once as the income and once as the money gain shown in
                // the tag.
                return $"本季度税收收入{args[0]}万<color=#7CFC00>（资金+{args[0]}万）</color>";
        }

        return null;
    }

    /// <summary>
    /// Applies immediate effects only for the ids listed here; any other id leaves gameData
    /// unchanged in this base version.
    /// </summary>
    public virtual void ProcessEvent(GameData gameData)
    {
        switch (id)
        {
            case ID_VIRUS_VARIATION:
                ProcessVirusVariation(gameData);
                break;
            case ID_GOODS_SUPPORT:
                ProcessGoodsSupport(gameData);
                break;
            case ID_MC_SUPPORT:
                ProcessMcSupport(gameData);
                break;
            case ID_AEROBICS:
                ProcessAerobics(gameData);
                break;
            case ID_TAX_INCOME:
                ProcessTaxIncome(gameData);
                break;
        }
    }

    /// <summary>
    /// Random.Range with float bounds includes both ends. The fatality rate is scaled by 0.5–3, so
    /// it may fall, and the reproduction number by 1.1–3, so it always rises at least 10%. Repeated
    /// triggers compound.
    /// </summary>
    private void ProcessVirusVariation(GameData gameData)
    {
        VirusData virusData = gameData.virusData;
        virusData.fatalityRate *= UnityEngine.Random.Range(0.5f, 3f);
        virusData.reproNum *= UnityEngine.Random.Range(1.1f, 3f);
    }

    /// <summary>
    /// Adds args[0] goods with no upper cap and then broadcasts the new total.
    /// </summary>
    private void ProcessGoodsSupport(GameData gameData)
    {
        gameData.goods += (int)args[0];
        DataBinder.Instance.Goods = gameData.goods;
    }
    
    /// <summary>
    /// Total staff and available staff both rise by the same amount, so staff already assigned stay
    /// counted; only the available number is broadcast.
    /// </summary>
    private void ProcessMcSupport(GameData gameData)
    {
        int num = (int)args[0];
        gameData.mcNum += num;
        gameData.leftMcNum += num;
        DataBinder.Instance.LeftMcNum = gameData.leftMcNum;
    }

    /// <summary>
    /// Every community that is locking or locked gains args[1] morale, capped at
    /// COMMUNITY_MORALE_LIMIT. A community three points under the cap that gains 10 ends exactly at
    /// the cap. No DataBinder event is raised here.
    /// </summary>
    private void ProcessAerobics(GameData gameData)
    {
        int addMorale = (int)args[1];
        List<CommunityData> communityDatas = gameData.communityDatas;
        foreach (var communityData in communityDatas)
        {
            CommunityData.LockState lockState = communityData.lockState;
            if (lockState == CommunityData.LockState.LOCKING || lockState == CommunityData.LockState.LOCKED)
            {
                int morale = communityData.morale + addMorale;
                morale = Mathf.Min(morale, Constant.COMMUNITY_MORALE_LIMIT);
                communityData.morale = morale;
            }
        }
    }
    
    /// <summary>
    /// The tax is added to money and clamped only from above at MONEY_LIMIT, then written back and
    /// broadcast.
    /// </summary>
    private void ProcessTaxIncome(GameData gameData)
    {
        int money = (int)args[0] + gameData.money;
        money = Mathf.Min(money, Constant.MONEY_LIMIT);
        gameData.money = money;
        DataBinder.Instance.Money = money;
    }

    /// <summary>
    /// The base version accepts any option and reports true; choice events rely on overrides.
    /// </summary>
    public virtual bool ProcessOption(GameData gameData, int option)
    {
        return true;
    }
    
    /// <summary>
    /// Returns null for an id without a case here, and also whenever the chosen generator's
    /// conditions fail, so callers must check for null.
    /// </summary>
    public static EventData GenerateEvent(GameData gameData, int eventId)
    {
        switch (eventId)
        {
            case ID_VIRUS_VARIATION:
                return GenerateVirusVariationEvent(gameData);
            case ID_GOODS_SUPPORT:
                return GenerateGoodsSupportEvent(gameData);
            case ID_MC_SUPPORT:
                return GenerateMcSupportEvent(gameData);
            case ID_AEROBICS:
                return GenerateAerobicsEvent(gameData);
            case ID_GOODS_CORRUPTION:
                return GenerateGoodsCorruptionEvent(gameData);
            case ID_ROTTEN_MEAT:
                return GenerateRottenMeatEvent(gameData);
            case ID_BUMP_INTO_STAR:
                return GenerateBumpIntoStarEvent(gameData);
            case ID_ASK_FOR_GOODS:
                return GenerateAskForGoodsEvent(gameData);
            case ID_RIOT:
                return GenerateRiotEvent(gameData);
            case ID_FLIP_WALL:
                return GenerateFlipWallEvent(gameData);
            case ID_HAIR_CUT:
                return GenerateHairCutEvent(gameData);
            case ID_SELL_GOODS:
                return GenerateSellGoodsEvent(gameData);
        }

        return null;
    }

    /// <summary>
    /// Needs day 90 or later and at least 1% of the population infected. With a population of
    /// 10000, 80 confirmed plus 30 asymptomatic gives 1.1%, which qualifies.
    /// </summary>
    private static EventData GenerateVirusVariationEvent(GameData gameData)
    {
        if (gameData.day < 90)
        {
            return null;
        }

        EpidemicData epidemicData = gameData.epidemicData;
        // Unlike GetHomeQuarantineNum, this counts all asymptomatic cases, found or not.
        int positiveNum = epidemicData.positiveNum + epidemicData.asymptomaticNum;
        float positiveRate = (float)positiveNum / epidemicData.totalNum;
        if (positiveRate < 0.01f)
        {
            return null;
        }

        EventData eventData = new EventData
        {
            id = ID_VIRUS_VARIATION
        };
        return eventData;
    }

    /// <summary>
    /// Fires from day 5 onward, and only when stock is below
    /// GameUtils.GetCostGoodsNum(epidemicData, 3); the support amount is the constant
    /// GOODS_SUPPORT_NUM.
    /// </summary>
    private static EventData GenerateGoodsSupportEvent(GameData gameData)
    {
        if (gameData.day < 5)
        {
            return null;
        }

        int goods = gameData.goods;
        int needGoodsNum = GameUtils.GetCostGoodsNum(gameData.epidemicData, 3);
        if (goods >= needGoodsNum)
        {
            return null;
        }

        EventData eventData = new EventData();
        eventData.id = ID_GOODS_SUPPORT;
        eventData.args = new object[]{Constant.GOODS_SUPPORT_NUM};
        return eventData;
    }
    
    /// <summary>
    /// Fires from day 5 onward, and only when total staff is below the acid-test staff requirement
    /// plus 5.
    /// </summary>
    private static EventData GenerateMcSupportEvent(GameData gameData)
    {
        if (gameData.day < 5)
        {
            return null;
        }

        int mcNum = gameData.mcNum;
        int num = GameUtils.GetMcNumForAcidTest(gameData.epidemicData) + 5;
        if (mcNum >= num)
        {
            return null;
        }

        EventData eventData = new EventData();
        eventData.id = ID_MC_SUPPORT;
        eventData.args = new object[]{Constant.MC_SUPPORT_NUM};
        return eventData;
    }
    
    /// <summary>
    /// Needs the star with id StarData.ID_NIUGENTIAN and that star's community in lockdown.
    /// Strictly more than half of all communities must also be in lockdown: with 7 communities, 7 /
    /// 2 = 3 in integer division, so at least 4 are needed. The args order, name, morale and title,
    /// matches args[0], args[1] and args[2] in the intro.
    /// </summary>
    private static EventData GenerateAerobicsEvent(GameData gameData)
    {
        StarData starData = gameData.GetStarData(StarData.ID_NIUGENTIAN);
        if (starData == null)
        {
            return null;
        }

        List<CommunityData> communityDatas = gameData.communityDatas;
        CommunityData cd = gameData.GetCommunityData(starData.communityId);
        if (cd == null || !cd.InLockdown())
        {
            return null;
        }

        int num = 0;
        foreach (var communityData in communityDatas)
        {
            if (communityData.InLockdown())
            {
                num++;
            }
        }

        if (num <= (communityDatas.Count / 2))
        {
            return null;
        }
        
        EventData eventData = new EventData();
        eventData.id = ID_AEROBICS;
        eventData.args = new object[]{starData.GetName(), Constant.EVENT_AEROBICS_MORALE, starData.GetTitle()};
        return eventData;
    }

    /// <summary>
    /// Collects every community that passes func and returns one chosen uniformly at random (the
    /// integer Random.Range excludes its upper bound), or null when none pass.
    /// </summary>
    private static CommunityData RandomCommunityData(GameData gameData, System.Func<CommunityData, bool> func)
    {
        List<CommunityData> cds = gameData.communityDatas;
        List<CommunityData> availCds = new List<CommunityData>();
        foreach (var cd in cds)
        {
            if (func(cd))
            {
                availCds.Add(cd);
            }
        }

        int count = availCds.Count;
        if (count <= 0)
        {
            return null;
        }
        return availCds[UnityEngine.Random.Range(0, count)];
    }
    
    /// <summary>
    /// Picks any community with no filter. On an empty list, Random.Range(0, 0) returns 0 and the
    /// indexer throws.
    /// </summary>
    private static CommunityData RandomCommunityData(GameData gameData)
    {
        List<CommunityData> cds = gameData.communityDatas;
        int index = UnityEngine.Random.Range(0, cds.Count);
        return cds[index];
    }
    
    /// <summary>
    /// A community qualifies only if it received granted goods and has no rotten-meat event already
    /// in eventDatas, so the two events do not stack on one community.
    /// </summary>
    private static EventData GenerateGoodsCorruptionEvent(GameData gameData)
    {
        CommunityData cd = RandomCommunityData(gameData, communityData =>
        {
            if (gameData.HasCommunityEventData(ID_ROTTEN_MEAT, communityData.id))
            {
                return false;
            }
            if (communityData.grantGoods <= 0)
            {
                return false;
            }

            return true;
        });
        if (cd == null)
        {
            return null;
        }

        CommunityEventData eventData = new CommunityEventData();
        eventData.id = ID_GOODS_CORRUPTION;
        eventData.communityData = cd;
        return eventData;
    }
    
    private static EventData GenerateRottenMeatEvent(GameData gameData)
    {
        CommunityData cd = RandomCommunityData(gameData, communityData =>
        {
            if (communityData.grantGoods <= 0)
            {
                return false;
            }

            return true;
        });
        if (cd == null)
        {
            return null;
        }
        
        CommunityEventData eventData = new CommunityEventData();
        eventData.id = ID_ROTTEN_MEAT;
        eventData.communityData = cd;
        eventData.args = new object[]{Constant.EVENT_ROTTEN_MEAT_GOODS_RATIO, Constant.EVENT_ROTTEN_MEAT_MORALE}; // 损失50%的物资，减少5点民心
        return eventData;
    }
    
    /// <summary>
    /// Candidates are acid-tested communities with at least one star; one of that community's stars
    /// is then chosen at random to fill args with name, morale and title.
    /// </summary>
    private static EventData GenerateBumpIntoStarEvent(GameData gameData)
    {
        CommunityData cd = RandomCommunityData(gameData, communityData =>
        {
            // 核酸小区
            if (!communityData.acidTest)
            {
                return false;
            }
            
            // 当前小区有明星
            List<StarData> starDatas = communityData.starDatas;
            if (starDatas == null || starDatas.Count == 0)
            {
                return false;
            }

            return true;
        });
        if (cd == null)
        {
            return null;
        }

        List<StarData> starDatas = cd.starDatas;
        var index = UnityEngine.Random.Range(0, starDatas.Count);
        StarData starData = starDatas[index];

        CommunityEventData eventData = new CommunityEventData();
        eventData.id = ID_BUMP_INTO_STAR;
        eventData.communityData = cd;
        eventData.args = new object[]{starData.GetName(), Constant.EVENT_BUMP_INTO_STAR_MORALE, starData.GetTitle()};
        return eventData;
    }
    
    /// <summary>
    /// A candidate must be in lockdown, have received no granted goods, hold fewer goods than
    /// GetCostGoodsNum(cd, 2), have morale below 30, and have no riot already in eventDatas.
    /// </summary>
    private static EventData GenerateAskForGoodsEvent(GameData gameData)
    {
        CommunityData cd = RandomCommunityData(gameData, communityData =>
        {
            if (!communityData.InLockdown())
            {
                return false;
            }
            if (communityData.grantGoods > 0)
            {
                return false;
            }
            int num = GameUtils.GetCostGoodsNum(communityData, 2);
            if (communityData.goods >= num)
            {
                return false;
            }

            if (communityData.morale >= 30)
            {
                return false;
            }
            
            // 最近已经触发了骚乱事件
            if (gameData.HasCommunityEventData(ID_RIOT, communityData.id))
            {
                return false;
            }

            return true;
        });
        if (cd == null)
        {
            return null;
        }

        CommunityEventData eventData = new CommunityEventData();
        eventData.id = ID_ASK_FOR_GOODS;
        eventData.communityData = cd;
        eventData.args = new object[] {Constant.EVENT_ASK_FOR_GOODS_OPTION1_MORALE };
        return eventData;
    }
    
    /// <summary>
    /// Uses the same goods checks as the ask-for-goods event but is stricter: at least two ignored
    /// requests and morale below 25. Each of the two events excludes a community that already has
    /// the other one queued.
    /// </summary>
    private static EventData GenerateRiotEvent(GameData gameData)
    {
        CommunityData cd = RandomCommunityData(gameData, communityData =>
        {
            if (communityData.askForGoodsIgnoreTimes < 2)
            {
                return false;
            }
            if (!communityData.InLockdown())
            {
                return false;
            }
            if (communityData.grantGoods > 0)
            {
                return false;
            }
            int num = GameUtils.GetCostGoodsNum(communityData, 2);
            if (communityData.goods >= num)
            {
                return false;
            }

            if (communityData.morale >= 25)
            {
                return false;
            }
            
            // 最近已经触发了索要物资事件
            if (gameData.HasCommunityEventData(ID_ASK_FOR_GOODS, communityData.id))
            {
                return false;
            }

            return true;
        });
        if (cd == null)
        {
            return null;
        }
        
        // The ignore counter is reset as soon as the riot is generated, so two more ignored
        // requests are needed before the next riot.
        cd.askForGoodsIgnoreTimes = 0;

        CommunityEventData eventData = new CommunityEventData();
        eventData.id = ID_RIOT;
        eventData.communityData = cd;
        // The damage ratio is boxed as a float, so a reader must unbox it as float, not int.
        eventData.args = new object[] {Constant.EVENT_RIOT_MORALE, UnityEngine.Random.Range(0.3f, 1f)}; // 减少20点民心，随机损坏比例
        return eventData;
    }
    
    private static EventData GenerateFlipWallEvent(GameData gameData)
    {
        CommunityData cd = RandomCommunityData(gameData, communityData =>
        {
            if (!communityData.InLockdown())
            {
                return false;
            }

            if (communityData.morale >= 35)
            {
                return false;
            }

            return true;
        });
        if (cd == null)
        {
            return null;
        }

        CommunityEventData eventData = new CommunityEventData();
        eventData.id = ID_FLIP_WALL;
        eventData.communityData = cd;
        // The integer overload excludes the maximum, so this is 0, 1 or 2.
        eventData.args = new object[]{UnityEngine.Random.Range(0, 3)};
        return eventData;
    }
    
    /// <summary>
    /// Needs the star with id StarData.ID_LI_TONY, and its community must have been in lockdown for
    /// at least 30 continuous days.
    /// </summary>
    private static EventData GenerateHairCutEvent(GameData gameData)
    {
        StarData starData = gameData.GetStarData(StarData.ID_LI_TONY);
        if (starData == null)
        {
            return null;
        }
        CommunityData cd = gameData.GetCommunityData(starData.communityId);

        if (cd == null || !cd.InLockdown() || cd.continuousLockdownDays < 30)
        {
            return null;
        }
        
        CommunityEventData eventData = new CommunityEventData();
        eventData.id = ID_HAIR_CUT;
        eventData.communityData = cd;
        eventData.args = new object[]{starData.GetName(), Constant.EVENT_HAIR_CUT_MORALE, starData.GetTitle()};
        return eventData;
    }
    
    /// <summary>
    /// Candidates are locked-down communities with no goods (zero or less). args holds the goods on
    /// offer, the price and the factor. The price is 1% of the goods, truncated, plus 1: 250 goods
    /// cost 2 + 1 = 3, and 50 goods cost 0 + 1 = 1, so the price is at least 1.
    /// </summary>
    private static EventData GenerateSellGoodsEvent(GameData gameData)
    {
        int factor = 5;
        CommunityData cd = RandomCommunityData(gameData, communityData =>
        {
            if (!communityData.InLockdown())
            {
                return false;
            }
            if (communityData.goods > 0)
            {
                return false;
            }
            return true;
        });
        if (cd == null)
        {
            return null;
        }

        int goods = GameUtils.GetCostGoodsNum(cd, factor);
        int cost = (int)(goods * 0.01f) + 1;
        CommunityEventData eventData = new CommunityEventData();
        eventData.id = ID_SELL_GOODS;
        eventData.communityData = cd;
        eventData.args = new object[]{goods, cost, factor};
        return eventData;
    }
}

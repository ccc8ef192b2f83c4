/*
 * Number helpers for the simulation: the test points needed, the goods consumed over some days,
 * and a proportional split of a count between two groups. The CommunityData and EpidemicData
 * overloads use the same formulas.
 */
using UnityEngine;

public class GameUtils
{
    // 酸检数由待检数决定，每1000人至少安排1个点位
    public static int GetMcNumForAcidTest(CommunityData communityData)
    {
        // People still to test are the total minus dead, positive and found asymptomatic, divided
        // by ACID_TEST_MC_RATIO and rounded up; if the ratio is 1000, 2500 people give 3.
        var mcNum = Mathf.CeilToInt((communityData.totalNum - communityData.deadNum - communityData.positiveNum - communityData.foundAsymptomaticNum) * 1f / Constant.ACID_TEST_MC_RATIO);
        // A negative count, which occurs when the subtracted groups exceed the total, is clamped
        // to 0.
        if(mcNum < 0)
        {
            mcNum = 0;
        }
        return mcNum;
    }

    // 酸检数由待检数决定，每1000人至少安排1个点位
    public static int GetMcNumForAcidTest(EpidemicData epidemicData)
    {
        var mcNum = Mathf.CeilToInt((epidemicData.totalNum - epidemicData.deadNum - epidemicData.positiveNum - epidemicData.foundAsymptomaticNum) * 1f / Constant.ACID_TEST_MC_RATIO);
        if(mcNum < 0)
        {
            mcNum = 0;
        }
        return mcNum;
    }

    public static int GetCostGoodsNum(CommunityData communityData, int day)
    {
        // Every living person uses one unit a day; 100 people with 10 dead over 3 days give 270.
        return (communityData.totalNum - communityData.deadNum) * day;
    }

    public static int GetCostGoodsNum(EpidemicData epidemicData, int day)
    {
        return (epidemicData.totalNum - epidemicData.deadNum) * day;
    }


    public static void SplitNum(int totalNum, int toSplitNum, int p1Num, int p2Num, out int split1Num, out int split2Num)
    {
        // 计算分配多少个给第1类显示对象，多少给第2类显示对象
        // 分配出总个数n，第1类显示对象p1应占total1_num，第2类p2应占total2_num，那么n对p1，p2的分配数占一个比例，按此比例计算嘛
        var rate = toSplitNum*1.0f/totalNum;
        // The combined share is truncated and group 2 gets whatever group 1 does not, so split1Num
        // plus split2Num always equals it; totalNum 10, toSplitNum 5, p1Num 3 and p2Num 7 give 1
        // and 4.
        var remaining = (int)(rate * (p1Num + p2Num));
        split1Num = (int)(rate * p1Num);
        split2Num = remaining - split1Num;
        // If group 2 would get more than p2Num, one unit moves to group 1.
        if(split2Num > p2Num)
        {
            split1Num = split1Num + 1;
            split2Num = split2Num - 1;
        }
    }
}

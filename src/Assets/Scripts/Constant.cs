using UnityEngine;

public class Constant{
    public const int INIT_COMMUNITY_MORALE = 70, COMMUNITY_MORALE_NATURAL_LIMIT = 70, COMMUNITY_MORALE_LIMIT = 100, COMMUNITY_MORALE_DAY_INC = 5, INIT_COMMUNITY_GOODS_RATIO = 5, COMMUNITY_GOODS_RATIO_NATURAL_LIMIT = 5, COMMUNITY_GOODS_RATIO_DAY_INC = 3,
        LOCKDOWN_COMMUNITY_MORALE_DAY_DEC = 5, PRECISE_COMMUNITY_MORALE_DAY_DEC = 1, GOODS_SHORTAGE_COMMUNITY_MORALE_DAY_DEC = 20,
        UNLOCKDOWN_COMMUNITY_MORALE_INC = 10, GRANT_COMMUNITY_MORALE_INC = 10;
    public const int INIT_MONEY = 2000, MONEY_LIMIT = 999999999, HOSPITAL_LIMIT = 100, INIT_GOODS_NUM = 1000000, INIT_MC_NUM = 100, ACID_TEST_MC_RATIO = 1000,
        GOODS_SUPPORT_NUM = 200000, MC_SUPPORT_NUM = 20,
        EVENT_AEROBICS_MORALE = 10, EVENT_ROTTEN_MEAT_MORALE = 5, EVENT_BUMP_INTO_STAR_MORALE = 20, EVENT_ASK_FOR_GOODS_OPTION1_MORALE = 5, EVENT_FRAUD_FOR_GOODS_MORALE = 10, EVENT_RIOT_MORALE = 20, EVENT_HAIR_CUT_MORALE = 30, EVENT_TAX_INCOME_MONEY = 2000, EVENT_SELL_GOODS_OPTION3_MORALE = 5;
    public const float EVENT_ROTTEN_MEAT_GOODS_RATIO = 0.5f;
    public const int AD_MONEY_REWARD = 1000;
    public const float PER_BIG_WHITE_OBSTACLE_LENGTH = 5f, BIG_WHITE_OBSTACLE_MIN_LENGTH= 50;
    public const int OBSTACLE_LIMIT = 10;
    public const int RESIDENT_ICON_MAX_NUM = 300, RESIDENT_ICON_MIN_NUM = 100, RESIDENT_ICON_PER_VALUE = 500;
    public const float STREAM_MODE_MAX_RELATIVE_RATIO = 4f;
    public const int MAX_STAGE_ID = 20, AD_OBSTACLE_LIMIT = 1, SPEED_STAGE_MAX_SPEED = 3, SPEED_STAGE_UNLOCK_STAGE_ID = 10;
    public const string CONFIRM_KEY_NEXTDAY = "Confirm/NextDay", CONFIRM_KEY_FAST_FORWARD = "Confirm/FastForward", CONFIRM_KEY_ALL_LOCKDOWN = "Confirm/AllLockdown", CONFIRM_KEY_ALL_UNLOCKDOWN = "Confirm/AllUnlockdown", CONFIRM_KEY_ALL_ACID_TEST = "Confirm/AllAcidTest", CONFIRM_KEY_PART_ACID_TEST = "Confirm/PartAcidTest", CONFIRM_KEY_ALL_GRANT = "Confirm/AllGrant",
        CONFIRM_KEY_ALL_QUARANTINE = "Confirm/AllQuarantine", CONFIRM_KEY_PART_QUARANTINE = "Confirm/PartQuarantine";
    public const string KEY_ROLE_LOCKED_PREFIX = "Role/", KEY_AGREE_USER_PRIVACY = "AgreeUserPrivacy", KEY_STREAM_MODE_SPEED = "StreamModeSpeed", KEY_DEBUG = "Debug";
    public const string TEXT_CLICK_BLANK_HIDE = "点击空白区域关闭", TEXT_CLICK_CONTINUE = "点击任意区域继续", TEXT_CLICK_BLANK_CONTINUE = "点击空白区域继续",
        TEXT_POLICY_PUBLISHED = "政策已下达", TEXT_MC_NOT_ENOUGH = "医护人员不足",
        TEXT_GOODS_NOT_ENOUGH = "剩余物资不足一日份", TEXT_GOODS_NOT_ENOUGH2 = "剩余物资不足",
        TEXT_NO_HOME_QUARANTINE = "无居家隔离人群", TEXT_NO_HOSPITAL_CAPACITY = "所有方舱已满",
        TEXT_BIG_WHITE_NOT_ENOUGH = "大白数量过少，无法形成新的人墙", TEXT_BIG_WHITE_NOT_ENOUGH2 = "白色障碍物剩余长度不够，无法设置新的障碍物",
        TEXT_FAST_FORWARD_CONFIRM = "是否确定快进到{0}天后？将清除设置的障碍物并跳过人群流动模拟",
        TEXT_BACK_HOME_CONFIRM = "是否确定返回主菜单？", TEXT_BACK_STAGE_LIST_CONFIRM = "是否确定返回关卡列表？";
    public const int RESULT_PERFECT_VICTORY = 1, RESULT_VICTORY = 2, RESULT_BITTER_VICTORY = 3, RESULT_HERD_IMMUNITY = 4, RESULT_LOSE = 5,
        STAGE_RESULT_SUCCESS = 1, STAGE_RESULT_FAIL = 2;
    public static Color COLOR_TRANSPARENT_RED = new Color(0.933333f, 0, 0, 0.392156f), COLOR_TRANSPARENT_GREEN = new Color(0, 0.933333f, 0, 0.392156f);
    public static Color[] COMMUNITY_COLORS = new Color[]{ new Color32(53, 186, 243, 255), new Color32(250, 129, 50, 255), new Color32(255, 48, 48, 255), new Color32(50, 205, 50, 255), new Color32(191, 62, 255, 255), new Color32(255, 246, 143, 255),
                                                           new Color32(0, 238, 238, 255), new Color32(255, 110, 180, 255), new Color32(171, 130, 255, 255)};
    public const float COMMUNITY_SIZE_UNIT = 100f, COMMUNITY_DISTRICT_SIZE = 250, COMMUNITY_DISTRICT_SPACE = 50, COMMUNITY_DISTRICT_PADDING = 50;
    public const int SPEED_NEXT_DAY = 0, SPEED_FIVE_DAY = 1, SPEED_TEN_DAY = 2;
    public const int DIFFICULTY_EASY = 0, DIFFICULTY_HARD = 1, DIFFICULTY_DEVIL = 2;
    public const int ROLE_ID_XIAOBAI = 0, ROLE_ID_ZHAOGUOZHONG = 1, ROLE_ID_WANGMO = 2;
    public const int SKILL_ID_VACCINE = 1, SKILL_ID_PRECISE = 2;
    public const string TAG_RESIDENT = "resident", TAG_OBSTACLE = "obstacle", TAG_HORIZONTAL_OBSTACLE = "horizontalObstacle", TAG_VERTICAL_OBSTACLE = "verticalObstacle";
    public const string LAYER_COMMUNITY = "community";
    public const string LAYER_RESIDENT = "resident", LAYER_RESIDENT2 = "resident2", LAYER_OBSTACLE = "obstacle", LAYER_WEAKOBSTACLE = "weakobstacle", LAYER_RESIDENT2R = "resident2r";
    public const int OBSTACLE_TYPE_LINE = 0, OBSTACLE_TYPE_BOX = 1, OBSTACLE_TYPE_BIGWHITE = 2;
    public const int OPERATION_MODE_NORMAL = 0, OPERATION_MODE_SET_OBSTACLE = 1, OPERATION_MODE_STREAM = 2;
    public const int GAME_MODE_NORMAL = 0, GAME_MODE_STAGE = 1;
    public const int STAGE_MODE_NORMAL = 0, STAGE_MODE_REVERSE = 1, STAGE_MODE_SPEED = 2;
    public const int R_TYPE_NORMAL = 0, R_TYPE_FLASH = 1, R_TYPE_MICRO = 2;
    public const int PF_NONE = 0, PF_TAPTAP = 1;

    public static int pf = PF_TAPTAP;
    /// <summary>
    /// 根据角色id获取角色中文名
    /// </summary>
    /// <param name="roleId"></param>
    /// <returns></returns>
    public static string GetRoleCname(int roleId){
        switch(roleId){
            case ROLE_ID_XIAOBAI:
                return "小白";
            case ROLE_ID_ZHAOGUOZHONG:
                return "赵国中";
            case ROLE_ID_WANGMO:
                return "王魔";
            default: return null;
        }
    }
    /// <summary>
    /// 获取存档文件路径
    /// </summary>
    /// <returns></returns>
    public static string GetSavePath(){
        #if UNITY_EDITOR
        return Application.persistentDataPath + "/save0";
        #else
        return Application.persistentDataPath + "/save0";
        #endif
    }
    /// <summary>
    /// 获取关卡存档文件路径
    /// </summary>
    /// <returns></returns>
    public static string GetStageSavePath(){
        #if UNITY_EDITOR
        return Application.persistentDataPath + "/stage";
        #else
        return Application.persistentDataPath + "/stage";
        #endif
    }
    /// <summary>
    /// 获取大白数量下界
    /// </summary>
    public static int GetMinBigWhiteNum(){
        float d = BIG_WHITE_OBSTACLE_MIN_LENGTH / PER_BIG_WHITE_OBSTACLE_LENGTH;
        return Mathf.CeilToInt(d);
    }
}

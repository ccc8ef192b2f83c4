/*
 * Main in-game HUD. It shows the role, day, money, goods, leftMcNum and simulation speed, and it
 * runs a pop-up command menu whose badges mark which bulk commands are currently worth using.
 * Values arrive through DataBinder events subscribed in Awake and removed in OnDestroy. Each tip
 * handler recomputes one condition from GameData, toggles its own badge and records the result in
 * a bit field, so a summary badge lights while any condition holds. The grant button handles both
 * click and long press, and the menu hides itself after 12 idle seconds.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameUI : MonoBehaviour
{
    /// <summary>
    /// These are bit positions, not masks: UpdateTipsBit shifts 1 left by them, so GRANT (3) sets
    /// 0b1000.
    /// </summary>
    private const int TIPS_BIT_MASK_LOCKDOWN = 0;
    private const int TIPS_BIT_MASK_UNLOCKDOWN = 1;
    private const int TIPS_BIT_MASK_ACID_TEST = 2;
    private const int TIPS_BIT_MASK_GRANT = 3;
    private const int TIPS_BIT_MASK_QUARANTINE = 4;
    private const int TIPS_BIT_MASK_OBSTACLE = 5;

    public static GameUI Instance;

    public Image avatarImage;
    public Text nameText;
    public GameObject nextDayIcon;
    public GameObject fiveDayIcon;
    public GameObject tenDayIcon;
    public Text dayText;
    public Text moneyText;
    public Text goodsText;
    public Text leftMcNumText;
    public GameObject subCmdPanel;
    public UIMouseHandler grantButtonMouseHandler;
    public GameObject grantButtonHighlight;

    public GameObject lockdownAllTips;
    public GameObject unlockdownAllTips;
    public GameObject acidTestAllTips;
    public GameObject grantAllTips;
    public GameObject quarantineAllTips;
    public GameObject obstacleTips;
    public GameObject cmdTips;

    /// <summary>
    /// One bit per tip condition; cmdTips is visible while any bit is set.
    /// </summary>
    private int tipsBits;
    /// <summary>
    /// Pending 12-second auto-hide of the command menu, or null when none is scheduled.
    /// </summary>
    private Tween delayHideSubCmdTween;

    private void Awake()
    {
        Instance = this;

        // The menu starts hidden; HandleManageButton opens it.
        subCmdPanel.SetActive(false);

        // The grant-all button has two actions: a click grants with false and a long click grants
        // with true, and a pulsing highlight shows while the button is held.
        grantButtonMouseHandler.enableLongPress = true;
        grantButtonMouseHandler.onPress += OnPressGrantButton;
        grantButtonMouseHandler.onClick += OnClickGrantButton;
        grantButtonMouseHandler.onLongClick += OnLongClickGrantButton;
        grantButtonMouseHandler.onLongPress += OnLongPressGrantButton;
        grantButtonMouseHandler.onCancelLongPress += OnCancelLongPressGrantButton;
        grantButtonHighlight.SetActive(false);

        DataBinder.Instance.OnDayChanged += OnDayChanged;
        DataBinder.Instance.OnMoneyChanged += OnMoneyChanged;
        DataBinder.Instance.OnGoodsChanged += OnGoodsChanged;
        DataBinder.Instance.OnLeftMcNumChanged += OnLeftMcNumChanged;
        DataBinder.Instance.OnSpeedChanged += UpdateSpeedView;
        DataBinder.Instance.OnLockdownAllTipsChanged += UpdateLockdownAllTips;
        DataBinder.Instance.OnUnlockdownAllTipsChanged += UpdateUnlockdownAllTips;
        DataBinder.Instance.OnAcidTestAllTipsChanged += UpdateAcidTestAllTips;
        DataBinder.Instance.OnGrantAllTipsChanged += UpdateGrantAllTips;
        DataBinder.Instance.OnQuarantineAllTipsChanged += UpdateQuarantineAllTips;
        DataBinder.Instance.OnObstacleTipsChanged += UpdateObstacleTips;
        DataBinder.Instance.OnOperationModeChanged += OnModeChanged;
        DataBinder.Instance.OnGameModeChanged += OnModeChanged;
    }

    private void OnDestroy()
    {
        DataBinder.Instance.OnDayChanged -= OnDayChanged;
        DataBinder.Instance.OnMoneyChanged -= OnMoneyChanged;
        DataBinder.Instance.OnGoodsChanged -= OnGoodsChanged;
        DataBinder.Instance.OnLeftMcNumChanged -= OnLeftMcNumChanged;
        DataBinder.Instance.OnSpeedChanged -= UpdateSpeedView;
        DataBinder.Instance.OnLockdownAllTipsChanged -= UpdateLockdownAllTips;
        DataBinder.Instance.OnUnlockdownAllTipsChanged -= UpdateUnlockdownAllTips;
        DataBinder.Instance.OnAcidTestAllTipsChanged -= UpdateAcidTestAllTips;
        DataBinder.Instance.OnGrantAllTipsChanged -= UpdateGrantAllTips;
        DataBinder.Instance.OnQuarantineAllTipsChanged -= UpdateQuarantineAllTips;
        DataBinder.Instance.OnObstacleTipsChanged -= UpdateObstacleTips;
        DataBinder.Instance.OnOperationModeChanged -= OnModeChanged;
        DataBinder.Instance.OnGameModeChanged -= OnModeChanged;
    }

    public void UpdateGameData(GameData gameData)
    {
        var roleId = gameData.roleId;
        avatarImage.sprite = Resources.Load<Sprite>("Role/Avatar/" + roleId);
        nameText.text = Constant.GetRoleCname(roleId);
    }

    /// <summary>
    /// Day is stored zero-based and shown one-based, so value 0 displays "1".
    /// </summary>
    private void OnDayChanged(int value)
    {
        dayText.text = (value + 1).ToString();
    }

    private void OnMoneyChanged(int value)
    {
        // Positive amounts get the 万 unit suffix; zero and negative amounts are shown bare.
        if (value > 0)
        {
            moneyText.text = value.ToString() + "万";
        }
        else
        {
            moneyText.text = value.ToString();
        }
    }

    private void OnGoodsChanged(int value)
    {
        goodsText.text = value.ToString("N0");
    }

    private void OnLeftMcNumChanged(int value)
    {
        leftMcNumText.text = value.ToString();
    }

    public void Clear()
    {
        ClearSubCmdPanel();
    }

    /// <summary>
    /// Does nothing when no hide is pending; nulling the field lets the next start replace it.
    /// </summary>
    private void KillDelayHideSubCmdTween()
    {
        if (delayHideSubCmdTween != null)
        {
            delayHideSubCmdTween.Kill();
            delayHideSubCmdTween = null;
        }
    }

    /// <summary>
    /// Callers kill the pending tween before starting a new one, so at most one auto-hide is
    /// tracked at a time.
    /// </summary>
    private void StartDelayHideSubCmdTween()
    {
        delayHideSubCmdTween = DOVirtual.DelayedCall(12, () =>
        {
            // Clearing the reference first stops KillDelayHideSubCmdTween from acting on a tween
            // that has already completed.
            delayHideSubCmdTween = null;
            subCmdPanel.SetActive(false);
        });
    }

    private void ClearSubCmdPanel()
    {
        KillDelayHideSubCmdTween();
        // Also stops any scale-in animation still running on the menu.
        subCmdPanel.transform.DOKill();
    }

    /// <summary>
    /// Reopens the menu from scale zero, growing to full size over 0.5 s, after stopping any
    /// earlier animation and timer, then starts a new 12-second countdown.
    /// </summary>
    public void HandleManageButton()
    {
        ClearSubCmdPanel();
        subCmdPanel.transform.localScale = Vector2.zero;
        subCmdPanel.SetActive(true);
        subCmdPanel.transform.DOScale(Vector2.one, 0.5f);
        StartDelayHideSubCmdTween();
    }

    /// <summary>
    /// Any sub-command interaction restarts the 12-second countdown.
    /// </summary>
    public void HandleSubCmdButton()
    {
        KillDelayHideSubCmdTween();
        StartDelayHideSubCmdTween();
    }

    /// <summary>
    /// Pressing the grant button restarts the countdown; if the press turns into a long press,
    /// OnLongPressGrantButton stops the countdown until release.
    /// </summary>
    private void OnPressGrantButton()
    {
        KillDelayHideSubCmdTween();
        StartDelayHideSubCmdTween();
    }

    private void OnClickGrantButton()
    {
        GameManager.Instance.HandleGrantAllButton(false);
    }

    /// <summary>
    /// The long click first ends the highlight, which also restarts the countdown, and then grants
    /// with true.
    /// </summary>
    private void OnLongClickGrantButton()
    {
        OnCancelLongPressGrantButton();
        GameManager.Instance.HandleGrantAllButton(true);
    }

    /// <summary>
    /// While the button is held, the countdown is stopped and the highlight pulses between scale 1
    /// and 1.2 every 0.4 s.
    /// </summary>
    private void OnLongPressGrantButton()
    {
        KillDelayHideSubCmdTween();
        grantButtonHighlight.SetActive(true);
        grantButtonHighlight.transform.localScale = Vector2.one;
        grantButtonHighlight.transform.DOScale(new Vector2(1.2f, 1.2f), 0.4f).SetLoops(-1, LoopType.Yoyo);
    }

    /// <summary>
    /// Kills the pulse and resets the scale to 1 so the next long press starts from normal size;
    /// the auto-hide countdown resumes.
    /// </summary>
    private void OnCancelLongPressGrantButton()
    {
        StartDelayHideSubCmdTween();
        grantButtonHighlight.transform.DOKill();
        grantButtonHighlight.transform.localScale = Vector2.one;
        grantButtonHighlight.SetActive(false);
    }

    /// <summary>
    /// SPEED_FIVE_DAY and SPEED_TEN_DAY show their own icons; any other value shows the next-day
    /// icon.
    /// </summary>
    private void UpdateSpeedView(int speed)
    {
        switch (speed)
        {
            case Constant.SPEED_FIVE_DAY:
                nextDayIcon.SetActive(false);
                fiveDayIcon.SetActive(true);
                tenDayIcon.SetActive(false);
                break;
            case Constant.SPEED_TEN_DAY:
                nextDayIcon.SetActive(false);
                fiveDayIcon.SetActive(false);
                tenDayIcon.SetActive(true);
                break;
            default:
                nextDayIcon.SetActive(true);
                fiveDayIcon.SetActive(false);
                tenDayIcon.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Cycles next day -&gt; five days -&gt; ten days -&gt; next day. This method does not redraw
    /// the icons itself; UpdateSpeedView is subscribed to OnSpeedChanged.
    /// </summary>
    public void HandleSpeedButton()
    {
        var newSpeed = Constant.SPEED_NEXT_DAY;
        switch (DataBinder.Instance.Speed)
        {
            case Constant.SPEED_FIVE_DAY:
                newSpeed = Constant.SPEED_TEN_DAY;
                break;
            case Constant.SPEED_TEN_DAY:
                newSpeed = Constant.SPEED_NEXT_DAY;
                break;
            default:
                newSpeed = Constant.SPEED_FIVE_DAY;
                break;
        }
        DataBinder.Instance.Speed = newSpeed;
    }

    public void HandleClickMoneyIcon()
    {
        TipsPanel.Instance.Show(Input.mousePosition, "资金");
    }

    public void HandleClickGoodsIcon()
    {
        TipsPanel.Instance.Show(Input.mousePosition, "物资");
    }

    public void HandleClickMcIcon()
    {
        TipsPanel.Instance.Show(Input.mousePosition, "医护人员");
    }

    /// <summary>
    /// The badge lights when at least one community is UNLOCKED and stops looking at the first
    /// match.
    /// </summary>
    private void UpdateLockdownAllTips()
    {
        var communityDatas = GameData.Instance.communityDatas;
        var value = false;
        foreach (var communityData in communityDatas)
        {
            if (communityData.lockState == CommunityData.LockState.UNLOCKED)
            {
                value = true;
                break;
            }
        }
        lockdownAllTips.SetActive(value);
        UpdateTipsBit(TIPS_BIT_MASK_LOCKDOWN, value);
    }

    /// <summary>
    /// The badge lights when at least one community is LOCKED.
    /// </summary>
    private void UpdateUnlockdownAllTips()
    {
        var communityDatas = GameData.Instance.communityDatas;
        var value = false;
        foreach (var communityData in communityDatas)
        {
            if (communityData.lockState == CommunityData.LockState.LOCKED)
            {
                value = true;
                break;
            }
        }
        unlockdownAllTips.SetActive(value);
        UpdateTipsBit(TIPS_BIT_MASK_UNLOCKDOWN, value);
    }

    /// <summary>
    /// Lights when some untested community needs no more than leftMcNum for its test. Communities
    /// are checked one at a time, not summed: e.g. needs of 3 and 4 with leftMcNum 5 turn it on.
    /// </summary>
    private void UpdateAcidTestAllTips()
    {
        var gameData = GameData.Instance;
        var leftMcNum = gameData.leftMcNum;
        var communityDatas = gameData.communityDatas;
        var value = false;
        foreach (var communityData in communityDatas)
        {
            if (!communityData.acidTest)
            {
                var mcNum = GameUtils.GetMcNumForAcidTest(communityData);
                if (mcNum <= leftMcNum)
                {
                    value = true;
                    break;
                }
            }
        }
        acidTestAllTips.SetActive(value);
        UpdateTipsBit(TIPS_BIT_MASK_ACID_TEST, value);
    }

    /// <summary>
    /// Offered only while grantAllTimes is zero or below. It then sums the goods cost of one grant
    /// to each LOCKED community, and the total must be positive and affordable; e.g. costs 200 and
    /// 300 with 600 goods turn it on, while 400 goods leave it off.
    /// </summary>
    private void UpdateGrantAllTips()
    {
        var gameData = GameData.Instance;
        var value = false;
        if (gameData.grantAllTimes <= 0)
        {
            var balance = gameData.goods;
            var totalNum = 0;
            foreach (var communityData in gameData.communityDatas)
            {
                if (communityData.lockState == CommunityData.LockState.LOCKED)
                {
                    totalNum += GameUtils.GetCostGoodsNum(communityData, 1);
                }
            }
            value = totalNum > 0 && totalNum <= balance;
        }
        grantAllTips.SetActive(value);
        UpdateTipsBit(TIPS_BIT_MASK_GRANT, value);
    }

    private void UpdateQuarantineAllTips()
    {
        var gameData = GameData.Instance;
        var epidemicData = gameData.epidemicData;
        // Needs people in home quarantine beyond those already counted as to-quarantine, and also
        // free hospital capacity.
        var value = epidemicData.GetHomeQuarantineNum() - epidemicData.toQuarantineNum > 0 &&
            gameData.GetHospitalLeftCapacity() > 0;
        quarantineAllTips.SetActive(value);
        UpdateTipsBit(TIPS_BIT_MASK_QUARANTINE, value);
    }

    private void UpdateObstacleTips()
    {
        // Outside normal game mode, the obstacle badge and its bit keep their previous values.
        if (DataBinder.Instance.GameMode != Constant.GAME_MODE_NORMAL)
        {
            return;
        }
        var gameData = GameData.Instance;
        var value = false;
        // Lights when leftBigWhiteNum reaches the minimum, or else when some obstacle is still
        // unused.
        if (gameData.leftBigWhiteNum >= Constant.GetMinBigWhiteNum())
        {
            value = true;
        }
        else
        {
            value = gameData.HasUnusedObstacleData();
        }
        obstacleTips.SetActive(value);
        UpdateTipsBit(TIPS_BIT_MASK_OBSTACLE, value);
    }

    /// <summary>
    /// Sets or clears one bit, then refreshes the summary badge; e.g. bits 0b0101 with bit 2 turned
    /// off become 0b0001, so cmdTips stays visible.
    /// </summary>
    private void UpdateTipsBit(int mask, bool on)
    {
        if (on)
        {
            tipsBits = tipsBits | (1 << mask);
        }
        else
        {
            tipsBits = tipsBits & ~(1 << mask);
        }
        UpdateCmdTips();
    }

    private void UpdateCmdTips()
    {
        cmdTips.SetActive(tipsBits > 0);
    }

    public void HandleHomeButton()
    {
        // Goes to the main menu only on CONFIRM; any other button just closes the dialog.
        DialogPanel.Instance.Confirm(Constant.TEXT_BACK_HOME_CONFIRM, (buttonType) =>
        {
            if (buttonType == DialogPanel.ButtonType.CONFIRM)
            {
                MainMenu.Instance.Show();
            }
        });
    }

    public void HandleAddMoneyButton()
    {
        var rewardMoney = Constant.AD_MONEY_REWARD;
        DialogPanel.Instance.Confirm(string.Format("完整观看一次广告可获得<color=#008B45>{0}万资金</color>奖励，是否确定要播放广告？", rewardMoney.ToString("N0")), (buttonType) =>
        {
            if (buttonType == DialogPanel.ButtonType.CONFIRM)
            {
                // A false return from ShowRewardVideo leads straight to an alert dialog.
                var suc = AdManager.Instance.ShowRewardVideo(OnAddMoneyAdReward);
                if (!suc)
                {
                    DialogPanel.Instance.Alert("广告加载失败，请稍后再试", null);
                }
            }
        });
    }

    private void OnAddMoneyAdReward(bool success)
    {
        // The reward is added only on success, capped at MONEY_LIMIT, and written to both GameData
        // and DataBinder; e.g. if the sum would exceed the cap, money becomes exactly MONEY_LIMIT.
        if (success)
        {
            var gameData = GameData.Instance;
            var money = gameData.money + Constant.AD_MONEY_REWARD;
            money = Mathf.Min(money, Constant.MONEY_LIMIT);
            gameData.money = money;
            DataBinder.Instance.Money = money;
            LightPromptPanel.Instance.Show($"资金+{Constant.AD_MONEY_REWARD.ToString("N0")}万", true, true);
        }
    }

    /// <summary>
    /// The value argument is unused because both mode events lead here, so the current pair of
    /// modes is read from DataBinder. The HUD hides in the obstacle-setting and stream operation
    /// modes; otherwise it shows only in normal game mode.
    /// </summary>
    private void OnModeChanged(int value)
    {
        var gameMode = DataBinder.Instance.GameMode;
        var operationMode = DataBinder.Instance.OperationMode;
        switch (operationMode)
        {
            case Constant.OPERATION_MODE_SET_OBSTACLE:
            case Constant.OPERATION_MODE_STREAM:
                gameObject.SetActive(false);
                break;
            default:
                gameObject.SetActive(gameMode == Constant.GAME_MODE_NORMAL);
                break;
        }
    }
}

/*
 * Shows one community's statistics and policy controls. AfterShow takes the CommunityData from
 * args[0], and UpdateView caches it in communityData; every sub-view refresher and button handler
 * reads that field, so UpdateView must run before any of them. Buttons change the community or the
 * global GameData directly and then notify DataBinder. The panel also listens to DataBinder lock
 * and acid-test events and refreshes only when they concern the shown community. Clear stops
 * animations, destroys history items and returns to the info tab; the prev/next handlers call it
 * before switching community.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Fenlenia.UI;
using DG.Tweening;

public class CommunityInfoPanel : Panel
{
    /// <summary>
    /// Set in Init, so it refers to the most recently initialised panel.
    /// </summary>
    public static CommunityInfoPanel Instance;

    /// <summary>
    /// Values for showType: the info tab shows statPanels, and the policy tab shows
    /// historyPolicyPanel.
    /// </summary>
    private const int SHOW_TYPE_INFO = 0;
    private const int SHOW_TYPE_POLICY = 1;

    public Text titleText;

    public Text totalNumText;
    public Text positiveNumText;
    public Text accumulatePositiveNumText;
    public Text asymptomaticNumText;
    public Text homeQuarantineNumText;
    public Text deadNumText;
    public Text addedPositiveNumText;
    public Text addedAsymptomaticNumText;
    public Text addedDeadNumText;
    public Text addedHealthyNumText;
    public Text infectionRateText;
    public Text asymptomaticProportionText;
    public Text deadRateText;

    public Image lockImage;
    public Image unlockImage;
    public Text moraleText;
    public Text goodsText;
    public Button lockdownButton;
    public Text lockdownTipsText;
    public Button unlockdownButton;
    public Text unlockdownTipsText;
    public Button acidTestButton;
    public Text acidTestTipsText;
    public Button grantButton;
    public Text grantTipsText;
    public Text totalGrantTimesText;
    public Button quarantineButton;
    public Text quarantineTipsText;

    public Transform historyPolicyList;
    public GameObject historyPolicyItemPrefab;
    public GameObject historyPolicyPanel;
    public GameObject statPanels;

    public GameObject infoButton;
    public GameObject policyButton;

    /// <summary>
    /// Defaults to 0 (SHOW_TYPE_INFO), and Clear resets it to that value, so a cleared panel opens
    /// on the statistics tab.
    /// </summary>
    private int showType;

    /// <summary>
    /// The community being displayed. It is null after Clear, and both event handlers check for
    /// that before refreshing.
    /// </summary>
    private CommunityData communityData;

    /// <summary>
    /// Subscribes to two DataBinder events. OnDestroy removes the same two handlers, so the binder
    /// keeps no reference to a destroyed panel.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        Instance = this;

        DataBinder.Instance.OnLockStateChanged += OnLockStateChanged;
        DataBinder.Instance.OnAcidTestStateChanged += OnAcidTestStateChanged;
    }

    private void OnDestroy()
    {
        DataBinder.Instance.OnLockStateChanged -= OnLockStateChanged;
        DataBinder.Instance.OnAcidTestStateChanged -= OnAcidTestStateChanged;
    }

    protected override void AfterShow(params object[] args)
    {
        base.AfterShow(args);

        // Callers must pass the community as the first argument.
        CommunityData communityData = args[0] as CommunityData;
        UpdateView(communityData);
    }

    /// <summary>
    /// Fills every statistic text and then runs each section refresher in turn. HandlePrevButton
    /// and HandleNextButton reuse the same sequence when stepping to another community.
    /// </summary>
    private void UpdateView(CommunityData communityData)
    {
        this.communityData = communityData;

        titleText.text = communityData.cname;

        // N0 formats with thousands separators and no decimals.
        totalNumText.text = communityData.totalNum.ToString("N0");
        positiveNumText.text = communityData.positiveNum.ToString("N0");
        int accPosNum = communityData.accumulatePositiveNum;
        accumulatePositiveNumText.text = accPosNum.ToString("N0");
        int asymptomaticNum = communityData.foundAsymptomaticNum;
        asymptomaticNumText.text = asymptomaticNum.ToString("N0");
        deadNumText.text = communityData.deadNum.ToString("N0");
        addedPositiveNumText.text = communityData.addedPositiveNum.ToString("N0");
        addedAsymptomaticNumText.text = communityData.addedFoundAsymptomaticNum.ToString("N0");
        addedDeadNumText.text = communityData.addedDeadNum.ToString("N0");
        addedHealthyNumText.text = communityData.addedFoundRecoverNum.ToString("N0");
        // Current positives are confirmed positives plus found asymptomatic cases. For example, 30
        // + 10 out of 1,000 residents gives 40/1000, shown as 4.00% with P2.
        int curPosPopulation = communityData.positiveNum + asymptomaticNum;
        // This is float division, so a totalNum of zero yields NaN or infinity rather than an
        // exception.
        float infectionRate = curPosPopulation * 1.0f / communityData.totalNum;
        infectionRateText.text = infectionRate.ToString("P2");
        // The check avoids a zero denominator, and "/" is shown instead. For example, 10
        // asymptomatic of 40 current positives gives 25.00%.
        if (curPosPopulation > 0)
        {
            float asymptomaticProportion = asymptomaticNum * 1.0f / curPosPopulation;
            asymptomaticProportionText.text = asymptomaticProportion.ToString("P2");
        }
        else
        {
            asymptomaticProportionText.text = "/";
        }
        // The death rate is based on cumulative positives, not current ones. For example, 3 dead
        // of 120 accumulated positives gives 2.50%.
        if (accPosNum > 0)
        {
            float deadRate = communityData.deadNum * 1.0f / accPosNum;
            deadRateText.text = deadRate.ToString("P2");
        }
        else
        {
            deadRateText.text = "/";
        }
        moraleText.text = communityData.morale.ToString();

        UpdateGoodsView();

        UpdateLockStateView();

        UpdateAcidTestView();

        UpdateGrantGoodsView();

        UpdateQuarantineView();

        UpdateHistoryPolicyView();

        OnShowTypeChanged();
    }

    /// <summary>
    /// Shows the community's goods in red when they are below the cost of one grant, as given by
    /// GetCostGoodsNum(communityData, 1). Goods already granted are appended in green, e.g. "1,200"
    /// then a green "+500".
    /// </summary>
    private void UpdateGoodsView()
    {
        string colorStr;
        int goods = communityData.goods;
        int costGoods = GameUtils.GetCostGoodsNum(communityData, 1);
        if (goods < costGoods)
        {
            colorStr = string.Format("<color=red>{0}</color>", goods.ToString("N0"));
        }
        else
        {
            colorStr = goods.ToString("N0");
        }
        int grantGoods = communityData.grantGoods;
        if (grantGoods > 0)
        {
            colorStr += string.Format("<color=green>+{0}</color>", grantGoods.ToString("N0"));
        }
        goodsText.text = colorStr;
    }

    /// <summary>
    /// Switches which content panel is active. Only the button that leads to the other tab stays
    /// visible.
    /// </summary>
    private void OnShowTypeChanged()
    {
        if (showType == SHOW_TYPE_INFO)
        {
            statPanels.SetActive(true);
            historyPolicyPanel.SetActive(false);

            infoButton.SetActive(false);
            policyButton.SetActive(true);
        }
        else
        {
            statPanels.SetActive(false);
            historyPolicyPanel.SetActive(true);

            infoButton.SetActive(true);
            policyButton.SetActive(false);
        }
    }

    /// <summary>
    /// HistoryPolicyItems must be destroyed here because UpdateHistoryPolicyView only appends new
    /// ones. Without this, each refresh would add another full set of items.
    /// </summary>
    protected override void Clear()
    {
        base.Clear();

        ClearLockStateView();
        for (int i = historyPolicyList.childCount - 1; i >= 0; i--)
        {
            Destroy(historyPolicyList.GetChild(i).gameObject);
        }

        communityData = null;

        // Returns to the statistics tab, so the next community opens there.
        showType = SHOW_TYPE_INFO;
    }

    #region OnClick

    public void HandleClickHide()
    {
        Hide(null);
    }

    #endregion

    /// <summary>
    /// DOKill(false) leaves each icon's colour where its tween stopped, so both icons are reset to
    /// full opacity here. Both lock buttons are then re-enabled, giving every lock state in
    /// UpdateLockStateView the same starting point.
    /// </summary>
    private void ClearLockStateView()
    {
        lockImage.DOKill(false);
        unlockImage.DOKill(false);

        Color c = lockImage.color;
        c.a = 1;
        lockImage.color = c;

        c = unlockImage.color;
        c.a = 1;
        unlockImage.color = c;

        UIUtils.Enable(lockdownButton.gameObject);
        UIUtils.Enable(unlockdownButton.gameObject);
    }


    /// <summary>
    /// Also called from OnLockStateChanged. It sets which lock and unlock buttons, tips and icons
    /// are visible for each lock state. In a transitional state (LOCKING or UNLOCKING), the
    /// matching button is disabled and the matching icon pulses.
    /// </summary>
    public void UpdateLockStateView()
    {
        ClearLockStateView();

        switch (communityData.lockState)
        {
            case CommunityData.LockState.LOCKING:
                lockdownButton.gameObject.SetActive(true);
                lockdownButton.interactable = false;
                lockdownTipsText.gameObject.SetActive(true);
				UIUtils.Disable(lockdownButton.gameObject);

				unlockdownButton.gameObject.SetActive(false);

				lockImage.gameObject.SetActive(true);
				// Loops of -1 with Yoyo make the icon fade out and back every 0.8 s with no end.
				// ClearLockStateView kills this tween on the next refresh.
				lockImage.DOFade(0, 0.8f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
				unlockImage.gameObject.SetActive(false);
                break;

            case CommunityData.LockState.LOCKED:
                lockdownButton.gameObject.SetActive(false);

                unlockdownButton.gameObject.SetActive(true);
                unlockdownButton.interactable = true;
                unlockdownTipsText.gameObject.SetActive(false);

                lockImage.gameObject.SetActive(true);
				unlockImage.gameObject.SetActive(false);
                break;

            case CommunityData.LockState.UNLOCKING:
                lockdownButton.gameObject.SetActive(false);

                unlockdownButton.gameObject.SetActive(true);
                unlockdownButton.interactable = false;
                unlockdownTipsText.gameObject.SetActive(true);
				UIUtils.Disable(unlockdownButton.gameObject);

				lockImage.gameObject.SetActive(false);

				unlockImage.gameObject.SetActive(true);
				unlockImage.DOFade(0, 0.8f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
				break;

            // Reached for UNLOCKED and any other value. Lockdown is offered, and neither icon is
            // shown.
            default:
                lockdownButton.gameObject.SetActive(true);
                lockdownButton.interactable = true;
                lockdownTipsText.gameObject.SetActive(false);

                unlockdownButton.gameObject.SetActive(false);

                lockImage.gameObject.SetActive(false);
                unlockImage.gameObject.SetActive(false);
                break;
        }
    }


    /// <summary>
    /// There are three outcomes. If the test is already published, a tip is shown and the button is
    /// disabled. If the global leftMcNum is below this community's required count, a shortage tip
    /// is shown and the button is disabled. Otherwise the tip is hidden and the button is enabled.
    /// HandleAcidTestButton repeats the same two guards.
    /// </summary>
    private void UpdateAcidTestView()
    {
        if (communityData.acidTest)
        {
            acidTestTipsText.text = Constant.TEXT_POLICY_PUBLISHED;
            acidTestTipsText.gameObject.SetActive(true);

            acidTestButton.interactable = false;
            UIUtils.Disable(acidTestButton.gameObject);

            return;
        }
        int mcNum = GameUtils.GetMcNumForAcidTest(communityData);
        GameData gameData = GameData.Instance;
        if (mcNum > gameData.leftMcNum)
        {
            acidTestTipsText.text = Constant.TEXT_MC_NOT_ENOUGH;
            acidTestTipsText.gameObject.SetActive(true);

            acidTestButton.interactable = false;
            UIUtils.Disable(acidTestButton.gameObject);

            return;
        }
        acidTestTipsText.gameObject.SetActive(false);

        acidTestButton.interactable = true;
        UIUtils.Enable(acidTestButton.gameObject);
    }


    /// <summary>
    /// The grant counter is shown only after at least one grant. The button is enabled only when
    /// the global goods pool covers one grant's cost; HandleGrantButton repeats this check. This
    /// differs from UpdateGoodsView, which compares against the community's own goods.
    /// </summary>
    private void UpdateGrantGoodsView()
    {
        int totalGrantTimes = communityData.totalGrantTimes;
        if (totalGrantTimes > 0)
        {
            totalGrantTimesText.text = totalGrantTimes.ToString();
            totalGrantTimesText.gameObject.SetActive(true);
        } else
        {
            totalGrantTimesText.gameObject.SetActive(false);
        }
        int costGoodsNum = GameUtils.GetCostGoodsNum(communityData, 1);
        GameData gameData = GameData.Instance;
        if (costGoodsNum > gameData.goods)
        {
            grantTipsText.text = Constant.TEXT_GOODS_NOT_ENOUGH;
            grantTipsText.gameObject.SetActive(true);

            grantButton.interactable = false;
            UIUtils.Disable(grantButton.gameObject);

            return;
        }
        grantTipsText.gameObject.SetActive(false);
        grantButton.interactable = true;
        UIUtils.Enable(grantButton.gameObject);
    }


    private void UpdateQuarantineView()
    {
        // When some people are already queued, the text reads home-count then queued-count. For
        // example, 50 at home with 20 queued shows "50-20".
        int homeQuarantineNum = communityData.GetHomeQuarantineNum();

        int toQuaNum = communityData.GetToQuarantineNum();
        if (toQuaNum > 0)
        {
            homeQuarantineNumText.text = string.Format("{0}-{1}", homeQuarantineNum.ToString("N0"), toQuaNum.ToString("N0"));
        }
        else
        {
            homeQuarantineNumText.text = homeQuarantineNum.ToString("N0");
        }

        // If everyone at home is already queued (e.g. 20 of 20), nobody is left to send, so the
        // button is disabled before hospital capacity is even checked.
        if (homeQuarantineNum - toQuaNum <= 0)
        {
            quarantineTipsText.text = Constant.TEXT_NO_HOME_QUARANTINE;
            quarantineTipsText.gameObject.SetActive(true);

            quarantineButton.interactable = false;
            UIUtils.Disable(quarantineButton.gameObject);

            return;
        }

        // 还有方舱容量未满
        if (GameData.Instance.HasHospitalLeftCapacity())
        {
            quarantineTipsText.gameObject.SetActive(false);

            quarantineButton.interactable = true;
            UIUtils.Enable(quarantineButton.gameObject);

            return;
        }
        quarantineTipsText.text = Constant.TEXT_NO_HOSPITAL_CAPACITY;
        quarantineTipsText.gameObject.SetActive(true);

        quarantineButton.interactable = false;
        UIUtils.Disable(quarantineButton.gameObject);
    }

    /// <summary>
    /// Builds a fixed seven-slot row. Blank slots for missing days come first with the highest
    /// indices, then one item per stored policy, with indices counting down. For example, with 3
    /// stored policies, slots 7 to 4 are blank and the policies get 3, 2 and 1.
    /// </summary>
    private void UpdateHistoryPolicyView()
    {
        LinkedList<CommunityPolicyData> historyPolicyDatas = communityData.historyPolicyDatas;
        int descIdx = 7;
        while (descIdx > historyPolicyDatas.Count)
        {
            GameObject historyPolicyItemObj = Instantiate(historyPolicyItemPrefab, historyPolicyList);
            HistoryPolicyItem historyPolicyItem = historyPolicyItemObj.GetComponent<HistoryPolicyItem>();
            historyPolicyItem.UpdateData(descIdx, false, false);

            descIdx -= 1;
        }
        foreach (CommunityPolicyData communityPolicyData in historyPolicyDatas)
        {
            GameObject historyPolicyItemObj = Instantiate(historyPolicyItemPrefab, historyPolicyList);
            HistoryPolicyItem historyPolicyItem = historyPolicyItemObj.GetComponent<HistoryPolicyItem>();
            historyPolicyItem.UpdateData(descIdx, communityPolicyData.lockdown, communityPolicyData.acidTest);

            descIdx -= 1;
        }
    }


    /// <summary>
    /// Ignores the event when no community is shown or when it concerns another community.
    /// </summary>
    private void OnLockStateChanged(CommunityData communityData)
    {
        if (this.communityData == null)
        {
            return;
        }
        if (this.communityData.id != communityData.id)
        {
            return;
        }
        UpdateLockStateView();
    }

    /// <summary>
    /// Uses the same filter as OnLockStateChanged, but for the acid-test flag.
    /// </summary>
    private void OnAcidTestStateChanged(CommunityData communityData)
    {
        if (this.communityData == null)
        {
            return;
        }
        if (this.communityData.id != communityData.id)
        {
            return;
        }
        UpdateAcidTestView();
    }

    /// <summary>
    /// Only an UNLOCKED community can move to LOCKING. This method does not redraw the panel
    /// itself; a redraw happens only if the binder raises OnLockStateChanged for this community.
    /// </summary>
    public void HandleLockdownButton()
    {
        if (communityData.lockState != CommunityData.LockState.UNLOCKED)
        {
            return;
        }
        communityData.lockState = CommunityData.LockState.LOCKING;

        DataBinder.Instance.NotifyLockStateChanged(communityData);
        DataBinder.Instance.NotifyLockdownAllTipsChanged();
    }

    /// <summary>
    /// This mirrors the lockdown handler: only a LOCKED community can move to UNLOCKING.
    /// </summary>
    public void HandleUnlockdownButton()
    {
        if (communityData.lockState != CommunityData.LockState.LOCKED)
        {
            return;
        }
        communityData.lockState = CommunityData.LockState.UNLOCKING;

        DataBinder.Instance.NotifyLockStateChanged(communityData);
        DataBinder.Instance.NotifyUnlockdownAllTipsChanged();
    }

    /// <summary>
    /// Repeats the guards in UpdateAcidTestView, so a published test is never charged again and
    /// leftMcNum is never overdrawn. For example, 40 left with a cost of 15 leaves 25, which is
    /// also written to DataBinder.LeftMcNum.
    /// </summary>
    public void HandleAcidTestButton()
    {
        if (communityData.acidTest) return;
        int mcNum = GameUtils.GetMcNumForAcidTest(communityData);
        GameData gameData = GameData.Instance;
        if (mcNum > gameData.leftMcNum) return;

        gameData.leftMcNum -= mcNum;
        DataBinder.Instance.LeftMcNum = gameData.leftMcNum;

        communityData.acidTest = true;

        DataBinder.Instance.NotifyAcidTestStateChanged(communityData);
        DataBinder.Instance.NotifyAcidTestAllTipsChanged();
    }

    /// <summary>
    /// Moves one grant's cost from the global goods pool to this community. grantGoods accumulates
    /// the amount, and grantGoodsDays and totalGrantTimes each rise by one. Unlike the lock and
    /// acid-test handlers, this one refreshes both goods views directly.
    /// </summary>
    public void HandleGrantButton()
    {
        int costGoodsNum = GameUtils.GetCostGoodsNum(communityData, 1);
        GameData gameData = GameData.Instance;
        if (costGoodsNum > gameData.goods) return;

        gameData.goods -= costGoodsNum;
        DataBinder.Instance.Goods = gameData.goods;
        communityData.grantGoods += costGoodsNum;
        communityData.grantGoodsDays += 1;
        communityData.totalGrantTimes += 1;
        UpdateGoodsView();
        UpdateGrantGoodsView();

        DataBinder.Instance.NotifyGrantAllTipsChanged();

        // The prompt includes the granted amount with thousands separators.
        LightPromptPanel.Instance.Show("给当前小区发放了" + costGoodsNum.ToString("N0") + "物资", true, true);
    }

    /// <summary>
    /// Counts the people still needing quarantine, positives and asymptomatic separately. If
    /// hospital capacity covers them all, they are queued at once. Otherwise a confirm dialog
    /// appears: it offers to expand the hospital when building is possible, or else to queue only
    /// the people who fit.
    /// </summary>
    public void HandleQuarantineButton()
    {
        // For example, 100 positive with 60 quarantined and 10 queued leaves 30 to send.
        int needQuarantinePositiveNum = (communityData.positiveNum - communityData.quarantinedPositiveNum - communityData.toQuarantinePositiveNum);
        int needQuarantineAsymptomaticNum = (communityData.foundAsymptomaticNum - communityData.quarantinedAsymptomaticNum - communityData.toQuarantineAsymptomaticNum);
        int totalNum = needQuarantinePositiveNum + needQuarantineAsymptomaticNum;
        if (totalNum <= 0)
            return;
        GameData gameData = GameData.Instance;
        EpidemicData epidemicData = gameData.epidemicData;
        int hospitalLeftCapacity = gameData.GetHospitalLeftCapacity();
        // With zero capacity nothing can be queued, so no dialog is shown either.
        if (hospitalLeftCapacity <= 0)
            return;
        if (hospitalLeftCapacity >= totalNum)
        {
            // 方舱有空闲容量
            ProcessQuarantine(gameData, hospitalLeftCapacity, needQuarantinePositiveNum, needQuarantineAsymptomaticNum);
        } else
        {
            if (gameData.CanBuildHospital())
            {
                // Confirming opens the build panel without queueing anyone. Cancelling leads to a
                // second dialog that asks whether to quarantine only part of the group.
                DialogPanel.Instance.Confirm("方舱容量不足，是否前去扩建？", (buttonType) =>
                {
                    if (buttonType == DialogPanel.ButtonType.CONFIRM)
                    {
                        BuildHospitalPanel.Instance.Show();
                    }
                    else
                    {
                        DialogPanel.Instance.Confirm("是否确认继续隔离？（只能隔离部分人群）",
                            (continueButtonType) =>
                            {
                                if (continueButtonType == DialogPanel.ButtonType.CONFIRM)
                                {
                                    // The lambda captures the capacity and need counts from when
                                    // the button was pressed, not from when the dialog is
                                    // answered.
                                    ProcessQuarantine(gameData, hospitalLeftCapacity, needQuarantinePositiveNum, needQuarantineAsymptomaticNum);
                                }
                            });
                    }
                });
            }
            else
            {
                DialogPanel.Instance.Confirm("方舱容量不足，是否确认继续隔离？（只能隔离部分人群）",
                    (buttonType) =>
                    {
                        if (buttonType == DialogPanel.ButtonType.CONFIRM)
                        {
                            ProcessQuarantine(gameData, hospitalLeftCapacity, needQuarantinePositiveNum, needQuarantineAsymptomaticNum);
                        }
                    });
            }
        }
    }
    
    /// <summary>
    /// Uses capacity for positives first, then for asymptomatic cases with whatever is left. For
    /// example, with capacity 25 and needs of 30 positive and 10 asymptomatic, 25 positives are
    /// queued and no asymptomatic cases. With capacity 50, all 30 and then all 10 are queued.
    /// epidemicData.toQuarantineNum grows by the same totals.
    /// </summary>
    private void ProcessQuarantine(GameData gameData,int hospitalLeftCapacity,int needQuarantinePositiveNum,int needQuarantineAsymptomaticNum)
    {
        EpidemicData epidemicData = gameData.epidemicData;
        if (needQuarantinePositiveNum > 0)
        {
            int toQuarantinePositiveNum = Mathf.Min(needQuarantinePositiveNum, hospitalLeftCapacity);
            communityData.toQuarantinePositiveNum += toQuarantinePositiveNum;
            // Passes true for positives, while the asymptomatic call below passes false.
            gameData.UseHospitalCapacity(toQuarantinePositiveNum, true);
            epidemicData.toQuarantineNum += toQuarantinePositiveNum;
            hospitalLeftCapacity -= toQuarantinePositiveNum;
        }
        if (hospitalLeftCapacity > 0 && needQuarantineAsymptomaticNum > 0)
        {
            int toQuarantineAsymptomaticNum = Mathf.Min(needQuarantineAsymptomaticNum, hospitalLeftCapacity);
            communityData.toQuarantineAsymptomaticNum += toQuarantineAsymptomaticNum;
            gameData.UseHospitalCapacity(toQuarantineAsymptomaticNum, false);
            epidemicData.toQuarantineNum += toQuarantineAsymptomaticNum;
            hospitalLeftCapacity -= toQuarantineAsymptomaticNum;
        }
        // Refreshes the quarantine view locally, then notifies listeners of the new queue total,
        // this community's state and the quarantine tips.
        UpdateQuarantineView();
        DataBinder.Instance.NotifyToQuarantinedChanged(epidemicData);
        DataBinder.Instance.NotifyCommunityStateChanged(this.communityData);
        DataBinder.Instance.NotifyQuarantineAllTipsChanged();
    }

    public void HandleInfoButton()
    {
        if (showType == SHOW_TYPE_INFO)
            return;
        showType = SHOW_TYPE_INFO;
        OnShowTypeChanged();
    }

    public void HandlePolicyButton()
    {
        if (showType == SHOW_TYPE_POLICY)
            return;
        showType = SHOW_TYPE_POLICY;
        OnShowTypeChanged();
    }

    /// <summary>
    /// Community ids are used as 1-based list positions, so id n is at index n-1. Stepping back
    /// from id 1 wraps to the last community; for example, with 10 communities it goes to id 10 at
    /// index 9.
    /// </summary>
    public void HandlePrevButton()
    {
        List<CommunityData> communityDatas = GameData.Instance.communityDatas;
        int id = communityData.id - 1;
        if (id <= 0)
            id = communityDatas.Count;
        CommunityData prevCommunity = communityDatas[id - 1];
        // Clear runs first, so the old history items and icon fades are dropped and the info tab
        // is restored.
        Clear();
        UpdateView(prevCommunity);
    }

    /// <summary>
    /// Stepping past the last id wraps to id 1, so id 10 of 10 goes to index 0.
    /// </summary>
    public void HandleNextButton()
    {
        List<CommunityData> communityDatas = GameData.Instance.communityDatas;
        int id = communityData.id + 1;
        if (id > communityDatas.Count)
            id = 1;
        CommunityData nextCommunity = communityDatas[id - 1];
        Clear();
        UpdateView(nextCommunity);
    }

    /// <summary>
    /// Any state other than LOCKING shows the locked tip. The lock icon is visible only in the
    /// LOCKING and LOCKED states.
    /// </summary>
    public void HandleClickLockImage()
    {
        if (communityData.lockState == CommunityData.LockState.LOCKING)
        {
            TipsPanel.Instance.Show(Input.mousePosition, "即将封闭管理");
        }
        else
        {
            TipsPanel.Instance.Show(Input.mousePosition, "封闭管理中");
        }
    }

    public void HandleClickUnlockImage()
    {
        TipsPanel.Instance.Show(Input.mousePosition, "即将解除封闭");
    }

    /// <summary>
    /// Explains the seven-slot history row built by UpdateHistoryPolicyView.
    /// </summary>
    public void HandleClickHistoryPolicyInfo()
    {
        TipsPanel.Instance.Show(Input.mousePosition, "1、最近7天的封闭管理、核酸检测等状况，不包括当天\n2、越往右代表时间轴离当前越近");
    }
}

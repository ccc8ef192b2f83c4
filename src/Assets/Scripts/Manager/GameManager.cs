/*
 * Runs the game loop of an epidemic-management game as a scene singleton. Player buttons become
 * confirmation dialogs and policy changes on the shared GameData.Instance, and days advance one at
 * a time. ProcessNextDay applies events, hospital builds and tax, then updates every community in
 * two passes: ProcessCommunity ages existing cases and appends today's cohort, and
 * ProcessVirusSpread adds new infections into that cohort. Totals are then summed and CheckResult
 * may set an ending. Multi-day advances chain days through animation callbacks and then enter
 * guide mode, where OnContinueGuide shows queued events and the ending before saving. New games
 * come from InitGame and its generators.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake with no duplicate check, so the last GameManager to wake is the one
    /// reachable through this field.
    /// </summary>
    public static GameManager Instance;

    /// <summary>
    /// Connects the manager to DataBinder by subscribing OnContinueGuide, so the binder's continue
    /// signal drives the post-day guide sequence. It also reads the debug flag from PlayerPrefs: a
    /// stored 1 turns debug on, while any other value or a missing key (default 0) leaves it off.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        // Keeps the simulation and animations running while the application is not focused.
        Application.runInBackground = true;
        AdManager.Instance.Init();

        var binder = DataBinder.Instance;
        binder.OnContinueGuide += OnContinueGuide;
        binder.debug = PlayerPrefs.GetInt(Constant.KEY_DEBUG, 0) == 1;
    }

    /// <summary>
    /// Removes the subscription made in Awake, so the DataBinder instance no longer holds a
    /// delegate pointing at this destroyed component.
    /// </summary>
    void OnDestroy()
    {
        DataBinder.Instance.OnContinueGuide -= OnContinueGuide;
    }

    /// <summary>
    /// Picks the prompt and the day count from the current speed: SPEED_FIVE_DAY advances 5 days,
    /// SPEED_TEN_DAY advances 10, and any other value advances 1. Both fast-forward speeds share
    /// one skip key, so ticking "don't prompt again this round" on either silences both;
    /// StartNewGame clears the keys. A one-day advance goes through the interactive stream
    /// simulation, while multi-day advances estimate crowd flow automatically for each day.
    /// </summary>
    public void HandleNextDayButton()
    {
        LightPromptPanel.Instance.Hide();

        int speed = DataBinder.Instance.Speed;
        string key;
        string tip;
        int addDays;
        if (speed == Constant.SPEED_FIVE_DAY) {
            key = Constant.CONFIRM_KEY_FAST_FORWARD;
            tip = string.Format(Constant.TEXT_FAST_FORWARD_CONFIRM, "五");
            addDays = 5;
        } else if (speed == Constant.SPEED_TEN_DAY) {
            key = Constant.CONFIRM_KEY_FAST_FORWARD;
            tip = string.Format(Constant.TEXT_FAST_FORWARD_CONFIRM, "十");
            addDays = 10;
        } else {
            key = Constant.CONFIRM_KEY_NEXTDAY;
            tip = "是否确定进入第二天？";
            addDays = 1;
        }
        // The callback captures addDays. Only CONFIRM proceeds; any other button abandons the
        // advance and changes no state.
        DialogPanel.Instance.ConfirmSkippable(tip, key, "本轮不再提示", (DialogPanel.ButtonType buttonType) =>
        {
            if (buttonType == DialogPanel.ButtonType.CONFIRM) {
                if (addDays > 1) {
                    SkipStreamMode(addDays);

                } else {
                    StartStreamMode();
                }
            }
        });
    }

    /// <summary>
    /// Calls CancelUsedObstacleDatas on the game data before processing. It then runs the given
    /// number of days with autoStream true, so each day's cross-community infection comes from
    /// AutoStreamMode instead of the interactive simulation.
    /// </summary>
    void SkipStreamMode(int days)
    {
        var gameData = GameData.Instance;
        gameData.CancelUsedObstacleDatas();
        ProcessDays(days, days, true);
    }

    /// <summary>
    /// Estimates crowd-flow infections without the interactive simulation and stores each
    /// community's share in streamModeInfectionRatio, which ProcessVirusSpread reads and clears
    /// later the same day. A first pass totals free-moving healthy people and unfound asymptomatic
    /// cases; communities in lockdown contribute only the fraction given by
    /// GetRampageRatioByMorale. A second pass divides the total infections by each community's
    /// share of susceptible movers.
    /// </summary>
    void AutoStreamMode()
    {
        var gameData = GameData.Instance;

        int healthyNum = 0;
        int asymptomaticNum = 0;
        int activeCommunityCount = 0;

        var communityDatas = gameData.communityDatas;
        foreach (var communityData in communityDatas) {
            // Free-moving residents are everyone who is not dead, not a known positive and not a
            // found asymptomatic case. Unfound asymptomatic cases are counted inside this number.
            int communityHealthyNum = communityData.totalNum - communityData.deadNum - communityData.positiveNum -
                                      communityData.foundAsymptomaticNum;
            int communityAsymptomaticNum = communityData.asymptomaticNum - communityData.foundAsymptomaticNum;

            // In lockdown only the residents who break out move. At morale 12 the ratio is
            // 18*0.5/30 = 0.3, so 1000 residents become 300 movers; at morale 30 or above nobody
            // moves.
            if (communityData.InLockdown()) {
                float rampageRatio = GetRampageRatioByMorale(communityData.morale);
                communityHealthyNum = Mathf.CeilToInt(communityHealthyNum * rampageRatio);
                communityAsymptomaticNum = Mathf.CeilToInt(communityAsymptomaticNum * rampageRatio);
            }

            // Communities with no movers are left out of both sums and of the active count.
            if (communityHealthyNum <= 0) {
                continue;
            }

            healthyNum += communityHealthyNum;
            asymptomaticNum += communityAsymptomaticNum;
            activeCommunityCount++;
        }

        // With at most one active community nobody meets people from elsewhere, so the method sets
        // no cross-community infection and zeroes the contact counter.
        if (activeCommunityCount <= 1) {
            gameData.streamNum = 0;
            return;
        }

        // Susceptible movers are the healthy movers minus the unfound asymptomatic among them. New
        // infections are the asymptomatic count times STREAM_MODE_MAX_RELATIVE_RATIO, rounded up
        // and capped at the susceptible count. For example, 40 asymptomatic cases at a ratio of 2
        // give 80, capped to 50 if only 50 people are susceptible.
        int susceptibleNum = healthyNum - asymptomaticNum;
        int infectNum = Mathf.CeilToInt(asymptomaticNum * Constant.STREAM_MODE_MAX_RELATIVE_RATIO);
        infectNum = Mathf.Min(infectNum, susceptibleNum);
        if (infectNum <= 0) {
            return;
        }

        // ProcessVirusSpread multiplies streamModeInfectionRatio by iconPerResident, so setting it
        // to 1 makes the stored ratio a head count. It is set only when infectNum is positive; the
        // earlier returns leave the previous value in place.
        gameData.iconPerResident = 1;

        foreach (var communityData in communityDatas) {
            int communityHealthyNum = communityData.totalNum - communityData.deadNum - communityData.positiveNum -
                                      communityData.foundAsymptomaticNum;
            int communityAsymptomaticNum = communityData.asymptomaticNum - communityData.foundAsymptomaticNum;
            if (communityData.InLockdown()) {
                float rampageRatio = GetRampageRatioByMorale(communityData.morale);
                communityHealthyNum = Mathf.CeilToInt(communityHealthyNum * rampageRatio);
                communityAsymptomaticNum = Mathf.CeilToInt(communityAsymptomaticNum * rampageRatio);
            }
            int communitySusceptibleNum = communityHealthyNum - communityAsymptomaticNum;
            if (communitySusceptibleNum <= 0) {
                continue;
            }

            // Splits infectNum in proportion to susceptible movers. With infectNum 60 and a
            // community holding 200 of 600 susceptible, its share is 20. The value stays
            // fractional here and is rounded up in ProcessVirusSpread.
            var infectionRatio = infectNum * (communitySusceptibleNum * 1f / susceptibleNum);
            communityData.streamModeInfectionRatio = infectionRatio;
            Debug.Log($"自动（跳过）人流模拟的情况下{communityData.cname}新增感染者数量为{infectionRatio}");
        }
        Debug.Log("自动（跳过）人流模拟的情况下新增感染者数量为" + infectNum);
    }

    /// <summary>
    /// Sets up the interactive crowd-flow simulation for a one-day advance. It counts free-moving
    /// healthy residents, scaled by the breakout ratio in lockdown, and chooses how many residents
    /// each on-screen icon represents. It then switches the operation mode to stream, spawns icons
    /// per community and starts StreamModeUI. When fewer than two communities have movers it goes
    /// straight to OnStreamModeEnd(true).
    /// </summary>
    void StartStreamMode()
    {
        var gameData = GameData.Instance;
        // Reset before a new simulation starts; OnStreamModeEnd multiplies this counter by
        // iconPerResident to report contacts.
        gameData.streamNum = 0;
        int healthyNum = 0;
        int communityCount = 0;

        var communityDatas = gameData.communityDatas;
        foreach (var communityData in communityDatas) {
            int communityHealthyNum = communityData.totalNum - communityData.deadNum - communityData.positiveNum -
                                      communityData.foundAsymptomaticNum;
            if (communityData.InLockdown()) {
                float rampageRatio = GetRampageRatioByMorale(communityData.morale);
                communityHealthyNum = Mathf.CeilToInt(communityHealthyNum * rampageRatio);
            }
            if (communityHealthyNum <= 0) {
                continue;
            }

            healthyNum += communityHealthyNum;
            communityCount++;
        }

        if (communityCount <= 1) {
            OnStreamModeEnd(true);
            return;
        }

        // The icon scale starts at RESIDENT_ICON_PER_VALUE residents per icon and is adjusted so
        // the icon count stays within the min/max bounds. With 60000 movers, 100 per icon and a
        // maximum of 500, the 600 icons exceed the cap, so the count becomes 500 and each icon
        // stands for ceil(60000/500) = 120. Below the minimum the scale is floored and clamped to
        // at least 1.
        int iconPerResident = Constant.RESIDENT_ICON_PER_VALUE;
        int iconNum = Mathf.CeilToInt(healthyNum * 1f / iconPerResident);
        if (iconNum > Constant.RESIDENT_ICON_MAX_NUM) {
            iconNum = Constant.RESIDENT_ICON_MAX_NUM;
            iconPerResident = Mathf.CeilToInt(healthyNum * 1f / iconNum);

        } else if (iconNum < Constant.RESIDENT_ICON_MIN_NUM) {
            iconNum = Constant.RESIDENT_ICON_MIN_NUM;
            iconPerResident = Mathf.FloorToInt(healthyNum * 1f / iconNum);
            if (iconPerResident <= 0) {
                iconPerResident = 1;
            }
        }

        gameData.iconPerResident = iconPerResident;
        Debug.Log("iconPerResident: " + iconPerResident);

        DataBinder.Instance.OperationMode = Constant.OPERATION_MODE_STREAM;

        StreamModeUI.Instance.Reset();

        // This pass starts from the raw free-moving count and applies the breakout ratio only to
        // communities in lockdown. It passes both the normal and the breakout icon counts to
        // GenerateResidents.
        foreach (var communityData in communityDatas) {
            int communityHealthyNum = communityData.totalNum - communityData.deadNum - communityData.positiveNum -
                                      communityData.foundAsymptomaticNum;
            if (communityHealthyNum <= 0) {
                continue;
            }

            float rampageRatio = GetRampageRatioByMorale(communityData.morale);
            // Icon counts round up, so any community with at least one mover gets an icon; for
            // example, 130 movers at 120 per icon yields 2 icons.
            int normalNum = Mathf.CeilToInt(communityHealthyNum * 1f / iconPerResident);
            int rampageNum = Mathf.CeilToInt(normalNum * rampageRatio);
            // Asymptomatic icon counts stay fractional, so small numbers of unfound cases are not
            // rounded away.
            float asymptomaticNum = (communityData.asymptomaticNum - communityData.foundAsymptomaticNum) * 1f / iconPerResident;
            float asymptomaticRampageNum = asymptomaticNum * rampageRatio;

            if (communityData.InLockdown()) {
                normalNum = rampageNum;
                asymptomaticNum = asymptomaticRampageNum;
            }

            // After lockdown scaling, a community can end up with zero icons and spawns nothing.
            // This happens, for example, in lockdown at morale 30 or more, where the ratio is 0.
            if (normalNum <= 0) {
                continue;
            }

            ResidentsPanel.Instance.GenerateResidents(communityData.id,
                normalNum, rampageNum, 0,
                asymptomaticNum, asymptomaticRampageNum);
        }

        StreamModeUI.Instance.Start();
    }

    /// <summary>
    /// Maps morale to the fraction of locked-down residents who still move. The fraction is 0 at
    /// morale 30 or above and rises linearly to 0.5 at morale 0; morale 15 gives 15*0.5/30 = 0.25.
    /// </summary>
    float GetRampageRatioByMorale(int morale)
    {
        if (morale >= 30) {
            return 0;
        }
        return (30 - morale) *
            0.5f / 30f;
    }

    /// <summary>
    /// Ends the one-day stream path. With skip true it reports that too few people move; otherwise
    /// the contact count is streamNum icons times iconPerResident. Whichever button closes the
    /// alert, exactly one day is then processed with autoStream false, so AutoStreamMode is not
    /// used on this path.
    /// </summary>
    public void OnStreamModeEnd(bool skip)
    {
        string content;
        if (skip) {
            content = "自由流动人群不足，跳过人群流动模拟";
        } else {
            content = "今日不同小区人群的接触人次为" + GameData.Instance.streamNum *
                                  GameData.Instance.iconPerResident;
        }
        DialogPanel.Instance.Alert(content, (DialogPanel.ButtonType buttonType) =>
        {
            ProcessDays(1, 1, false);
        });
    }

    /// <summary>
    /// Advances one day per call and starts the next call from the NextDayAnimation completion
    /// callback, so days are simulated one after another with an animation in between. The days
    /// argument counts the remaining days including this one. ProcessDays(5,5,…) decrements to 4,
    /// runs a day and repeats until the count reaches 0, giving five days. An ending (result != 0)
    /// stops the chain early; totalDays passes through unchanged for obstacle generation.
    /// </summary>
    void ProcessDays(int totalDays, int days, bool autoStream)
    {
        days--;
        var gameData = GameData.Instance;
        // Captured before ProcessNextDay increments the day, so the animation starts from the old
        // day.
        int startDay = gameData.day;
        ProcessNextDay(autoStream);
        bool hasNext = days > 0 && gameData.result == 0;
        NextDayAnimation.Instance.StartAnimation(startDay, hasNext, () =>
        {
            if (hasNext) {
                ProcessDays(totalDays, days, autoStream);

            } else {
                // After the last day the method refreshes obstacles and every bulk-action tip,
                // then enters guide mode. OnContinueGuide acts only while guideMode is true.
                ProcessObstacleDatas(gameData, totalDays);
                DataBinder.Instance.NotifyLockdownAllTipsChanged();
                DataBinder.Instance.NotifyUnlockdownAllTipsChanged();
                DataBinder.Instance.NotifyAcidTestAllTipsChanged();
                DataBinder.Instance.NotifyGrantAllTipsChanged();
                DataBinder.Instance.NotifyQuarantineAllTipsChanged();
                DataBinder.Instance.NotifyObstacleTipsChanged();
                DataBinder.Instance.guideMode = true;
                EpidemicInfoPanel.Instance.Show(gameData.epidemicData);
            }
        });
    }

    /// <summary>
    /// Simulates one day, and the order of the steps matters. Automatic crowd flow must run before
    /// ProcessVirusSpread reads streamModeInfectionRatio. Every community finishes ProcessCommunity
    /// before any community spreads, so spread uses freshly computed lastInfectorNum values and
    /// today's cohort. Town totals are summed after spread, and CheckResult judges those totals
    /// last.
    /// </summary>
    void ProcessNextDay(bool autoStream)
    {
        if (autoStream) {
            AutoStreamMode();
        }
        var gameData = GameData.Instance;
        gameData.day++;
        int day = gameData.day;
        Debug.Log("day " + day);
        DataBinder.Instance.Day = day;

        // Daily pools refill to their full size: medical staff here and the other staff pool after
        // the community loop. The grant-all counter also resets.
        gameData.leftMcNum = gameData.mcNum;
        DataBinder.Instance.LeftMcNum = gameData.leftMcNum;
        gameData.grantAllTimes = 0;

        // For the vaccine-investment role, the 0.5 vaccine rate set in InitGame drops to 0 on day
        // 91 and stays there.
        if (gameData.roleId == Constant.ROLE_ID_ZHAOGUOZHONG && day == 91) {
            gameData.virusData.vaccineRate = 0;
        }

        // Events are generated and applied before construction progress and community updates.
        ProcessEvents(gameData);
        var hospitalData = gameData.buildingHospitalData;
        if (hospitalData != null) {
            // The decrement happens before the check, so a hospital with buildLeftDays 2 finishes
            // on the second processed day. Completion clears the build slot, then creates a
            // hospital-done event, applies it and adds it through AddEventData.
            if (--hospitalData.buildLeftDays <= 0) {
                gameData.buildingHospitalData = null;
                EventData eventData = new EventData();
                eventData.id = EventData.ID_HOSPITAL_DONE;
                eventData.args = new object[] {hospitalData.buildTotalDays, hospitalData.name};
                eventData.ProcessEvent(gameData);
                gameData.AddEventData(eventData);
            }
        }
        // Tax income arrives on every day divisible by 90 (90, 180, …). GameData.Instance here is
        // the same object as gameData.
        if (GameData.Instance.day % 90 == 0) {
            EventData eventData = new EventData();
            eventData.id = EventData.ID_TAX_INCOME;
            eventData.args = new object[] {Constant.EVENT_TAX_INCOME_MONEY};
            eventData.ProcessEvent(gameData);
            gameData.AddEventData(eventData);
        }

        var virusData = gameData.virusData;
        int epidemicPositiveNum = 0;
        int epidemicAccumulatePositiveNum = 0;
        int epidemicAsymptomaticNum = 0;
        int epidemicFoundAsymptomaticNum = 0;
        int epidemicDeadNum = 0;
        int epidemicQuarantinedNum = 0;
        int epidemicAddedPositiveNum = 0;
        int epidemicAddedAsymptomaticNum = 0;
        int epidemicAddedDeadNum = 0;
        int epidemicAddedHealthyNum = 0;
        int epidemicAddedFoundHealthyNum = 0;
        int epidemicAddedFoundAsymptomaticNum = 0;

        var communityDatas = gameData.communityDatas;
        // First pass: lock state, supplies, morale and progression of existing cases, for every
        // community.
        foreach (var communityData in communityDatas) {
            ProcessCommunity(gameData, virusData, communityData);
        }

        // Second pass: new infections, then the community's counters are added to town totals and
        // the UI is notified for each community.
        foreach (var communityData in communityDatas) {
            ProcessVirusSpread(gameData, virusData, communityData);
            epidemicPositiveNum += communityData.positiveNum;
            epidemicAccumulatePositiveNum += communityData.accumulatePositiveNum;
            epidemicAsymptomaticNum += communityData.asymptomaticNum;
            epidemicFoundAsymptomaticNum += communityData.foundAsymptomaticNum;
            epidemicDeadNum += communityData.deadNum;
            epidemicQuarantinedNum += communityData.quarantinedPositiveNum + communityData.quarantinedAsymptomaticNum;
            epidemicAddedPositiveNum += communityData.addedPositiveNum;
            epidemicAddedAsymptomaticNum += communityData.addedAsymptomaticNum;
            epidemicAddedFoundAsymptomaticNum += communityData.addedFoundAsymptomaticNum;
            epidemicAddedDeadNum += communityData.addedDeadNum;
            epidemicAddedHealthyNum += communityData.addedRecoverNum;
            epidemicAddedFoundHealthyNum += communityData.addedFoundRecoverNum;
            DataBinder.Instance.NotifyCommunityStateChanged(communityData);
        }

        var epidemicData = gameData.epidemicData;
        epidemicData.positiveNum = epidemicPositiveNum;
        epidemicData.accumulatePositiveNum = epidemicAccumulatePositiveNum;
        epidemicData.asymptomaticNum = epidemicAsymptomaticNum;
        epidemicData.foundAsymptomaticNum = epidemicFoundAsymptomaticNum;
        epidemicData.deadNum = epidemicDeadNum;
        epidemicData.quarantinedNum = epidemicQuarantinedNum;
        // ProcessCommunity merged pending quarantine transfers into the quarantined counts, so the
        // town-level pending count restarts at 0.
        epidemicData.toQuarantineNum = 0;
        epidemicData.addedPositiveNum = epidemicAddedPositiveNum;
        epidemicData.addedAsymptomaticNum = epidemicAddedAsymptomaticNum;
        epidemicData.addedDeadNum = epidemicAddedDeadNum;
        epidemicData.addedHealthyNum = epidemicAddedHealthyNum;
        epidemicData.addedFoundHealthyNum = epidemicAddedFoundHealthyNum;
        epidemicData.addedFoundAsymptomaticNum = epidemicAddedFoundAsymptomaticNum;
        // Tracks the peak share of the population that is currently infected (positive plus
        // asymptomatic). totalNum is the sum of community populations set at game creation.
        float infectionRate = (epidemicData.positiveNum + epidemicData.asymptomaticNum) * 1f / epidemicData.totalNum;
        if (infectionRate > epidemicData.maxInfetionRate) {
            epidemicData.maxInfetionRate = infectionRate;
        }
        DataBinder.Instance.EpidemicData = epidemicData;

        ObstaclesContainer.Instance.Clear();

        // The other staff pool refills after the day's simulation, alongside the obstacle reset.
        gameData.leftBigWhiteNum = gameData.bigWhiteNum;

        CheckResult();
    }

    /// <summary>
    /// Refills the obstacle store after a batch of days. It clears used obstacles, then adds one
    /// new obstacle per simulated day until the store holds OBSTACLE_LIMIT. For example, with 8
    /// stored, a limit of 10 and a five-day skip, two obstacles are added.
    /// </summary>
    void ProcessObstacleDatas(GameData gameData, int totalDays)
    {
        gameData.ClearUsedObstacleDatas();
        int obstacleDataCount = gameData.GetObstacleDataCount();
        for (int i = 0; i < totalDays; i++) {
            if (obstacleDataCount >= Constant.OBSTACLE_LIMIT) {
                break;
            }
            var obstacleData = GenerateObstacleData();
            obstacleData.first = true;
            gameData.AddObstacleData(obstacleData, false);
            obstacleDataCount++;
        }
    }

    /// <summary>
    /// Rounds baseNum*chance to an integer whose expected value equals the product, using the
    /// fractional part as the probability of rounding up. 10 × 0.37 = 3.7 gives 3, or 4 with a 70%
    /// chance. The result can exceed baseNum when chance is above 1, which is why some callers
    /// clamp it.
    /// </summary>
    int RoundByChance(int baseNum, float chance) //概率近似取整
    {
        float actualNum = baseNum * chance;
        int num = (int)actualNum;
        if (UnityEngine.Random.Range(0f, 1f) < actualNum - num) {
            num++;
        }
        return num;
    }

    /// <summary>
    /// Makes 0 to 3 trigger attempts per day, because the int overload of Random.Range excludes its
    /// upper bound. Each attempt scans the config list in random order and fires the first config
    /// that is off cooldown and passes its chance roll. The scan shuffles the list in place, so the
    /// new order carries over to later days.
    /// </summary>
    void ProcessEvents(GameData gameData)
    {
        var eventConfigDatas = gameData.eventConfigDatas;
        if (eventConfigDatas == null || eventConfigDatas.Count == 0) {
            return;
        }

        int triggerTimes = UnityEngine.Random.Range(0, 4);
        if (triggerTimes <= 0) {
            return;
        }

        int day = gameData.day;
        LinkedList<EventData> eventDatas = gameData.eventDatas;
        for (int i = 0; i < triggerTimes; i++) { //触发事件
            EventConfigData pendingEventData = null;
            int pendingEventIndex = -1;
            // This is a partial Fisher–Yates shuffle. Step j swaps a random remaining config into
            // slot j, so each attempt visits every config once in random order, and slot j is
            // where the fired config ends up.
            for (int j = 0; j < eventConfigDatas.Count; j++) { //随机查找可触发事件
                int index = UnityEngine.Random.Range(j, eventConfigDatas.Count);
                var eventConfigData = eventConfigDatas[index];
                //交换打乱顺序
                eventConfigDatas[index] = eventConfigDatas[j];
                eventConfigDatas[j] = eventConfigData;

                int eventCD = eventConfigData.cd;
                int lastDay = eventConfigData.lastDay;
                // Example: with cd 5 and the last firing on day 10, days 11 to 14 are skipped and
                // day 15 is eligible.
                if (eventCD > 0 && lastDay > 0 && day - lastDay < eventCD) { //正在cd；lastDay <= 0表示从未触发过
                    continue;
                }
                if (UnityEngine.Random.Range(0f, 1f) >= eventConfigData.chance) { //概率触发
                    continue;
                }

                // GenerateEvent can return null. In that case the scan moves on without touching
                // the cooldown or the remaining uses.
                var eventData = EventData.GenerateEvent(gameData, eventConfigData.eventId);
                if (eventData == null) {
                    continue;
                }
                eventData.ProcessEvent(gameData);
                eventDatas.AddLast(eventData);
                pendingEventIndex = j;
                pendingEventData = eventConfigData;
                pendingEventData.lastDay = day;
                // times counts the remaining uses. A value of 0 or less is treated as unlimited
                // and never decremented; limited configs lose one use per firing.
                if (pendingEventData.times <= 0) { //无限触发
                    break;
                }
                pendingEventData.times--;
                break;
            }

            // Removing by index is valid because the swap above left the fired config at slot j.
            // The config is removed once its uses reach 0.
            if (pendingEventData != null && pendingEventData.times == 0) {
                eventConfigDatas.RemoveAt(pendingEventIndex);
                if (eventConfigDatas.Count <= 0) { //都已经触发过，以后不会再触发了
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Delivers goods queued by grant actions. It adds them to the community stock and raises
    /// morale by GRANT_COMMUNITY_MORALE_INC per granted day, capped at COMMUNITY_MORALE_LIMIT, then
    /// clears the queue. It returns early when no goods are queued, leaving grantGoodsDays
    /// untouched.
    /// </summary>
    void ProcessCommunityGrantGoods(GameData gameData, CommunityData communityData)
    {
        if (communityData.grantGoods <= 0) {
            return;
        }

        communityData.goods += communityData.grantGoods;
        communityData.grantGoods = 0;

        int grantGoodsDays = communityData.grantGoodsDays;
        int newMorale = communityData.morale + grantGoodsDays * Constant.GRANT_COMMUNITY_MORALE_INC;
        newMorale = Mathf.Min(newMorale, Constant.COMMUNITY_MORALE_LIMIT);
        communityData.morale = newMorale;

        communityData.grantGoodsDays = 0;
    }

    /// <summary>
    /// Completes pending lock transitions, then applies the day's supply and morale rules. The
    /// pre-transition state stays in lockState, so a community that has just finished unlocking
    /// gets the unlock morale bonus below.
    /// </summary>
    void ProcessCommunityLockState(GameData gameData, CommunityData communityData)
    {
        bool stateChanged = false;
        var lockState = communityData.lockState;
        if (lockState == CommunityData.LockState.LOCKING) {
            stateChanged = true;
            communityData.lockState = CommunityData.LockState.LOCKED;

        } else if (lockState == CommunityData.LockState.UNLOCKING) {
            stateChanged = true;
            communityData.lockState = CommunityData.LockState.UNLOCKED;

            communityData.continuousLockdownDays = 0;
        }

        if (stateChanged) {
            DataBinder.Instance.NotifyLockStateChanged(communityData);
        }


        // A locked community receives queued grants first, so they count toward today's
        // consumption of one unit per living resident. Example: with 3000 living residents and
        // 2500 goods, the stock drops to 0 and morale loses both the daily decrement and the
        // shortage decrement, floored at 0.
        if (communityData.lockState == CommunityData.LockState.LOCKED) { //居家隔离的小区
            ProcessCommunityGrantGoods(gameData, communityData); //需要先将物资给小区

            // One role id uses PRECISE_COMMUNITY_MORALE_DAY_DEC instead of the regular lockdown
            // decrement.
            int moraleDecrease = gameData.roleId == Constant.ROLE_ID_WANGMO ?
                Constant.PRECISE_COMMUNITY_MORALE_DAY_DEC : Constant.LOCKDOWN_COMMUNITY_MORALE_DAY_DEC;
            int newMorale = communityData.morale - moraleDecrease;

            int needGoodsNum = communityData.totalNum - communityData.deadNum; //一人一天一份物资
            int leftGoodsNum = communityData.goods - needGoodsNum;
            if (leftGoodsNum < 0) {
                leftGoodsNum = 0;
                newMorale -= Constant.GOODS_SHORTAGE_COMMUNITY_MORALE_DAY_DEC;
            }

            if (newMorale < 0) {
                newMorale = 0;
            }

            communityData.morale = newMorale;
            communityData.goods = leftGoodsNum;

            communityData.continuousLockdownDays++;

        } else if (communityData.lockState == CommunityData.LockState.UNLOCKED) { //非居家隔离的小区
            // Unlocked stock regrows by COMMUNITY_GOODS_RATIO_DAY_INC units per living resident,
            // up to COMMUNITY_GOODS_RATIO_NATURAL_LIMIT per resident; stock already above the cap
            // is left as is. Morale is capped at COMMUNITY_MORALE_NATURAL_LIMIT by Min, which also
            // pulls down morale that was above that limit.
            int maxGoodsNum = communityData.totalNum - communityData.deadNum;
            int maxGoodsBonus = maxGoodsNum * Constant.COMMUNITY_GOODS_RATIO_NATURAL_LIMIT;
            int goods = communityData.goods;

            if (goods < maxGoodsBonus) {
                goods = Mathf.Min(goods + maxGoodsNum * Constant.COMMUNITY_GOODS_RATIO_DAY_INC, maxGoodsBonus);
            }
            communityData.goods = goods;

            int moraleAdd = Constant.COMMUNITY_MORALE_DAY_INC;
            if (lockState == CommunityData.LockState.UNLOCKING) {
                moraleAdd += Constant.UNLOCKDOWN_COMMUNITY_MORALE_INC;
            }
            int morale = communityData.morale + moraleAdd;
            morale = Mathf.Min(morale, Constant.COMMUNITY_MORALE_NATURAL_LIMIT);
            communityData.morale = morale;

            // Grants are applied after the natural caps, so granted goods and grant morale can go
            // past the natural limits; grant morale stops at COMMUNITY_MORALE_LIMIT.
            ProcessCommunityGrantGoods(gameData, communityData);

        } else {
            // Any other lock state only receives the queued grants.
            ProcessCommunityGrantGoods(gameData, communityData);
        }
    }

    /// <summary>
    /// Advances a community's existing cases by one day. Cases are tracked as dated cohorts in
    /// dailyEpidemicDatas; each cohort's age (pendingDays) selects transition rates from VirusData,
    /// and RoundByChance turns the rates into counts. The results update the community's counts,
    /// quarantine numbers and hospital capacity. The method then appends a cohort for today, whose
    /// leftAsymptomaticNum ProcessVirusSpread fills in afterwards.
    /// </summary>
    void ProcessCommunity(GameData gameData, VirusData virusData, CommunityData communityData)
    {
        ProcessCommunityLockState(gameData, communityData);

        // The policy record uses the lock state after the transition, so a community that was
        // LOCKING yesterday counts as locked today.
        CommunityPolicyData policyData = new CommunityPolicyData();
        policyData.acidTest = communityData.acidTest;
        policyData.lockdown = communityData.lockState == CommunityData.LockState.LOCKED;
        communityData.AddPolicyData(policyData);

        int day = gameData.day;

        int newlyInfectedNum = 0;
        int newlyPositiveNum = 0;
        int recoverToAsymptomaticNum = 0;
        int deadNum = 0;
        int accumulateRecoverNum = 0;

        // Finished cohorts are collected here and removed after the loop, because changing a
        // LinkedList while enumerating it makes the enumerator throw.
        List<CommunityDailyEpidemicData> removedEpidemicDatas = new List<CommunityDailyEpidemicData>();

        LinkedList<CommunityDailyEpidemicData> epidemicDatas = communityData.dailyEpidemicDatas;
        foreach (var epidemicData in epidemicDatas) {
            int pendingDays = day - epidemicData.day;

            int leftAsymptomaticNum = epidemicData.leftAsymptomaticNum;
            if (leftAsymptomaticNum > 0) {
                // In an asymptomatic cohort some members recover first, then some of the rest turn
                // positive; recoveries add to newlyInfectedNum. The positive count is clamped
                // because RoundByChance can round above the remaining members.
                int toHealthyNum = RoundByChance(leftAsymptomaticNum,
                    virusData.GetAsymptomaticToHealthyRate(pendingDays));
                newlyInfectedNum += toHealthyNum;
                leftAsymptomaticNum -= toHealthyNum;

                int toPositiveNum = RoundByChance(leftAsymptomaticNum, virusData.GetAsymptomaticToPositiveRate(pendingDays));
                if (toPositiveNum > leftAsymptomaticNum) {
                    toPositiveNum = leftAsymptomaticNum;
                }
                newlyPositiveNum += toPositiveNum;
                leftAsymptomaticNum -= toPositiveNum;

                epidemicData.leftAsymptomaticNum = leftAsymptomaticNum;
            }

            int leftPositiveNum = epidemicData.leftPositiveNum;
            if (leftPositiveNum > 0) {
                // In a positive cohort some members die first, then some of the rest recover into
                // accumulateRecoverNum, clamped to the remaining members.
                int toDeadNum = RoundByChance(leftPositiveNum, virusData.GetPositiveToDeadRate(pendingDays));
                deadNum += toDeadNum;
                leftPositiveNum -= toDeadNum;

                int toHealthyNum = RoundByChance(leftPositiveNum, virusData.GetPositiveToHealthyRate(pendingDays));
                if (toHealthyNum > leftPositiveNum) {
                    toHealthyNum = leftPositiveNum;
                }
                accumulateRecoverNum += toHealthyNum;
                leftPositiveNum -= toHealthyNum;

                epidemicData.leftPositiveNum = leftPositiveNum;
            }

            // Recovered members stay in the cohort while the recover-to-asymptomatic rate is below
            // 1. They count toward recoverToAsymptomaticNum, which keeps them out of
            // nonImmuneHealthyNum. Once the rate reaches 1, the cohort's recovered members are
            // dropped.
            int leftRecoverNum = epidemicData.leftRecoverNum;
            if (leftRecoverNum > 0) {
                float recoverToAsymptomaticRate = virusData.GetRecoverToAsymptomaticRate(pendingDays);
                if (recoverToAsymptomaticRate >= 1) {
                    leftRecoverNum = 0;
                    epidemicData.leftRecoverNum = 0;

                } else {
                    recoverToAsymptomaticNum += leftRecoverNum;
                    //暂时不转回健康
                }
            }

            // A cohort with no members left in any state is removed.
            if (leftAsymptomaticNum <= 0 && leftPositiveNum <= 0 && leftRecoverNum <= 0) {
                removedEpidemicDatas.Add(epidemicData);
            }
        }

        int oldAsymptomaticNum = communityData.asymptomaticNum;
        int oldPositiveNum = communityData.positiveNum;

        // Everyone who left an infected state alive today: recovered asymptomatic cases plus
        // recovered positives.
        int addedAsymptomaticNum = newlyInfectedNum + accumulateRecoverNum;

        int foundAsymptomaticNum = communityData.foundAsymptomaticNum;
        int findAsymptomaticNum = 0;
        int unFindAsymptomaticNum = 0;
        // Runs only when found cases exist. Its two outputs are removed from foundAsymptomaticNum
        // in the summary below.
        if (foundAsymptomaticNum > 0) {
            GameUtils.SplitNum(oldAsymptomaticNum, foundAsymptomaticNum,
                newlyInfectedNum, newlyPositiveNum,
                out findAsymptomaticNum, out unFindAsymptomaticNum);
        }
        // Pending transfers from ProcessQuarantineAll are merged into the quarantined counts here,
        // and the pending counts are then zeroed.
        int quarantinedPositiveNum = communityData.quarantinedPositiveNum + communityData.toQuarantinePositiveNum;
        int quarantinedAsymptomaticNum = communityData.quarantinedAsymptomaticNum + communityData.toQuarantineAsymptomaticNum;
        int quarantinedAddAsymptomaticNum = 0;
        int unfoundAddAsymptomaticNum = 0;
        int quarantinedAddPositiveNum = 0;
        int unfoundAddPositiveNum = 0;
        if (quarantinedAsymptomaticNum > 0) {
            GameUtils.SplitNum(oldAsymptomaticNum, quarantinedAsymptomaticNum,
                newlyInfectedNum, newlyPositiveNum,
                out quarantinedAddAsymptomaticNum, out unfoundAddAsymptomaticNum);
        }
        if (quarantinedPositiveNum > 0) {
            GameUtils.SplitNum(oldPositiveNum, quarantinedPositiveNum,
                accumulateRecoverNum, deadNum,
                out quarantinedAddPositiveNum, out unfoundAddPositiveNum);
        }

        // Hospital bookkeeping. The asymptomatic outputs shrink the quarantined asymptomatic count
        // and release capacity with flag false. addHomeNum shrinks the quarantined positive count
        // and releases capacity with flag true, or takes capacity when negative. Example:
        // asymptomatic outputs 3 and 1 with positive outputs 2 and 0 give addHospitalNum 4 and
        // addHomeNum −1+2+0 = 1.
        int addHospitalNum = quarantinedAddAsymptomaticNum + unfoundAddAsymptomaticNum;
        int addHomeNum = -unfoundAddAsymptomaticNum + quarantinedAddPositiveNum + unfoundAddPositiveNum;
        quarantinedAsymptomaticNum -= addHospitalNum;
        quarantinedPositiveNum -= addHomeNum;

        communityData.quarantinedPositiveNum = quarantinedPositiveNum;
        communityData.toQuarantinePositiveNum = 0;
        communityData.quarantinedAsymptomaticNum = quarantinedAsymptomaticNum;
        communityData.toQuarantineAsymptomaticNum = 0;

        gameData.ReleaseHospitalCapacity(addHospitalNum, false);
        if (addHomeNum > 0) {
            gameData.ReleaseHospitalCapacity(addHomeNum, true);

        } else if (addHomeNum < 0) {
            gameData.UseHospitalCapacity(-addHomeNum, true);
        }

        int addedFoundRecoverNum = findAsymptomaticNum + accumulateRecoverNum;

        communityData.addedFoundRecoverNum = addedFoundRecoverNum;
        communityData.addedRecoverNum = addedAsymptomaticNum; //未发现/发现的都算
        communityData.addedPositiveNum = newlyPositiveNum;
        communityData.addedDeadNum = deadNum;

        foreach (var epidemicData in removedEpidemicDatas) {
            epidemicDatas.Remove(epidemicData);
        }

        //汇总
        int healthyNum = communityData.healthyNum + addedAsymptomaticNum;
        // Summary: the asymptomatic count loses those who recovered or turned positive, and
        // positive = old − recovered + newly positive − dead. Example: 100 positives with 10
        // recoveries, 5 new positives and 2 deaths leave 93.
        oldAsymptomaticNum = oldAsymptomaticNum - newlyInfectedNum - newlyPositiveNum;
        foundAsymptomaticNum = foundAsymptomaticNum - findAsymptomaticNum - unFindAsymptomaticNum;
        oldPositiveNum = oldPositiveNum - accumulateRecoverNum + newlyPositiveNum - deadNum;
        int totalDeadNum = communityData.deadNum + deadNum;
        // Infectors still circulating are all asymptomatic and positive cases minus the
        // quarantined ones; ProcessVirusSpread uses this number for in-community spread.
        communityData.lastInfectorNum = oldAsymptomaticNum + oldPositiveNum - quarantinedPositiveNum - quarantinedAsymptomaticNum;
        // healthyNum already includes today's recoveries. Subtracting them and the earlier
        // recoveries still tracked in cohorts leaves the people who can be infected without
        // drawing on cohorts.
        communityData.nonImmuneHealthyNum = healthyNum - recoverToAsymptomaticNum - addedAsymptomaticNum;
        communityData.healthyNum = healthyNum;
        communityData.asymptomaticNum = oldAsymptomaticNum;
        communityData.foundAsymptomaticNum = foundAsymptomaticNum;
        communityData.positiveNum = oldPositiveNum;
        communityData.deadNum = totalDeadNum;
        communityData.accumulatePositiveNum += newlyPositiveNum;
        communityData.accumulateRecoverNum += addedAsymptomaticNum;
        communityData.accumulateFoundRecoverNum += addedFoundRecoverNum;

        // Today's cohort holds the newly positive and the recovered. ProcessVirusSpread sets its
        // leftAsymptomaticNum through dailyEpidemicDatas.Last, so ProcessCommunity must run first
        // for every community.
        CommunityDailyEpidemicData dailyEpidemicData = new CommunityDailyEpidemicData();
        dailyEpidemicData.day = day;
        dailyEpidemicData.leftPositiveNum = newlyPositiveNum;
        dailyEpidemicData.leftRecoverNum = addedAsymptomaticNum;
        epidemicDatas.AddLast(dailyEpidemicData);
    }

    /// <summary>
    /// Adds today's new infections in one community and runs the acid test. The summed sources are
    /// the crowd-flow share, extra infections queued on the community, in-community spread from
    /// lastInfectorNum, and, when infectors and unfound cases exist, extra spread from an acid test
    /// or an extra reproduction ratio. The total is capped by the healthy count. Infections beyond
    /// the non-immune pool reinfect recovered people from the cohorts.
    /// </summary>
    void ProcessVirusSpread(GameData gameData, VirusData virusData, CommunityData communityData)
    {
        int infectNum = 0;

        // Each stored one-shot value is read and cleared here, so it applies to one day only.
        float streamModeInfectionRatio = communityData.streamModeInfectionRatio;
        communityData.streamModeInfectionRatio = 0;
        bool moraleRole = gameData.roleId == Constant.ROLE_ID_WANGMO;
        bool inLockdown = communityData.lockState == CommunityData.LockState.LOCKED;
        // The ratio is multiplied by the current icon scale and rounded up; with iconPerResident
        // 1, as AutoStreamMode sets it, a ratio of 3.2 becomes 4 infections.
        var streamInfectNum = Mathf.CeilToInt(streamModeInfectionRatio * gameData.iconPerResident);
        Debug.Log($"{communityData.cname}人流模拟传播：{streamInfectNum}");
        infectNum += streamInfectNum;

        bool acidTest = communityData.acidTest;
        float extraInfectionRatio = communityData.extraReproRatio;
        communityData.extraReproRatio = 0;
        var extraInfectionNum = communityData.extraInfectionNum;
        if (extraInfectionNum > 0) {
            infectNum += extraInfectionNum;
            communityData.extraInfectionNum = 0;
        }

        int asymptomaticNum = communityData.asymptomaticNum;
        int foundAsymptomaticNum = communityData.foundAsymptomaticNum;
        int unFoundAsymptomaticNum = asymptomaticNum - foundAsymptomaticNum;

        int lastInfectorNum = communityData.lastInfectorNum;
        // Every spread source inside this block needs circulating infectors; with lastInfectorNum
        // 0 only the stream infections and queued extra infections apply.
        if (lastInfectorNum > 0) {
            //小区内传播
            int innerInfectNum = RoundByChance(lastInfectorNum,
                virusData.GetReproNumByDistance(0, inLockdown, moraleRole));
            Debug.Log($"{communityData.cname}预计内部传播" + innerInfectNum);
            infectNum += innerInfectNum;
            if (unFoundAsymptomaticNum > 0) {
                if (acidTest) { //核酸检测传播
                    int acidInfectNum = RoundByChance(unFoundAsymptomaticNum,
                        virusData.GetAcidTestReproNum());
                    infectNum += acidInfectNum;
                }
                if (extraInfectionRatio > 0) {
                    int extraInfectNum = RoundByChance(unFoundAsymptomaticNum,
                        virusData.GetReproNum(extraInfectionRatio));
                    infectNum += extraInfectNum;
                }
            }
        }

        int healthyNum = communityData.healthyNum;
        if (infectNum > healthyNum) {
            infectNum = healthyNum;
        }

        int nonImmuneHealthyNum = communityData.nonImmuneHealthyNum;
        int actualInfectNum = infectNum;
        // When more infections are due than there are non-immune people, the excess reinfects
        // recovered people. They are taken cohort by cohort from the oldest, each at its age's
        // recover-to-asymptomatic rate and capped at the shortfall. Example: 50 due and 30
        // non-immune gives 30 infections plus up to 20 drawn back from cohorts.
        if (actualInfectNum > nonImmuneHealthyNum) {
            actualInfectNum = nonImmuneHealthyNum;

            int day = gameData.day;
            foreach (var dailyEpidemicData in communityData.dailyEpidemicDatas) {
                int pendingDays = day - dailyEpidemicData.day;
                int recoverNum = dailyEpidemicData.leftRecoverNum;
                if (recoverNum > 0) {
                    int backNum = RoundByChance(recoverNum,
                        virusData.GetRecoverToAsymptomaticRate(pendingDays));
                    if (backNum > 0) {
                        backNum = Mathf.Min(backNum, infectNum - actualInfectNum);
                        recoverNum -= backNum;
                        dailyEpidemicData.leftRecoverNum = recoverNum;
                        actualInfectNum += backNum;

                        if (actualInfectNum >= infectNum) {
                            break;
                        }
                    }
                }
            }
        }
        healthyNum -= actualInfectNum;
        asymptomaticNum += actualInfectNum;

        int foundNum = 0;
        // The acid test runs once per order and is cleared here. The number of candidates is drawn
        // between the unfound count before today's spread and after it, inclusive, then multiplied
        // by the morale-based recall. Example: 10 unfound before and 16 after, a draw of 13 and a
        // recall of 0.5 give 6 or 7 found.
        if (acidTest) {
            communityData.acidTest = false;
            int unFoundNum = asymptomaticNum - foundAsymptomaticNum;
            if (unFoundNum > 0) {
                int findNum = UnityEngine.Random.Range(unFoundAsymptomaticNum, unFoundNum + 1);
                if (findNum > 0) {
                    foundNum = RoundByChance(findNum, GetAcidTestRecall(communityData.morale));
                    if (foundNum > 0) {
                        foundNum = Mathf.Min(foundNum, findNum);
                        foundAsymptomaticNum += foundNum;
                    }
                }
            }
        }

        communityData.healthyNum = healthyNum;
        communityData.asymptomaticNum = asymptomaticNum;
        communityData.foundAsymptomaticNum = foundAsymptomaticNum;
        communityData.addedAsymptomaticNum = actualInfectNum;
        communityData.addedFoundAsymptomaticNum = foundNum;
        // Fills in the cohort that ProcessCommunity appended for today.
        communityData.dailyEpidemicDatas.Last.Value.leftAsymptomaticNum = actualInfectNum;
    }

    /// <summary>
    /// Gives the share of candidate cases a test finds. At morale 30 or more it is uniform in
    /// 0.4–0.6. Below 30 it is 0.2–0.4 plus 0.2*morale/30, so morale 15 gives 0.3–0.5 and morale 0
    /// gives 0.2–0.4.
    /// </summary>
    float GetAcidTestRecall(int morale)
    {
        if (morale >= 30) {
            return UnityEngine.Random.Range(0.4f, 0.6f);
        }
        return UnityEngine.Random.Range(0.2f, 0.4f) + 0.2f * morale / 30;
    }

    /// <summary>
    /// Sets gameData.result once an ending is reached and leaves it unchanged otherwise;
    /// ProcessDays stops chaining days when the result is non-zero.
    /// </summary>
    public void CheckResult()
    {
        var gameData = GameData.Instance;
        var epidemicData = gameData.epidemicData;
        var positiveNum = epidemicData.positiveNum;
        var asymptomaticNum = epidemicData.asymptomaticNum;
        int result = 0;
        // With no active infections the game is won, graded by deaths over cumulative positives:
        // no deaths is a perfect victory, under half is a victory, otherwise a bitter victory. For
        // example, 30 dead of 100 positives is 0.3, a plain victory. Deaths with zero cumulative
        // positives divide to infinity and land in the last branch.
        if (positiveNum <= 0 && asymptomaticNum <= 0) {
            if (positiveNum < 0 || asymptomaticNum < 0) {
                Debug.LogError($"数据异常：positiveNum: {positiveNum}, asymptomaticNum: {asymptomaticNum}");
            }
            int deadNum = epidemicData.deadNum;
            if (deadNum == 0) {
                result = Constant.RESULT_PERFECT_VICTORY;
            } else if (deadNum * 1f / epidemicData.accumulatePositiveNum < 0.5f) {
                result = Constant.RESULT_VICTORY;
            } else {
                result = Constant.RESULT_BITTER_VICTORY;
            }

        } else {
            int infectedNum = positiveNum + asymptomaticNum;
            float infectedRatio = infectedNum * 1f / epidemicData.totalNum;
            int day = gameData.day;
            // Before day 90, a currently infected share above 50% loses. From day 180, 90%
            // infected with 90% of them asymptomatic ends in herd immunity. Days 90–179 have no
            // ending while infections remain.
            if (day < 90) {
                if (infectedRatio > 0.5f) {
                    result = Constant.RESULT_LOSE;
                }

            } else if (day >= 180) {
                if (infectedRatio >= 0.9f && asymptomaticNum * 1f / infectedNum >= 0.9f) {
                    result = Constant.RESULT_HERD_IMMUNITY;
                }
            }
        }

        if (result != 0) {
            Debug.Log("游戏结束：" + result);
            gameData.result = result;
        }
    }

    /// <summary>
    /// Asks before switching every unlocked community to locking; the prompt can be skipped for the
    /// rest of the round.
    /// </summary>
    public void HandleLockdownAllButton() //全体
    {
        DialogPanel.Instance.ConfirmSkippable("是否下达全体封闭管理政策？（不包括当日已下达解除封闭政策的小区）",
            Constant.CONFIRM_KEY_ALL_LOCKDOWN, "本轮不再提示", (DialogPanel.ButtonType buttonType) =>
        {
            if (buttonType == DialogPanel.ButtonType.CONFIRM) {
                ProcessLockdownAll();
            }
        });
    }

    /// <summary>
    /// Only UNLOCKED communities move to LOCKING, so communities that are unlocking or already
    /// locked keep their state. The lock takes effect in the next day's ProcessCommunityLockState.
    /// </summary>
    void ProcessLockdownAll()
    {
        var gameData = GameData.Instance;
        var communityDatas = gameData.communityDatas;
        int newNum = 0;
        foreach (var communityData in communityDatas) {
            if (communityData.lockState == CommunityData.LockState.UNLOCKED) {
                newNum++;
                communityData.lockState = CommunityData.LockState.LOCKING;
                DataBinder.Instance.NotifyLockStateChanged(communityData);
            }
        }
        if (newNum > 0) {
            DataBinder.Instance.NotifyLockdownAllTipsChanged();
        }
        LightPromptPanel.Instance.Show(newNum > 0 ? string.Format("封闭管理的小区数量新增{0}个", newNum) : "封闭管理的小区数量无变化");
    }

    public void HandleUnlockdownAllButton() //全体
    {
        DialogPanel.Instance.ConfirmSkippable("是否下达全体解除封闭政策？（不包括当日已下达封闭管理政策的小区）",
            Constant.CONFIRM_KEY_ALL_UNLOCKDOWN, "本轮不再提示", (DialogPanel.ButtonType buttonType) =>
        {
            if (buttonType == DialogPanel.ButtonType.CONFIRM) {
                ProcessUnlockdownAll();
            }
        });
    }

    /// <summary>
    /// Only LOCKED communities move to UNLOCKING; the unlock completes, and its morale bonus
    /// applies, on the next processed day.
    /// </summary>
    void ProcessUnlockdownAll()
    {
        var gameData = GameData.Instance;
        var communityDatas = gameData.communityDatas;
        int newNum = 0;
        foreach (var communityData in communityDatas) {
            if (communityData.lockState == CommunityData.LockState.LOCKED) {
                newNum++;
                communityData.lockState = CommunityData.LockState.UNLOCKING;
                DataBinder.Instance.NotifyLockStateChanged(communityData);
            }
        }
        if (newNum > 0) {
            DataBinder.Instance.NotifyUnlockdownAllTipsChanged();
        }
        LightPromptPanel.Instance.Show(newNum > 0 ? string.Format("解除封闭的小区数量新增{0}个", newNum) : "解除封闭的小区数量无变化");
    }

    /// <summary>
    /// Totals the medical staff needed for every untested community and warns when today's
    /// remaining staff cannot cover them all. Both prompts lead to the same ProcessAcidTestAll,
    /// which tests as many communities as fit.
    /// </summary>
    public void HandleAcidTestAllButton() //全体
    {
        var gameData = GameData.Instance;
        var communityDatas = gameData.communityDatas;
        int needMc = 0;
        foreach (var communityData in communityDatas) {
            if (!communityData.acidTest) {
                needMc += GameUtils.GetMcNumForAcidTest(communityData);
            }
        }
        if (needMc > gameData.leftMcNum) {
            DialogPanel.Instance.ConfirmSkippable("医护人员不足，无法开展全员核酸检测，是否继续（部分小区将不进行核酸检测）？",
                Constant.CONFIRM_KEY_PART_ACID_TEST, "本轮不再提示", (DialogPanel.ButtonType buttonType) =>
            {
                if (buttonType == DialogPanel.ButtonType.CONFIRM) {
                    ProcessAcidTestAll();
                }
            });
        } else {
            DialogPanel.Instance.ConfirmSkippable("是否开展全员核酸检测？",
                Constant.CONFIRM_KEY_ALL_ACID_TEST, "本轮不再提示", (DialogPanel.ButtonType buttonType) =>
            {
                if (buttonType == DialogPanel.ButtonType.CONFIRM) {
                    ProcessAcidTestAll();
                }
            });
        }
    }

    /// <summary>
    /// Assigns tests greedily in list order. A community that costs more than the staff left is
    /// skipped, but later, cheaper ones are still tried; for example, 50 staff with costs 30, 40
    /// and 15 tests the first and third.
    /// </summary>
    void ProcessAcidTestAll()
    {
        var gameData = GameData.Instance;
        var communityDatas = gameData.communityDatas;
        int leftMcNum = gameData.leftMcNum;
        int newNum = 0;
        foreach (var communityData in communityDatas) {
            if (communityData.acidTest) {
                continue;
            }
            int needMc = GameUtils.GetMcNumForAcidTest(communityData);
            if (needMc > leftMcNum) {
                continue;
            }
            communityData.acidTest = true;
            leftMcNum -= needMc;
            newNum++;
        }

        gameData.leftMcNum = leftMcNum;
        DataBinder.Instance.LeftMcNum = leftMcNum;

        if (newNum > 0) {
            DataBinder.Instance.NotifyAcidTestAllTipsChanged();
        }
        LightPromptPanel.Instance.Show(newNum > 0 ?
            string.Format("核酸检测的小区数量新增{0}个", newNum) : "核酸检测的小区数量无变化");
    }

    /// <summary>
    /// A long press targets every community and a normal press only those in lockdown. The method
    /// compares one day's need against the stock. If even the cheapest community cannot be served,
    /// only a prompt appears. If not all can be served, it asks whether to continue with a partial
    /// grant; otherwise it shows a skippable confirmation.
    /// </summary>
    public void HandleGrantAllButton(bool longClick)
    {
        var gameData = GameData.Instance;
        var communityDatas = gameData.communityDatas;
        int goods = gameData.goods;

        // A value of -1 means no community was seen. If no community is in lockdown it stays -1
        // and the total stays 0, so the confirmation appears and ProcessGrantAll then reports that
        // none are locked.
        int minNeedGoodsNum = -1;
        int totalNeedGoodsNum = 0;
        if (longClick) { //全体
            int firstNeedGoodsNum = -1;
            foreach (var communityData in communityDatas) {
                int leftNum = GameUtils.GetCostGoodsNum(communityData, 1);
                if (firstNeedGoodsNum < 0 || leftNum < firstNeedGoodsNum) {
                    firstNeedGoodsNum = leftNum;
                }
                totalNeedGoodsNum += leftNum;
            }
            if (firstNeedGoodsNum > goods) {
                LightPromptPanel.Instance.Show("剩余物资不足，无法满足任一小区的需求");
            }
            else if (totalNeedGoodsNum > goods) {
                DialogPanel.Instance.Confirm("剩余物资不足，无法给<color=#FF8D1A><b>所有小区</b></color>发放一日份的物资，是否继续？（部分小区将不发放物资）",
                    (DialogPanel.ButtonType buttonType) =>
                    {
                        if (buttonType == DialogPanel.ButtonType.CONFIRM) {
                            ProcessGrantAll(false);
                        }
                    });
            }
            else {
                DialogPanel.Instance.ConfirmSkippable("是否给<color=#FF8D1A><b>所有小区</b></color>发放一日份的物资？",
                    Constant.CONFIRM_KEY_ALL_GRANT, "本轮不再提示", (DialogPanel.ButtonType buttonType) =>
                    {
                        if (buttonType == DialogPanel.ButtonType.CONFIRM) {
                            ProcessGrantAll(false);
                        }
                    });
            }

        } else {
            foreach (var communityData in communityDatas) {
                if (!communityData.InLockdown()) {
                    continue;
                }
                int leftNum = GameUtils.GetCostGoodsNum(communityData, 1);
                if (minNeedGoodsNum < 0 || leftNum < minNeedGoodsNum) {
                    minNeedGoodsNum = leftNum;
                }
                totalNeedGoodsNum += leftNum;
            }
            if (minNeedGoodsNum > goods) {
                LightPromptPanel.Instance.Show("剩余物资不足，无法满足任一封闭管理小区的需求");

            }
            else if (totalNeedGoodsNum > goods) {
                DialogPanel.Instance.Confirm("剩余物资不足，无法给<color=#FF8D1A><b>所有封闭管理小区</b></color>发放一日份的物资，是否继续？（部分小区将不发放物资）",
                    (DialogPanel.ButtonType buttonType) =>
                    {
                        if (buttonType == DialogPanel.ButtonType.CONFIRM) {
                            ProcessGrantAll(true);
                        }
                    });
            }
            else {
                DialogPanel.Instance.ConfirmSkippable("是否给<color=#FF8D1A><b>所有封闭管理小区</b></color>发放一日份的物资？\n（长按可给所有小区发放）",
                    Constant.CONFIRM_KEY_ALL_GRANT, "本轮不再提示", (DialogPanel.ButtonType buttonType) =>
                {
                    if (buttonType == DialogPanel.ButtonType.CONFIRM) {
                        ProcessGrantAll(true);
                    }
                });
            }
        }
    }

    /// <summary>
    /// Queues one day of goods for each eligible community, greedily in list order, skipping
    /// communities whose need no longer fits. The goods leave the town stock now but reach the
    /// community in the next day's ProcessCommunityLockState.
    /// </summary>
    void ProcessGrantAll(bool lockdownOnly)
    {
        var gameData = GameData.Instance;
        var communityDatas = gameData.communityDatas;
        int goods = gameData.goods;
        int newNum = 0;
        int lockdownNum = 0;
        int costNum = 0;
        foreach (var communityData in communityDatas) {
            if (lockdownOnly) {
                if (!communityData.InLockdown()) {
                    continue;
                }
                lockdownNum++;
            }

            int needNum = GameUtils.GetCostGoodsNum(communityData, 1);
            if (needNum > goods) {
                continue;
            }

            goods -= needNum;
            communityData.grantGoods += needNum;
            communityData.grantGoodsDays++;
            communityData.totalGrantTimes++;
            newNum++;
            costNum += needNum;
        }

        // When nothing is in lockdown, nothing was granted, so returning here before the stock is
        // written loses no goods.
        if (lockdownOnly && lockdownNum <= 0) {
            LightPromptPanel.Instance.Show("当前没有封闭管理的小区");
            return;
        }

        if (newNum > 0) {
            gameData.grantAllTimes++;
            DataBinder.Instance.NotifyGrantAllTipsChanged();
        }

        gameData.goods = goods;
        DataBinder.Instance.Goods = gameData.goods;
        LightPromptPanel.Instance.Show($"总共给{newNum}个小区发放了{costNum:N0}物资");
    }

    /// <summary>
    /// Chooses a prompt by comparing the people still at home with the remaining hospital capacity.
    /// The cases are: nothing to move, no capacity (with an offer to build if allowed), enough
    /// capacity for all, or partial capacity.
    /// </summary>
    public void HandleQuarantineAllButton()
    {
        var gameData = GameData.Instance;
        var epidemicData = gameData.epidemicData;
        // Home-quarantined cases that are not already pending transfer today.
        int homeNum = epidemicData.GetHomeQuarantineNum() - epidemicData.toQuarantineNum;
        int quarantineCapacity = gameData.GetHospitalLeftCapacity();
        if (homeNum <= 0) {
            LightPromptPanel.Instance.Show(Constant.TEXT_NO_HOME_QUARANTINE);

        } else if (quarantineCapacity <= 0) {

            if (gameData.CanBuildHospital()) {
                DialogPanel.Instance.Confirm("方舱容量不足，是否前去扩建？",
                    (DialogPanel.ButtonType buttonType) =>
                    {
                        if (buttonType == DialogPanel.ButtonType.CONFIRM) {
                            BuildHospitalPanel.Instance.Show();

                        }
                    });
            } else {
                LightPromptPanel.Instance.Show(Constant.TEXT_NO_HOSPITAL_CAPACITY);
            }

        } else if (homeNum <= quarantineCapacity) { //全部隔离
            DialogPanel.Instance.ConfirmSkippable("是否将所有居家隔离的感染者拉去方舱隔离？",
                Constant.CONFIRM_KEY_ALL_QUARANTINE, "本轮不再提示", (DialogPanel.ButtonType buttonType) =>
                {
                    if (buttonType == DialogPanel.ButtonType.CONFIRM) {
                        ProcessQuarantineAll();
                    }
                });

        } else {
            if (gameData.CanBuildHospital()) {
                DialogPanel.Instance.Confirm("方舱容量不足，是否前去扩建？",
                    (DialogPanel.ButtonType buttonType) =>
                    {
                        if (buttonType == DialogPanel.ButtonType.CONFIRM) {
                            BuildHospitalPanel.Instance.Show();

                        } else if (quarantineCapacity > 0) {
                            // Reached when the build offer is declined. quarantineCapacity was
                            // captured when the first dialog opened, and the zero-capacity case
                            // was handled earlier, so a partial move is still possible.
                            DialogPanel.Instance.ConfirmSkippable("无法将所有居家隔离的感染者拉去隔离，是否继续？（部分感染者将保持居家隔离）",
                                Constant.CONFIRM_KEY_PART_QUARANTINE, "本轮不再提示", (DialogPanel.ButtonType innerButtonType) =>
                                {
                                    if (innerButtonType == DialogPanel.ButtonType.CONFIRM) {
                                        ProcessQuarantineAll();
                                    }
                                });
                        }
                    });
            } else {
                DialogPanel.Instance.ConfirmSkippable("方舱容量不足，无法将所有居家隔离的感染者拉去隔离，是否继续？（部分感染者将保持居家隔离）",
                    Constant.CONFIRM_KEY_PART_QUARANTINE, "本轮不再提示", (DialogPanel.ButtonType buttonType) =>
                {
                    if (buttonType == DialogPanel.ButtonType.CONFIRM) {
                        ProcessQuarantineAll();
                    }
                });
            }
        }
    }

    /// <summary>
    /// Moves home cases to hospitals until capacity runs out. In each community it takes
    /// unquarantined positives first, then found asymptomatic cases, reserving capacity right away
    /// through UseHospitalCapacity. Transfers are recorded as pending and merged into the
    /// quarantined counts in the next ProcessCommunity. Example: capacity 100 with 70 positives and
    /// 50 found cases in the first community moves 70 and then 30.
    /// </summary>
    void ProcessQuarantineAll()
    {
        var gameData = GameData.Instance;
        var epidemicData = gameData.epidemicData;
        int quarantineCapacity = gameData.GetHospitalLeftCapacity();
        int newNum = 0;
        foreach (var communityData in gameData.communityDatas) {
            bool changed = false;

            int leftPositiveNum = communityData.positiveNum - communityData.quarantinedPositiveNum - communityData.toQuarantinePositiveNum;
            if (leftPositiveNum > 0) {
                leftPositiveNum = Mathf.Min(leftPositiveNum, quarantineCapacity);
                communityData.toQuarantinePositiveNum += leftPositiveNum;
                gameData.UseHospitalCapacity(leftPositiveNum, true);
                newNum += leftPositiveNum;
                quarantineCapacity -= leftPositiveNum;
                changed = true;
            }

            if (quarantineCapacity > 0) {
                int leftAsymptomaticNum = communityData.foundAsymptomaticNum - communityData.quarantinedAsymptomaticNum - communityData.toQuarantineAsymptomaticNum;
                if (leftAsymptomaticNum > 0) {
                    leftAsymptomaticNum = Mathf.Min(leftAsymptomaticNum, quarantineCapacity);
                    communityData.toQuarantineAsymptomaticNum += leftAsymptomaticNum;
                    gameData.UseHospitalCapacity(leftAsymptomaticNum, false);
                    newNum += leftAsymptomaticNum;
                    quarantineCapacity -= leftAsymptomaticNum;
                    changed = true;
                }
            }

            if (changed) {
                DataBinder.Instance.NotifyCommunityStateChanged(communityData);
                // The loop stops only after a community changed and the capacity is used up.
                if (quarantineCapacity <= 0) {
                    break;
                }
            }
        }

        epidemicData.toQuarantineNum += newNum;
        DataBinder.Instance.NotifyToQuarantinedChanged(epidemicData);
        if (newNum > 0) {
            DataBinder.Instance.NotifyQuarantineAllTipsChanged();
        }
        LightPromptPanel.Instance.Show(string.Format("总共将{0}名居家隔离的感染者拉去方舱隔离", newNum));
    }

    public void HandleObstacleButton()
    {
        // Uses the game data that OnGameStart assigned to DataBinder.
        var gameData = DataBinder.Instance.gameData;
        ObstacleStorePanel.Instance.Show(gameData.obstacleDatas);
    }

    public void HandleBuildHospitalButton()
    {
        var gameData = GameData.Instance;
        // Only one hospital can be under construction at a time; ProcessNextDay clears the slot
        // when the build finishes.
        if (gameData.buildingHospitalData != null)
        {
            LightPromptPanel.Instance.Show("当前有方舱正在建造中");
        }
        else
        {
            BuildHospitalPanel.Instance.Show();
        }
    }

    /// <summary>
    /// Steps through the post-day guide each time DataBinder raises its continue signal. Each call
    /// shows one queued event, then the ending animation once a result exists, and finally leaves
    /// guide mode and saves. It does nothing outside guide mode, and a game with a result never
    /// reaches the save step here.
    /// </summary>
    public void OnContinueGuide()
    {
        if (!DataBinder.Instance.guideMode) {
            return;
        }
        var gameData = GameData.Instance;

        var eventDatas = gameData.eventDatas;
        if (eventDatas != null && eventDatas.Count > 0) {
            var eventData = eventDatas.First.Value;
            eventDatas.RemoveFirst();
            EventPanel.Instance.Show(eventData);
            return;
        }

        int result = gameData.result;
        if (result != 0) {
            ReachResultAnimation.Instance.Show(result);
            return;
        }

        DataBinder.Instance.guideMode = false;

        SaveGameData();
    }

    /// <summary>
    /// Loads the save and makes it the active GameData. It returns false and changes nothing when
    /// no save exists or the file does not hold a GameData.
    /// </summary>
    public bool ContinueGame() //需在此包含加载数据, 返回加载是否成功
    {
        GameData gameData = LoadGameData();
        if (gameData == null) {
            return false;
        }
        GameData.Instance = gameData;
        OnGameStart(gameData);
        return true;
    }

    /// <summary>
    /// Clears every remembered "don't prompt again" choice and builds a fresh GameData from the
    /// selected difficulty and role. It then shows the game and saves at once, so a save file
    /// exists from the first turn.
    /// </summary>
    public void StartNewGame()
    {
        var difficulty = DataBinder.Instance.selectedDifficulty;
        var roleId = DataBinder.Instance.SelectedRoleId;
        PlayerPrefs.DeleteKey(Constant.CONFIRM_KEY_NEXTDAY);
        PlayerPrefs.DeleteKey(Constant.CONFIRM_KEY_FAST_FORWARD);
        PlayerPrefs.DeleteKey(Constant.CONFIRM_KEY_ALL_LOCKDOWN);
        PlayerPrefs.DeleteKey(Constant.CONFIRM_KEY_ALL_UNLOCKDOWN);
        PlayerPrefs.DeleteKey(Constant.CONFIRM_KEY_ALL_ACID_TEST);
        PlayerPrefs.DeleteKey(Constant.CONFIRM_KEY_PART_ACID_TEST);
        PlayerPrefs.DeleteKey(Constant.CONFIRM_KEY_ALL_GRANT);
        PlayerPrefs.DeleteKey(Constant.CONFIRM_KEY_ALL_QUARANTINE);
        PlayerPrefs.DeleteKey(Constant.CONFIRM_KEY_PART_QUARANTINE);
        var gameData = new GameData();
        gameData.difficulty = difficulty;
        gameData.roleId = roleId;
        InitGame(gameData, difficulty, roleId);
        OnGameStart(gameData);
        SaveGameData();
    }

    /// <summary>
    /// Fills a new GameData according to difficulty. Easy and hard have their own cases; any other
    /// value uses the default case, which has the most communities, the most starting infections
    /// and the fewest resources. The int Random.Range draws give 5–9 communities on easy, 10–14 on
    /// hard and 15–19 otherwise. Generation order matters: stars pick from the communities and add
    /// to the event list.
    /// </summary>
    void InitGame(GameData gameData, int difficulty, int roleId)
    {
        // Wall-clock milliseconds (Ticks / 10000) taken before and after generation; the
        // difference is logged as the elapsed time.
        var start = DateTime.Now;
        start = start.ToUniversalTime();
        var s = start.Ticks / 10000;

        int communityNum = 0;
        int minAsymptomaticNum = 0;
        int maxAsymptomaticNum = 0;

        //初始化
        switch (difficulty) {
            case Constant.DIFFICULTY_EASY:
                gameData.money = 4000;
                gameData.goods = 1000000;
                gameData.mcNum = 200;
                gameData.bigWhiteNum = 200;
                gameData.virusData = new VirusData(1f, 1f);
                communityNum = UnityEngine.Random.Range(5, 10);
                minAsymptomaticNum = 0;
                maxAsymptomaticNum = 25;
                break;
            case Constant.DIFFICULTY_HARD:
                gameData.money = 2000;
                gameData.goods = 500000;
                gameData.mcNum = 100;
                gameData.bigWhiteNum = 100;
                gameData.virusData = new VirusData(1.5f, 10f);
                communityNum = UnityEngine.Random.Range(10, 15);
                minAsymptomaticNum = 10;
                maxAsymptomaticNum = 50;
                break;
            default:
                gameData.money = 1000;
                gameData.goods = 500000;
                gameData.mcNum = 50;
                gameData.bigWhiteNum = 50;
                gameData.virusData = new VirusData(3f, 100f);
                communityNum = UnityEngine.Random.Range(15, 20);
                minAsymptomaticNum = 30;
                maxAsymptomaticNum = 100;
                break;
        }
        // The vaccine-investment role starts with a vaccine rate of 0.5; ProcessNextDay resets it
        // to 0 on day 91.
        if (roleId == Constant.ROLE_ID_ZHAOGUOZHONG) { //疫苗投资
            gameData.virusData.vaccineRate = 0.5f;
        }
        // Daily pools start full.
        gameData.leftMcNum = gameData.mcNum;
        gameData.leftBigWhiteNum = gameData.bigWhiteNum;

        GenerateCommunityDatas(gameData, communityNum, minAsymptomaticNum, maxAsymptomaticNum);
        List<EventConfigData> eventConfigDatas = new List<EventConfigData>();
        GenerateEventConfigDatas(eventConfigDatas, difficulty);
        gameData.eventConfigDatas = eventConfigDatas;
        GenerateStarDatas(gameData);

        GenerateHospitalDatas(gameData, difficulty);

        start = DateTime.Now;
        start = start.ToUniversalTime();
        var e = start.Ticks / 10000;
        Debug.Log(e - s);
    }

    /// <summary>
    /// Resets the scene views, pushes every GameData value into DataBinder and rebuilds the
    /// community grid. New and loaded games both go through here, and the speed is reset to a
    /// single day each time.
    /// </summary>
    void OnGameStart(GameData gameData)
    {
        GameUI.Instance.Clear();
        CommunitiesPanel.Instance.Clear();
        ObstaclesContainer.Instance.Clear();

        DataBinder.Instance.gameData = gameData;
        DataBinder.Instance.GameMode = Constant.GAME_MODE_NORMAL;
        DataBinder.Instance.Speed = Constant.SPEED_NEXT_DAY;
        DataBinder.Instance.Day = gameData.day;
        DataBinder.Instance.Money = gameData.money;
        DataBinder.Instance.Goods = gameData.goods;
        DataBinder.Instance.LeftMcNum = gameData.leftMcNum;
        DataBinder.Instance.EpidemicData = gameData.epidemicData;
        DataBinder.Instance.NotifyLockdownAllTipsChanged();
        DataBinder.Instance.NotifyUnlockdownAllTipsChanged();
        DataBinder.Instance.NotifyAcidTestAllTipsChanged();
        DataBinder.Instance.NotifyGrantAllTipsChanged();
        DataBinder.Instance.NotifyQuarantineAllTipsChanged();
        DataBinder.Instance.NotifyObstacleTipsChanged();

        GameUI.Instance.UpdateGameData(gameData);
        CommunitiesPanel.Instance.Init(gameData.rows, gameData.columns, gameData.communityDatas);
    }

    /// <summary>
    /// Creates a community at each marked grid cell and numbers them 1, 2, 3… in cell order, so an
    /// id equals its list index plus one; GenerateStarData relies on this. Each community gets
    /// 1000–9999 residents, an initial asymptomatic count, starting morale and goods, and a random
    /// gate mask. The town totals seed the EpidemicData.
    /// </summary>
    void GenerateCommunityDatas(GameData gameData, int communityNum, int minAsymptomaticNum, int maxAsymptomaticNum)
    {
        int totalNum = 0;
        int asymptomaticNum = 0;

        var communityDatas = new List<CommunityData>(communityNum);

        int[] communityPositions = CreateCommunityPositions(gameData, communityNum);
        int rows = gameData.rows;
        int serialNum = 0; //小区编号必须连续
        for (int i = 0; i < communityPositions.Length; i++) {
            int communityId = communityPositions[i];
            if (communityId != 0) {
                serialNum++;
                communityPositions[i] = serialNum;

                CommunityData communityData = new CommunityData();
                communityData.cname = serialNum + "号小区";
                communityData.id = serialNum;
                communityData.pos = i;
                int communityTotalNum = UnityEngine.Random.Range(1000, 10000);
                totalNum += communityTotalNum;
                communityData.totalNum = communityTotalNum;
                int communityAsymptomaticNum = UnityEngine.Random.Range(minAsymptomaticNum, maxAsymptomaticNum);
                asymptomaticNum += communityAsymptomaticNum;
                communityData.asymptomaticNum = communityAsymptomaticNum;
                communityData.healthyNum = communityTotalNum - communityAsymptomaticNum;
                communityData.morale = Constant.INIT_COMMUNITY_MORALE;
                communityData.goods = communityTotalNum * Constant.INIT_COMMUNITY_GOODS_RATIO;
                // Cells are laid out column by column: with 3 rows, cell 7 is column 2, row 1.
                communityData.column = i / rows;
                communityData.row = i % rows;

                // Each of the four gate bits is set with a 50% chance. An empty mask gets one
                // random bit, so every community has at least one gate.
                int gates = 0;
                for (int j = 0; j < 4; j++) {
                    if (UnityEngine.Random.Range(0f, 1f) < 0.5f) {
                        gates |= 1 << j;
                    }
                }
                if (gates == 0) {
                    gates |= 1 << UnityEngine.Random.Range(0, 4);
                }
                communityData.gates = gates;

                communityDatas.Add(communityData);
                // Initial infections form a day-0 cohort, so ProcessCommunity ages them like any
                // other cohort.
                if (communityAsymptomaticNum > 0) {
                    CommunityDailyEpidemicData dailyEpidemicData = new CommunityDailyEpidemicData();
                    dailyEpidemicData.day = 0;
                    dailyEpidemicData.leftAsymptomaticNum = communityAsymptomaticNum;
                    communityData.dailyEpidemicDatas.AddLast(dailyEpidemicData);
                }
            }
        }
        gameData.communityDatas = communityDatas;

        EpidemicData epidemicData = new EpidemicData();
        epidemicData.totalNum = totalNum;
        epidemicData.asymptomaticNum = asymptomaticNum;
        gameData.epidemicData = epidemicData;
    }

    /// <summary>
    /// Builds a near-square grid about 20% larger than needed and marks communityNum distinct
    /// random cells with 1, using a partial Fisher–Yates shuffle. Example: 10 communities give 12;
    /// sqrt(12) ≈ 3.46 truncates to 3, and 3×3 = 9 is too small, so columns become 4 and 4×3 = 12
    /// is enough.
    /// </summary>
    int[] CreateCommunityPositions(GameData gameData, int communityNum)
    {
        float scaleFactor = 1.2f; //扩大因子
        float expandedItemNum = communityNum * scaleFactor;

        int columns = (int)Mathf.Pow(expandedItemNum, 0.5f);
        if (columns == 0) {
            columns = 1;
        }
        int rows = columns;
        // One extra column and at most one extra row are enough, because (n+1)² exceeds x whenever
        // n = floor(sqrt(x)).
        if (columns * rows < expandedItemNum) {
            columns++;
            if (columns * rows < expandedItemNum) {
                rows++;
            }
        }

        int totalNum = columns * rows;

        int[] itemIdToPosition = new int[totalNum];
        int[] positions = new int[totalNum];
        for (int i = 0; i < totalNum; i++) {
            positions[i] = i;
        }
        for (int i = 0; i < communityNum; i++) {
            int randomIndex = UnityEngine.Random.Range(i, totalNum);
            int position = positions[randomIndex];
            positions[randomIndex] = positions[i];
            positions[i] = position;
            itemIdToPosition[position] = 1;
        }

        gameData.rows = rows;
        gameData.columns = columns;

        return itemIdToPosition;
    }

    /// <summary>
    /// Registers the event pool with times, cd and chance for each event. A times of -1 makes an
    /// event unlimited, and a random draw of 0 drops the event from this game; for example,
    /// Random.Range(0, 10) yields 0 one time in ten.
    /// </summary>
    void GenerateEventConfigDatas(List<EventConfigData> eventConfigDatas, int difficulty)
    {
        // Only devil difficulty registers virus variation, with 0–2 uses and a cooldown of 60
        // days.
        if (difficulty == Constant.DIFFICULTY_DEVIL) {
            GenerateEventConfigData(eventConfigDatas,
                EventData.ID_VIRUS_VARIATION, UnityEngine.Random.Range(0, 3),
                60, 0.1f);
        }
        GenerateEventConfigData(eventConfigDatas,
            EventData.ID_GOODS_SUPPORT, UnityEngine.Random.Range(3, 15),
            5, 0.3f);

        GenerateEventConfigData(eventConfigDatas,
            EventData.ID_MC_SUPPORT, UnityEngine.Random.Range(1, 10),
            5, 0.3f);
        GenerateEventConfigData(eventConfigDatas,
            EventData.ID_GOODS_CORRUPTION, UnityEngine.Random.Range(0, 10),
            3, 0.3f);
        GenerateEventConfigData(eventConfigDatas,
            EventData.ID_ROTTEN_MEAT, UnityEngine.Random.Range(0, 10),
            3, 0.3f);

        GenerateEventConfigData(eventConfigDatas,
            EventData.ID_ASK_FOR_GOODS, -1,
            1, 0.3f);
        GenerateEventConfigData(eventConfigDatas,
            EventData.ID_RIOT, -1,
            1, 0.5f);
        GenerateEventConfigData(eventConfigDatas,
            EventData.ID_FLIP_WALL, -1,
            2, 0.3f);
        GenerateEventConfigData(eventConfigDatas,
            EventData.ID_SELL_GOODS, -1,
            1, 0.3f);
    }

    /// <summary>
    /// Skips configs that could never fire: zero uses or a non-positive chance.
    /// </summary>
    void GenerateEventConfigData(List<EventConfigData> eventConfigDatas, int eventId, int times, int cd, float chance)
    {
        if (times == 0 || chance <= 0) {
            return;
        }

        EventConfigData eventConfigData = new EventConfigData(eventId);
        eventConfigData.times = times;
        eventConfigData.cd = cd;
        eventConfigData.chance = chance;
        eventConfigDatas.Add(eventConfigData);
    }

    /// <summary>
    /// Each of the three stars is placed with a 50% chance; the encounter event is added only when
    /// at least one was placed.
    /// </summary>
    void GenerateStarDatas(GameData gameData)
    {
        GenerateStarData(gameData, StarData.ID_NIUGENTIAN);
        GenerateStarData(gameData, StarData.ID_CHENYULUOYAN);
        GenerateStarData(gameData, StarData.ID_LI_TONY);
        if (gameData.HasStar()) {
            GenerateEventConfigData(gameData.eventConfigDatas, EventData.ID_BUMP_INTO_STAR,
                UnityEngine.Random.Range(0, 6), 3, 0.3f);
        }
    }

    /// <summary>
    /// Picks a random community id from 1 to Count and indexes the list with id − 1; this holds
    /// because GenerateCommunityDatas numbers communities serially in list order. Two of the stars
    /// also register their own events, where Random.Range(0, 2) gives one use or none.
    /// </summary>
    void GenerateStarData(GameData gameData, int id)
    {
        if (UnityEngine.Random.Range(0f, 1f) >= 0.5f) {
            return;
        }
        var communityDatas = gameData.communityDatas;
        int randomCommunityId = UnityEngine.Random.Range(0, communityDatas.Count) + 1;
        StarData starData = new StarData();
        starData.id = id;
        starData.communityId = randomCommunityId;
        gameData.AddStarData(starData);
        communityDatas[starData.communityId - 1].AddStarData(starData);
        if (id == StarData.ID_NIUGENTIAN) {
            GenerateEventConfigData(gameData.eventConfigDatas, EventData.ID_AEROBICS,
                UnityEngine.Random.Range(0, 2), 10, 0.2f);
        } else if (id == StarData.ID_LI_TONY) {
            GenerateEventConfigData(gameData.eventConfigDatas, EventData.ID_HAIR_CUT,
                -1, 30, 0.4f);
        }
        Debug.Log("投放明星" + starData.GetName());
    }

    /// <summary>
    /// Defines the three buildable hospital configs (capacity, cost, build days) and gives one
    /// starter hospital: the small one on easy, the middle one on hard and the big one on devil.
    /// Any other difficulty starts with none. Resetting HospitalData.nextId first makes hospital
    /// numbering restart with each new game.
    /// </summary>
    void GenerateHospitalDatas(GameData gameData, int difficulty)
    {
        HospitalData.nextId = 0;
        var configDatas = new List<HospitalConfigData>();

        HospitalConfigData normalHospitalConfig = new HospitalConfigData();
        normalHospitalConfig.id = HospitalConfigData.ID_SMALL;
        normalHospitalConfig.capacity = 200;
        normalHospitalConfig.money = 1000;
        normalHospitalConfig.time = 2;
        configDatas.Add(normalHospitalConfig);
        if (difficulty == Constant.DIFFICULTY_EASY) {
            for (int i = 0; i < 1; i++) {
                HospitalData hospitalData = new HospitalData();
                hospitalData.id = HospitalData.GetNextId();
                hospitalData.name = hospitalData.id + "号方舱";
                hospitalData.capacity = normalHospitalConfig.capacity;
                gameData.AddHospitalData(hospitalData);
            }
        }

        var bigHospitalConfig = new HospitalConfigData();
        bigHospitalConfig.id = HospitalConfigData.ID_MIDDLE;
        bigHospitalConfig.capacity = 1000;
        bigHospitalConfig.money = 3000;
        bigHospitalConfig.time = 4;
        configDatas.Add(bigHospitalConfig);
        if (difficulty == Constant.DIFFICULTY_HARD) {
            for (int i = 0; i < 1; i++) {
                HospitalData hospitalData = new HospitalData();
                hospitalData.id = HospitalData.GetNextId();
                hospitalData.name = hospitalData.id + "号方舱";
                hospitalData.capacity = bigHospitalConfig.capacity;
                gameData.AddHospitalData(hospitalData);
            }
        }

        var superBigHospitalConfig = new HospitalConfigData();
        superBigHospitalConfig.id = HospitalConfigData.ID_BIG;
        superBigHospitalConfig.capacity = 20000;
        superBigHospitalConfig.money = 10000;
        superBigHospitalConfig.time = 7;
        configDatas.Add(superBigHospitalConfig);
        if (difficulty == Constant.DIFFICULTY_DEVIL) {
            for (int i = 0; i < 1; i++) {
                HospitalData hospitalData = new HospitalData();
                hospitalData.id = HospitalData.GetNextId();
                hospitalData.name = hospitalData.id + "号方舱";
                hospitalData.capacity = superBigHospitalConfig.capacity;
                gameData.AddHospitalData(hospitalData);
            }
        }

        gameData.hospitalConfigDatas = configDatas;
    }

    public ObstacleData GenerateObstacleData()
    {
        // The int Random.Range draw is 0 or 1. A value matching no case falls back to a line
        // obstacle.
        int type = UnityEngine.Random.Range(0, 2);
        switch (type) {
            case Constant.OBSTACLE_TYPE_LINE:
                return GenerateLineObstacleData();
            case Constant.OBSTACLE_TYPE_BOX:
                return GenerateBoxObstacleData();
            case Constant.OBSTACLE_TYPE_BIGWHITE:
                return GenerateBigWhiteObstacleData(0);
        }
        return GenerateLineObstacleData();
    }

    BoxObstacleData GenerateBoxObstacleData()
    {
        var obstacleData = new BoxObstacleData();
        obstacleData.type = Constant.OBSTACLE_TYPE_BOX;

        float halfMinLength = 50f;
        float halfMaxLength = 250f;
        // Width and height are drawn independently from [50, 250).
        obstacleData.width = UnityEngine.Random.Range(halfMinLength, halfMaxLength);
        obstacleData.height = UnityEngine.Random.Range(halfMinLength, halfMaxLength);

        return obstacleData;
    }

    /// <summary>
    /// Builds a polyline of 1–4 segments, each stored as a (length, angle) pair. Lengths fall in
    /// [100, 300); angles are whole numbers 0–359 because the int overload of Random.Range is used.
    /// </summary>
    LineObstacleData GenerateLineObstacleData()
    {
        LineObstacleData obstacleData = new LineObstacleData();
        obstacleData.type = Constant.OBSTACLE_TYPE_LINE; //非平直线
        int segment = UnityEngine.Random.Range(1, 5);
        var rawPoints = new List<SaveableVector2>(segment);
        for (int i = 0; i < segment; i++) {
            float length = UnityEngine.Random.Range(
                100f,
                300f); //[100, 300)
            float angle = UnityEngine.Random.Range(0, 360); //[0, 360)
            rawPoints.Add(new SaveableVector2(length, angle));
        }
        obstacleData.rawPoints = rawPoints;
        obstacleData.height = 10f;

        return obstacleData;
    }

    /// <summary>
    /// Builds a straight two-point obstacle from the origin, 200 long unless a positive maxLength
    /// is shorter. Its cost is ceil(length / PER_BIG_WHITE_OBSTACLE_LENGTH); for example, 200 at 30
    /// per unit costs 7. costs starts as a single entry holding the full total.
    /// </summary>
    public BigWhiteObstacleData GenerateBigWhiteObstacleData(float maxLength)
    {
        BigWhiteObstacleData obstacleData = new BigWhiteObstacleData();
        obstacleData.type = Constant.OBSTACLE_TYPE_BIGWHITE;

        var rawPoints = new List<SaveableVector2>(2);
        rawPoints.Add(SaveableVector2.ZERO);
        float length = 200f;
        if (maxLength > 0) {
            length = Mathf.Min(length, maxLength);
        }
        rawPoints.Add(new SaveableVector2(length, 0));
        obstacleData.rawPoints = rawPoints;
        obstacleData.height = 10f;

        int totalCost = Mathf.CeilToInt(length / Constant.PER_BIG_WHITE_OBSTACLE_LENGTH);
        obstacleData.totalCost = totalCost;
        var costs = new LinkedList<int>();
        costs.AddFirst(totalCost);
        obstacleData.costs = costs;

        return obstacleData;
    }

    /// <summary>
    /// Serializes the whole GameData.Instance object graph with BinaryFormatter, replacing any
    /// previous save at Constant.GetSavePath().
    /// </summary>
    void SaveGameData()
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(Constant.GetSavePath());
        bf.Serialize(file, GameData.Instance);
        file.Close();
    }

    /// <summary>
    /// Returns null when no save file exists or when the stream does not deserialize to a GameData.
    /// </summary>
    GameData LoadGameData()
    {
        string path = Constant.GetSavePath();
        if (File.Exists(path)) {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(path, FileMode.Open);
            GameData loadedGameData = bf.Deserialize(file) as GameData;
            file.Close();
            return loadedGameData;
        }
        Debug.Log("save file not exist");
        return null;
    }

    /// <summary>
    /// Checks only that the file exists, not that it loads.
    /// </summary>
    public bool HasSavedGameData()
    {
        string path = Constant.GetSavePath();
        return File.Exists(path);
    }
}

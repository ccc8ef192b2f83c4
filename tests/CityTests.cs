/*
 * xUnit scenarios that drive the whole game through a GameSession: game.Do calls UI handlers by
 * name and game.Screen reads the visible texts. NewGame signs in and walks the menu, difficulty
 * and start-button path, so the other classes can begin with a running city. The static Data
 * property reads the GameData singleton that the session fills. The tests cover saving and
 * loading, community and city-wide commands, hospital building, the next-day flow with its crowd
 * simulation, events, the end of the game and the HUD. Several of them end by asserting that
 * Player.Errors is empty.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class CityTests
{
    /// <summary>
    /// Shared by the other test classes; difficulty is the index of the DifficultyItem clicked, and
    /// seed is handed to the GameSession.
    /// </summary>
    internal static GameSession NewGame(int difficulty = 0, int seed = 1)
    {
        var game = new GameSession(seed: seed).SignIn();
        // Do runs each named handler in order; an index in brackets selects which active instance
        // receives the call.
        game.Do("MainMenu.HandleRestartButton", $"DifficultyItem[{difficulty}].HandleChooseDifficulty", "ChooseRolePanel.HandleStartButton");
        return game;
    }

    /// <summary>
    /// Reads the singleton, so it always reflects the game of the session currently running.
    /// </summary>
    private static GameData Data => GameData.Instance;

    [Fact]
    public void ANewGameGoesThroughDifficultyAndRoleAndShowsTheCityAndSavesIt()
    {
        using var game = new GameSession().SignIn();
        game.Do("MainMenu.HandleRestartButton");
        // Three difficulty entries with 16 info rows among them, and one line of the difficulty
        // info must be on screen.
        Assert.Equal(3, Player.FindActive(typeof(DifficultyItem)).Count);
        Assert.Equal(16, Player.FindActive(typeof(DifficultyInfoItem)).Count);
        Assert.Contains("contentText：病毒变异", game.Screen());

        // Choosing a difficulty moves on to the role panel, where only the first role starts
        // unlocked.
        game.Do("DifficultyItem[1].HandleChooseDifficulty");
        Assert.DoesNotContain("ChooseDifficultyPanel", game.Screen());
        var roles = Player.FindActive(typeof(RoleItem)).Cast<RoleItem>().ToList();
        Assert.False(roles[0].lockImage.activeSelf);
        Assert.True(roles[1].lockImage.activeSelf);
        Assert.True(roles[2].lockImage.activeSelf);

        // Selecting locked role 2 shows its name but masks its skill, and the start button refuses
        // the click; Do's output carries the not-clickable message.
        game.Do("RoleItem[2].OnToggleValueChanged true");
        Assert.Contains("ChooseRolePanel/nameText：王魔", game.Screen());
        Assert.Contains("SkillItem(Clone)/nameText：？？？", game.Screen());
        Assert.Contains("按钮不可点击", game.Do("ChooseRolePanel.HandleStartButton"));

        // Role 2 is unlocked by setting its PlayerPrefs flag; the change shows after going back,
        // choosing the difficulty again and reselecting the role.
        PlayerPrefs.SetInt(Constant.KEY_ROLE_LOCKED_PREFIX + 2, 1);
        game.Do("ChooseRolePanel.HandleReturnButton", "DifficultyItem[1].HandleChooseDifficulty", "RoleItem[2].OnToggleValueChanged true");
        Assert.Contains("SkillItem(Clone)/nameText：精准防控", game.Screen());
        game.Do("ChooseRolePanel.HandleStartButton");

        // Starting stores the chosen difficulty and role, lays out 10 to 14 communities, fills the
        // HUD with the starting money, goods and leftMcNum, and writes the save file.
        Assert.Equal(1, Data.difficulty);
        Assert.Equal(2, Data.roleId);
        Assert.InRange(Player.FindActive(typeof(CommunityIcon)).Count, 10, 14);
        string screen = game.Screen();
        Assert.Contains("GameUI/nameText：王魔", screen);
        Assert.Contains("GameUI/dayText：1", screen);
        Assert.Contains("GameUI/moneyText：2000万", screen);
        Assert.Contains("GameUI/goodsText：500,000", screen);
        Assert.Contains("GameUI/leftMcNumText：100", screen);
        Assert.True(File.Exists(Constant.GetSavePath()));
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void TheEasiestCityHasNoNegativeAsymptomaticCount()
    {
        using var game = NewGame(seed: 6);
        // With seed 6, every community's asymptomatic count must lie between 0 and 24.
        Assert.All(Data.communityDatas, c => Assert.InRange(c.asymptomaticNum, 0, 24));
    }

    [Fact]
    public void ContinueLoadsTheSavedCityOrSaysThereIsNoSave()
    {
        // A fresh session with no save only shows the no-save prompt.
        using (var game = new GameSession().SignIn())
        {
            game.Do("MainMenu.HandleContinueButton");
            Assert.Contains("LightPromptPanel/contentText：进度不存在", game.Screen());
        }
        string dataPath;
        int money, communities;
        using (var game = NewGame())
        {
            dataPath = game.DataPath;
            money = Data.money;
            communities = Data.communityDatas.Count;
            // Going home through the confirm dialog returns to the main menu; the values read
            // before this are compared after reloading.
            game.Do("GameUI.HandleHomeButton", "DialogPanel.HandleConfirm");
            Assert.Contains("MainMenu/stageButton", game.Screen());
        }
        // Same data path but a different seed: Continue must restore the saved communities and
        // money rather than lay out a new city.
        using (var game = new GameSession(dataPath, seed: 9).SignIn())
        {
            game.Do("MainMenu.HandleContinueButton");
            Assert.Equal(communities, Player.FindActive(typeof(CommunityIcon)).Count);
            Assert.Contains($"GameUI/moneyText：{money}万", game.Screen());
            Assert.DoesNotContain("MainMenu/stageButton", game.Screen());
        }
    }
}

public class CityCommandTests
{
    private static GameData Data => GameData.Instance;

    [Fact]
    public void TheCommunityPanelShowsStatisticsAndCarriesOutItsPolicies()
    {
        using var game = CityTests.NewGame();
        // The panel's title and total must show this first community.
        var community = Data.communityDatas[0];
        game.Do("CommunityIcon.HandleClickIcon");
        Assert.Contains("CommunityInfoPanel/titleText：1号小区", game.Screen());
        Assert.Contains($"CommunityInfoPanel/totalNumText：{community.totalNum:N0}", game.Screen());

        // Lockdown puts the community into LOCKING and disables its button; unlocking during
        // LOCKING leaves the state unchanged.
        game.Do("CommunityInfoPanel.HandleLockdownButton");
        Assert.Equal(CommunityData.LockState.LOCKING, community.lockState);
        Assert.False(CommunityInfoPanel.Instance.lockdownButton.interactable);
        Assert.Contains("按钮不可点击", game.Do("CommunityInfoPanel.HandleLockdownButton"));
        game.Do("CommunityInfoPanel.HandleUnlockdownButton");
        Assert.Equal(CommunityData.LockState.LOCKING, community.lockState);

        int mc = Data.leftMcNum;
        // An acid test spends GetMcNumForAcidTest(community) from leftMcNum.
        game.Do("CommunityInfoPanel.HandleAcidTestButton");
        Assert.True(community.acidTest);
        Assert.Equal(mc - GameUtils.GetMcNumForAcidTest(community), Data.leftMcNum);
        Assert.Contains("acidTestTipsText：政策已下达", game.Screen());

        int goods = Data.goods;
        // One grant costs totalNum goods, all of which go into grantGoods.
        game.Do("CommunityInfoPanel.HandleGrantButton");
        Assert.Equal(goods - community.totalNum, Data.goods);
        Assert.Equal(community.totalNum, community.grantGoods);
        Assert.Contains("LightPromptPanel/contentText：给当前小区发放了", game.Screen());

        // 300 positives exceed the hospital space. Declining to expand leads to the
        // partial-quarantine question, and confirming it quarantines 200, so the panel shows
        // 300-200.
        community.positiveNum = 300;
        // Next and then Prev come back to the same community before the quarantine button is
        // pressed.
        game.Do("CommunityInfoPanel.HandleNextButton", "CommunityInfoPanel.HandlePrevButton", "CommunityInfoPanel.HandleQuarantineButton");
        Assert.Contains("DialogPanel/text：方舱容量不足，是否前去扩建？", game.Screen());
        game.Do("DialogPanel.HandleCancel");
        Assert.Contains("DialogPanel/text：是否确认继续隔离？（只能隔离部分人群）", game.Screen());
        game.Do("DialogPanel.HandleConfirm");
        Assert.Equal(200, community.toQuarantinePositiveNum);
        Assert.Contains("homeQuarantineNumText：300-200", game.Screen());

        // The history panel lists 7 policy items. Prev from the first community wraps to the last
        // and Next wraps back, and changing community closes the history panel.
        game.Do("CommunityInfoPanel.HandlePolicyButton");
        Assert.True(CommunityInfoPanel.Instance.historyPolicyPanel.activeSelf);
        Assert.Equal(7, Player.FindActive(typeof(HistoryPolicyItem)).Count);
        game.Do("CommunityInfoPanel.HandlePrevButton");
        Assert.Contains($"CommunityInfoPanel/titleText：{Data.communityDatas.Count}号小区", game.Screen());
        game.Do("CommunityInfoPanel.HandleNextButton");
        Assert.Contains("CommunityInfoPanel/titleText：1号小区", game.Screen());
        Assert.False(CommunityInfoPanel.Instance.historyPolicyPanel.activeSelf);
        // Clicking outside the panel hides it.
        game.Do("CommunityInfoPanel.HandleClickHide");
        Assert.False(CommunityInfoPanel.Instance.IsShown());
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void CityWideOrdersReachEveryCommunityTheyApplyTo()
    {
        using var game = CityTests.NewGame();
        var communities = Data.communityDatas;
        // Opening the manage menu shows the sub-commands and the lockdown-all tip, which the first
        // lockdown-all removes.
        game.Do("GameUI.HandleManageButton");
        Assert.True(GameUI.Instance.subCmdPanel.activeSelf);
        Assert.True(GameUI.Instance.lockdownAllTips.activeSelf);

        // Lockdown-all locks every community and reports all of them as new. Unlock-all right
        // afterwards reports no change; as with a single community, LOCKING ones stay as they are.
        game.Do("GameManager.HandleLockdownAllButton", "DialogPanel.HandleConfirm");
        Assert.All(communities, c => Assert.Equal(CommunityData.LockState.LOCKING, c.lockState));
        Assert.Contains($"封闭管理的小区数量新增{communities.Count}个", game.Screen());
        Assert.False(GameUI.Instance.lockdownAllTips.activeSelf);
        game.Do("GameManager.HandleUnlockdownAllButton", "DialogPanel.HandleConfirm");
        Assert.Contains("解除封闭的小区数量无变化", game.Screen());

        // leftMcNum covers exactly one test: the city-wide test warns, and confirming tests only
        // one community and uses up leftMcNum.
        Data.leftMcNum = GameUtils.GetMcNumForAcidTest(communities[0]);
        game.Do("GameManager.HandleAcidTestAllButton");
        Assert.Contains("医护人员不足，无法开展全员核酸检测", game.Screen());
        game.Do("DialogPanel.HandleConfirm");
        Assert.Equal(1, communities.Count(c => c.acidTest));
        Assert.Equal(0, Data.leftMcNum);

        // Community 2 is unlocked, so the short press, which grants only to communities in
        // lockdown, must skip it.
        communities[1].lockState = CommunityData.LockState.UNLOCKED;
        int goods = Data.goods;
        // A press and release shorter than the long-press time counts as a click on the grant
        // button's UIMouseHandler.
        game.Do("UIMouseHandler.OnPointerDown", "UIMouseHandler.OnPointerUp");
        Assert.Contains("是否给<color=#FF8D1A><b>所有封闭管理小区</b></color>发放一日份的物资", game.Screen());
        game.Do("DialogPanel.HandleConfirm");
        Assert.Equal(0, communities[1].grantGoods);
        Assert.Equal(goods - communities.Where(c => c.InLockdown()).Sum(c => c.totalNum), Data.goods);

        // Holding for a second passes the 0.6 s long-press time: the highlight shows while held,
        // and the release asks about granting to every community.
        game.Do("UIMouseHandler.OnPointerDown", "wait 1");
        Assert.True(GameUI.Instance.grantButtonHighlight.activeSelf);
        game.Do("UIMouseHandler.OnPointerUp");
        Assert.False(GameUI.Instance.grantButtonHighlight.activeSelf);
        Assert.Contains("是否给<color=#FF8D1A><b>所有小区</b></color>发放一日份的物资", game.Screen());
        game.Do("DialogPanel.HandleConfirm");
        Assert.All(communities, c => Assert.True(c.grantGoods > 0));

        // Home-quarantine counts are set both per community and in the city totals. Quarantine-all
        // then moves 50 + 30 = 80, and a second call finds nobody at home.
        communities[0].positiveNum = 50;
        communities[2].foundAsymptomaticNum = 30;
        Data.epidemicData.positiveNum = 50;
        Data.epidemicData.foundAsymptomaticNum = 30;
        game.Do("GameManager.HandleQuarantineAllButton", "DialogPanel.HandleConfirm");
        Assert.Equal(50, communities[0].toQuarantinePositiveNum);
        Assert.Equal(30, communities[2].toQuarantineAsymptomaticNum);
        Assert.Equal(80, Data.epidemicData.toQuarantineNum);
        Assert.Contains("总共将80名居家隔离的感染者拉去方舱隔离", game.Screen());
        game.Do("GameManager.HandleQuarantineAllButton");
        Assert.Contains("无居家隔离人群", game.Screen());
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void AHospitalIsBuiltWhenMoneyAllowsAndOpensAfterItsDays()
    {
        using var game = CityTests.NewGame();
        // The hospital list starts with one idle hospital.
        game.Do("EpidemicExpressPanel.HandleInfoButton", "EpidemicInfoPanel.HandleHospitalButton");
        Assert.Contains("HospitalInfoItem(Clone)/nameText：1号方舱", game.Screen());
        Assert.Contains("HospitalInfoItem(Clone)/stateText：空闲", game.Screen());

        // Of the three build options, the second cannot be afforded. The first costs 1000 of the
        // 2000 starting money and takes 4 days, and another build is refused while it is under
        // way.
        game.Do("HospitalPanel.HandleBuildButton");
        Assert.Equal(3, Player.FindActive(typeof(BuildHospitalItem)).Count);
        Assert.Contains("按钮不可点击", game.Do("BuildHospitalItem[2].HandleBuildButton"));
        game.Do("BuildHospitalItem[1].HandleBuildButton");
        Assert.Equal(1000, Data.money);
        Assert.Contains("LightPromptPanel/contentText：开始建造方舱", game.Screen());
        Assert.Contains("HospitalInfoItem(Clone)/stateText：建造中\\n（剩余4天）", game.Screen());
        game.Do("HospitalPanel.HandleClickHide", "GameManager.HandleBuildHospitalButton");
        Assert.Contains("当前有方舱正在建造中", game.Screen());

        // Clearing the event configs keeps random events away, so the hospital-completion event is
        // the one shown. One speed click selects the five-day jump, which covers the 4-day build;
        // afterwards no hospital is being built and the left capacity is 1200.
        Data.eventConfigDatas.Clear();
        game.Do("GameUI.HandleSpeedButton", "GameManager.HandleNextDayButton", "DialogPanel.HandleConfirm", "wait 12");
        game.Do("EpidemicInfoPanel.HandleClickHide", "EpidemicDistributionPanel.HandleClickHide");
        Assert.Contains("EventPanel/titleText：方舱落成", game.Screen());
        Assert.Contains("经过4个昼夜的努力拼搏，<color=#FFD700>2号方舱</color>终于落成并投入使用。", game.Screen());
        Assert.Null(Data.buildingHospitalData);
        Assert.Equal(1200, Data.GetHospitalLeftCapacity());
    }
}

public class CityDayTests
{
    private static GameData Data => GameData.Instance;

    // clicks through the events the guide shows, choosing the first option of an event with choices
    private static void ConfirmEvents(GameSession game)
    {
        while (EventPanel.Instance.IsShown())
        {
            // Each click may bring up the next queued event, so the loop runs until the panel
            // closes; events without a confirm button are answered with HandleChoose2Button.
            game.Do(EventPanel.Instance.confirmButton.gameObject.activeSelf ? "EventPanel.HandleConfirmButton" : "EventPanel.HandleChoose2Button");
        }
    }

    [Fact]
    public void ANextDayRunsTheCrowdFlowThenTheDayAndTheGuideAndSaves()
    {
        using var game = CityTests.NewGame(difficulty: 1);
        // The first next-day asks for confirmation. The crowd-flow simulation then runs with
        // GameUI hidden and resident icons on the map.
        game.Do("GameManager.HandleNextDayButton");
        Assert.Contains("DialogPanel/text：是否确定进入第二天？", game.Screen());
        game.Do("DialogPanel.HandleConfirm", "wait 1");
        Assert.Equal(Constant.OPERATION_MODE_STREAM, DataBinder.Instance.OperationMode);
        Assert.False(GameUI.Instance.gameObject.activeSelf);
        Assert.NotEmpty(Player.FindActive(typeof(ResidentIcon)));

        // After 20 s the flow ends: it reports the contacts between communities, removes the
        // residents and brings GameUI back.
        game.Do("wait 20");
        Assert.Contains("DialogPanel/text：今日不同小区人群的接触人次为", game.Screen());
        Assert.True(Data.streamNum > 0);
        Assert.Empty(Player.FindActive(typeof(ResidentIcon)));
        Assert.True(GameUI.Instance.gameObject.activeSelf);

        // Data.day is already 1 while the next-day animation plays, and the HUD shows day 2 only
        // after it. The epidemic panels and the guide's events must then be dismissed.
        game.Do("DialogPanel.HandleConfirm");
        Assert.True(NextDayAnimation.Instance.IsShown());
        Assert.Equal(1, Data.day);
        game.Do("wait 3");
        Assert.Contains("GameUI/dayText：2", game.Screen());
        Assert.Contains("EpidemicInfoPanel/tipsText：点击空白区域继续", game.Screen());
        game.Do("EpidemicInfoPanel.HandleClickHide", "EpidemicDistributionPanel.HandleClickHide");
        ConfirmEvents(game);
        // Guide mode ends after these events, and the day has been saved, so ContinueGame reloads
        // day 1.
        Assert.False(DataBinder.Instance.guideMode);
        Assert.Equal(1, GameManager.Instance.ContinueGame() ? GameData.Instance.day : -1);
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void AContactPassesTheInfectionOnceBetweenResidentsOfTwoCommunities()
    {
        using var game = CityTests.NewGame();
        // One resident each from communities 1 and 2; the 0.5 passed for community 1 reappears as
        // the factor in the expected increase.
        ResidentsPanel.Instance.GenerateResidents(1, 1, 0, 0, 0.5f, 0);
        ResidentsPanel.Instance.GenerateResidents(2, 1, 0, 0, 0, 0);
        game.Do("wait 0.02");
        var residents = Player.FindActive(typeof(ResidentIcon)).Cast<ResidentIcon>().OrderBy(r => r.GetCommunityId()).ToList();
        // Placing the second resident on the first makes them meet; the infection passes one way
        // only, and the contact is counted once.
        residents[1].transform.position = residents[0].transform.position;
        game.Do("wait 0.02");
        float reproNum = Data.virusData.GetReproNumInStreamMode();
        // Compared to five decimal places.
        Assert.Equal(0.5f * reproNum, residents[1].GetInfectionRateIncrease(), 5);
        Assert.Equal(0, residents[0].GetInfectionRateIncrease());
        Assert.Equal(1, Data.streamNum);
    }

    [Fact]
    public void FastForwardSkipsTheCrowdFlowForFiveOrTenDays()
    {
        using var game = CityTests.NewGame(difficulty: 1);
        // locked down with good morale, nobody walks between communities for the first days
        game.Do("GameManager.HandleLockdownAllButton", "DialogPanel.HandleConfirm", "GameUI.HandleSpeedButton");
        // One speed click switches the next-day button to the five-day jump, whose dialog warns
        // that obstacles are cleared and the crowd flow is skipped, so no residents appear.
        Assert.True(GameUI.Instance.fiveDayIcon.activeSelf);
        game.Do("GameManager.HandleNextDayButton");
        Assert.Contains("是否确定快进到五天后？将清除设置的障碍物并跳过人群流动模拟", game.Screen());
        game.Do("DialogPanel.HandleConfirm", "wait 0.5");
        Assert.Empty(Player.FindActive(typeof(ResidentIcon)));
        game.Do("wait 5");
        Assert.Equal(5, Data.day);
        Assert.Equal(5, Data.GetObstacleDataCount());
        game.Do("EpidemicInfoPanel.HandleClickHide", "EpidemicDistributionPanel.HandleClickHide");
        ConfirmEvents(game);

        // A second click picks the ten-day jump.
        game.Do("GameUI.HandleSpeedButton", "GameManager.HandleNextDayButton");
        Assert.Contains("是否确定快进到十天后？", game.Screen());
        game.Do("DialogPanel.HandleConfirm", "wait 0.5");
        Assert.Empty(Player.FindActive(typeof(ResidentIcon)));
        game.Do("wait 8");
        // ten days, unless the epidemic ends the game first (without the crowd flow, goods run out and it spreads fast)
        Assert.True(Data.day == 15 || (Data.day > 5 && Data.result != 0));
        Assert.Equal(10, Data.GetObstacleDataCount());
        // A third click returns to the plain next day, so the button cycles through three modes.
        game.Do("GameUI.HandleSpeedButton");
        Assert.True(GameUI.Instance.nextDayIcon.activeSelf);
    }

    [Fact]
    public void EventsWithChoicesAreShownInTheGuideAndCarryOutTheChosenOption()
    {
        using var game = CityTests.NewGame(difficulty: 1);
        Data.eventConfigDatas.Clear();
        // The injected events follow CommunityEventData's args layouts: ask-for-goods holds only
        // the morale gain, and sell-goods holds goods 5000, money 51 and morale 5.
        var askForGoods = new CommunityEventData { id = EventData.ID_ASK_FOR_GOODS, communityData = Data.communityDatas[0], args = new object[] { 5 } };
        var sellGoods = new CommunityEventData { id = EventData.ID_SELL_GOODS, communityData = Data.communityDatas[1], args = new object[] { 5000, 51, 5 } };
        Data.AddEventData(askForGoods);
        Data.AddEventData(sellGoods);
        // After the five-day jump both events come up in the guide, ask-for-goods first.
        game.Do("GameManager.HandleLockdownAllButton", "DialogPanel.HandleConfirm", "GameUI.HandleSpeedButton", "GameManager.HandleNextDayButton", "DialogPanel.HandleConfirm", "wait 5");
        game.Do("EpidemicInfoPanel.HandleClickHide", "EpidemicDistributionPanel.HandleClickHide");

        Assert.Contains("EventPanel/titleText：索要物资", game.Screen());
        // Ask-for-goods has two options, so neither the confirm button nor the third choice shows;
        // option 1 grants one day's goods.
        Assert.False(EventPanel.Instance.confirmButton.gameObject.activeSelf);
        Assert.False(EventPanel.Instance.choose3Button.gameObject.activeSelf);
        int goods = Data.goods;
        game.Do("EventPanel.HandleChoose1Button");
        Assert.Equal(goods - Data.communityDatas[0].totalNum, Data.goods);
        Assert.Contains("LightPromptPanel/contentText：给1号小区发放了", game.Screen());

        Assert.Contains("EventPanel/titleText：倒卖物资", game.Screen());
        Assert.True(EventPanel.Instance.choose3Button.gameObject.activeSelf);
        // Asking for more always brings the follow-up, win or lose, and confirming it closes the
        // guide.
        game.Do("EventPanel.HandleChoose2Button");
        Assert.Contains("EventPanel/titleText：倒卖物资（续）", game.Screen());
        game.Do("EventPanel.HandleConfirmButton");
        Assert.False(EventPanel.Instance.IsShown());
        Assert.False(DataBinder.Instance.guideMode);
    }

    [Fact]
    public void TheEndOfTheEpidemicShowsTheResultAndItsStatisticsThenTheMenu()
    {
        using var game = CityTests.NewGame();
        Data.eventConfigDatas.Clear();
        // Clearing every asymptomatic case and the daily records leaves no infection, so the first
        // day ends in perfect victory.
        foreach (var community in Data.communityDatas)
        {
            community.healthyNum += community.asymptomaticNum;
            community.asymptomaticNum = 0;
            community.dailyEpidemicDatas.Clear();
        }
        game.Do("GameUI.HandleSpeedButton", "GameManager.HandleNextDayButton", "DialogPanel.HandleConfirm", "wait 3");
        Assert.Equal(1, Data.day);
        Assert.Equal(Constant.RESULT_PERFECT_VICTORY, Data.result);
        game.Do("EpidemicInfoPanel.HandleClickHide", "EpidemicDistributionPanel.HandleClickHide");
        // The result animation gives way to the result panel after about 2.2 s.
        Assert.True(ReachResultAnimation.Instance.IsShown());
        game.Do("wait 2.2");
        Assert.True(ResultPanel.Instance.IsShown());
        game.Do("wait 3");
        string screen = game.Screen();
        Assert.Contains("ResultConditionItem(Clone)/contentText：累计死亡 0", screen);
        Assert.Contains("ResultPanel/tipsText", screen);

        // Continue shows the statistics. The days ArtFont names each child after its character, so
        // joining the names reads back the value set on it. A second continue returns to the menu.
        game.Do("ResultPanel.HandleClickContinue");
        Assert.Contains("statPanels/totalNumText", game.Screen());
        Assert.Equal("lj2t", string.Concat(ResultPanel.Instance.daysArtFont.GetComponentsInChildren<UnityEngine.UI.Image>().Select(i => i.name)));
        game.Do("wait 1.2", "ResultPanel.HandleClickContinue");
        Assert.False(ResultPanel.Instance.IsShown());
        Assert.Contains("MainMenu/stageButton", game.Screen());
    }

    [Fact]
    public void TheHudShowsTheEpidemicTipsAndTheAddMoneyAd()
    {
        using var game = CityTests.NewGame();
        game.Do("EpidemicExpressPanel.HandleInfoButton");
        Assert.Contains("EpidemicInfoPanel/tipsText：点击空白区域关闭", game.Screen());
        game.Do("EpidemicInfoPanel.HandleDistributionButton");
        Assert.Equal(Data.communityDatas.Count, Player.FindActive(typeof(EpidemicDistributionItem)).Count);
        game.Do("EpidemicDistributionPanel.HandleClickHide");
        Assert.False(EpidemicDistributionPanel.Instance.IsShown());

        // The mouse command sets the pointer position, and the tip content is placed there.
        game.Do("mouse 120 1000", "GameUI.HandleClickMoneyIcon");
        Assert.Contains("TipsPanel/contentTransform", "TipsPanel/" + TipsPanel.Instance.contentTransform.name);
        Assert.Contains("TipsPanel/contentText：资金", game.Screen());
        Assert.Equal(new Vector2(120, 1000), (Vector2)TipsPanel.Instance.contentTransform.position);
        game.Do("TipsPanel.HandleClickHide", "GameUI.HandleClickGoodsIcon");
        Assert.Contains("TipsPanel/contentText：物资", game.Screen());

        // The ad manager loads no ad until MakeAdAvailable is called, so the first try shows the
        // load-failure dialog and the second adds 1000 to money.
        game.Do("GameUI.HandleAddMoneyButton", "DialogPanel.HandleConfirm");
        Assert.Contains("DialogPanel/text：广告加载失败，请稍后再试", game.Screen());
        game.Do("DialogPanel.HandleConfirm");
        AdManager.Instance.MakeAdAvailable();
        int money = Data.money;
        game.Do("GameUI.HandleAddMoneyButton", "DialogPanel.HandleConfirm");
        Assert.Equal(money + 1000, Data.money);
        Assert.Contains($"GameUI/moneyText：{money + 1000}万", game.Screen());
        Assert.Contains("LightPromptPanel/contentText：资金+1,000万", game.Screen());
    }
}

/*
 * Checks the game's shared foundations by driving a fresh GameSession through console lines and
 * reading its printed screen. The dialog tests record whether a panel is still shown when its
 * callback runs, and a skippable confirmation is tested by calling it again after its toggle is
 * turned on. The crowd-flow test runs a stage until its timer ends, and runs a city day until the
 * debug button ends it. The last test loads every stage id from 1 to MAX_STAGE_ID and checks each
 * config's community and obstacle lists.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class FoundationTests
{
    [Fact]
    public void APanelHidesAndClearsBeforeItsCallbackAndHidingItAgainDoesNothing()
    {
        using var game = new GameSession().SignIn();
        var calls = new List<(DialogPanel.ButtonType, bool)>();
        // The callback records IsShown at the moment it runs, so the recorded false below shows
        // that the panel hid before calling back.
        DialogPanel.Instance.Confirm("确定？", type => calls.Add((type, DialogPanel.Instance.IsShown())));
        // Screen lines read as panel path, then a full-width colon, then the text. Confirm adds a
        // cancel button, and the Alert below has none.
        Assert.Contains("DialogPanel/text：确定？", game.Screen());
        Assert.Contains("DialogPanel/cancelButton", game.Screen());
        game.Do("DialogPanel.HandleConfirm");
        Assert.Equal(new[] { (DialogPanel.ButtonType.CONFIRM, false) }, calls);

        DialogPanel.Instance.Alert("提示", type => calls.Add((type, DialogPanel.Instance.IsShown())));
        Assert.DoesNotContain("DialogPanel/cancelButton", game.Screen());
        game.Do("DialogPanel.HandleConfirm");
        // The second entry shows that an Alert's callback also runs when its only button is
        // pressed.
        Assert.Equal(2, calls.Count);

        int hidden = 0;
        // Hiding a panel that was never shown must not run the given callback.
        BuildHospitalPanel.Instance.Hide(() => hidden++);
        Assert.Equal(0, hidden);

        // the guide goes on once when an event is closed, not again when it is hidden again
        int guided = 0;
        DataBinder.Instance.OnContinueGuide += () => guided++;
        DataBinder.Instance.guideMode = true;
        // The event id and its argument only serve to open an event while guide mode is on.
        EventPanel.Instance.Show(new EventData { id = EventData.ID_TAX_INCOME, args = new object[] { 2000 } });
        game.Do("EventPanel.HandleClickHide");
        EventPanel.Instance.Hide();
        Assert.Equal(1, guided);
    }

    [Fact]
    public void ASkippableConfirmationIsSkippedOnceTheToggleIsOn()
    {
        using var game = new GameSession().SignIn();
        int confirmed = 0;
        // The key groups the confirmations that the toggle silences, and the last string is the
        // label the toggle shows.
        DialogPanel.Instance.ConfirmSkippable("是否确定进入第二天？", Constant.CONFIRM_KEY_NEXTDAY, "本轮不再提示", type => confirmed++);
        Assert.Contains("skipToggle/skipText：本轮不再提示", game.Screen());
        // With the toggle on, pressing cancel still runs the callback once.
        game.Do("DialogPanel.OnToggleValueChanged true", "DialogPanel.HandleCancel");
        Assert.Equal(1, confirmed);
        // This callback adds 10 only for CONFIRM. The total of 1 + 10 = 11 with no panel shown
        // means the second call answered CONFIRM at once.
        DialogPanel.Instance.ConfirmSkippable("是否确定进入第二天？", Constant.CONFIRM_KEY_NEXTDAY, "本轮不再提示", type => confirmed += type == DialogPanel.ButtonType.CONFIRM ? 10 : 0);
        Assert.False(DialogPanel.Instance.IsShown());
        Assert.Equal(11, confirmed);
    }

    [Fact]
    public void TheCrowdFlowEndsByStoppingResidentsThenEndingTheStageOrTheDay()
    {
        using (var game = new GameSession().SignIn())
        {
            // Outside a running stage, the stream UI switches itself off within a tenth of a
            // second.
            StreamModeUI.Instance.Start();
            game.Do("wait 0.1");
            Assert.False(StreamModeUI.Instance.gameObject.activeSelf);

            // The timer text reads 19 after one waited second. Waiting the full STREAM_MODE_TIME
            // then ends the flow.
            game.Do("MainMenu.HandleStageButton", "StageItem.HandleClick", "StageManager.HandleStartButton", "wait 1");
            Assert.Contains("StreamModeUI/timeText：19", game.Screen());
            game.Do($"wait {StreamModeUI.STREAM_MODE_TIME}");
            var residents = Player.FindActive(typeof(ResidentIcon)).Cast<ResidentIcon>().ToList();
            Assert.NotEmpty(residents);
            // Residents remain active with zero velocity: they are stopped in place, not removed,
            // before the result panel opens.
            Assert.All(residents, r => Assert.Equal(Vector2.zero, r.rb.velocity));
            Assert.False(StreamModeUI.Instance.gameObject.activeSelf);
            Assert.Contains("StageResultPanel/titleText", game.Screen());
        }
        using (var game = CityTests.NewGame())
        {
            // After the next day is confirmed, the debug button ends the flow at once. Residents
            // are gone, the mode is back to normal, a contact summary dialog is up and day still
            // reads 0.
            game.Do("GameManager.HandleNextDayButton", "DialogPanel.HandleConfirm", "wait 1", "EditorDebug.HandleDebugButton");
            Assert.Equal(Constant.OPERATION_MODE_NORMAL, DataBinder.Instance.OperationMode);
            Assert.Empty(Player.FindActive(typeof(ResidentIcon)));
            Assert.Contains("DialogPanel/text：今日不同小区人群的接触人次为", game.Screen());
            Assert.Equal(0, GameData.Instance.day);
        }
    }

    [Fact]
    public void EveryShippedStageLoadsWithItsCommunitiesInOrderAndItsObstacles()
    {
        using var game = new GameSession();
        // The bound is inclusive, so MAX_STAGE_ID itself must load.
        for (int stageId = 1; stageId <= Constant.MAX_STAGE_ID; stageId++)
        {
            StageConfigData config = StageConfigs.Instance.GetStageConfigData(stageId);
            Assert.Equal(stageId, config.id);
            // Community ids must run 1, 2, … n in list order, with no gaps or duplicates.
            Assert.Equal(Enumerable.Range(1, config.communityDatas.Count), config.communityDatas.Select(c => c.id));
            Assert.All(config.communityDatas, c => Assert.True(c.row < config.rows && c.column < config.columns && c.normalNum > 0));
            // Each stage config carries exactly as many obstacle entries as communities.
            Assert.Equal(config.communityDatas.Count, config.obstacleDatas.Count);
            Assert.True(config.targetNum > 0 && config.bigWhiteNum >= Constant.GetMinBigWhiteNum());
        }
        // One past the last id must give null rather than throw.
        Assert.Null(StageConfigs.Instance.GetStageConfigData(Constant.MAX_STAGE_ID + 1));
    }
}

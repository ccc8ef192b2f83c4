/*
 * Drives a signed-in GameSession through scripted UI handler calls, mouse positions and simulated
 * waits, then checks active scene objects, screen text and saved stage progress. Most tests start
 * from StartStageOne, and PlaceStoreObstacle replays the store drag-and-drop sequence that puts
 * one obstacle on the board. The singletons StageSaveData, StageData, DataBinder and
 * StageResultPanel are read directly after the steps, so each assertion depends on the Do calls
 * made before it. Persistence is checked by passing one session's DataPath to a new session.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StageTests
{
    // stage 1: community 1 at (350, 350) with its gate on the right, community 2 at (650, 350) with its gate on the left
    internal static void PlaceStoreObstacle(GameSession game, int item, float x, float y)
    {
        // The steps run in this order: open the store, pick preview item `item`, press at screen
        // centre (960, 540), begin the drag, move to (x, y), drag, end the drag, confirm, then
        // hide the store. For example, x=424 lies 74 px right of community 1 at x=350.
        game.Do("GameManager.HandleObstacleButton", $"ObstaclePreviewItem[{item}].HandleClickIcon",
            "mouse 960 540", "SetObstaclePanel.OnBeginDrag", $"mouse {x} {y}", "SetObstaclePanel.OnDrag", "SetObstaclePanel.OnEndDrag",
            "SetObstaclePanel.HandleConfirmButton", "ObstacleStorePanel.HandleClickHide");
    }

    /// <summary>
    /// A non-null dataPath reuses saved progress, and seed defaults to 1.
    /// </summary>
    private static GameSession StartStageOne(string dataPath = null, int seed = 1)
    {
        var game = new GameSession(dataPath, seed).SignIn();
        // The StageItem handler is called without an index, and the tests then treat the running
        // stage as stage one.
        game.Do("MainMenu.HandleStageButton", "StageItem.HandleClick");
        return game;
    }

    [Fact]
    public void StageListLocksStagesBeyondProgressMarksPlayedOnesAndShowsTipsOutsideNormalMode()
    {
        using var game = new GameSession().SignIn();
        // With saved progress 3, items at indexes 0 to 3 are clickable and index 4 onward is
        // locked. Indexes below 3 show the done image, while index 3 is open but not done.
        StageSaveData.Instance.stageId = 3;
        StageSaveData.Instance.reverseStageId = 1;
        game.Do("MainMenu.HandleStageButton");
        var items = Player.FindActive(typeof(StageItem)).Cast<StageItem>().ToList();
        Assert.Equal(20, items.Count);
        Assert.True(items[3].button.interactable);
        Assert.False(items[4].button.interactable);
        Assert.True(items[2].doneImage.activeSelf);
        Assert.False(items[3].doneImage.activeSelf);
        Assert.DoesNotContain("tipsButton", game.Screen());
        // Clicking a locked item returns a message instead of opening the stage.
        Assert.Contains("按钮不可点击", game.Do("StageItem[4].HandleClick"));

        // In the reverse list, reverseStageId 1 unlocks only indexes 0 and 1, and a tips button is
        // available there, unlike in the normal list.
        game.Do("ChooseStagePanel.HandleReturnButton", "MainMenu.HandleReverseStageButton");
        items = Player.FindActive(typeof(StageItem)).Cast<StageItem>().ToList();
        Assert.True(items[1].button.interactable);
        Assert.False(items[2].button.interactable);
        Assert.True(items[0].doneImage.activeSelf);
        game.Do("ChooseStagePanel.HandleTipsButton");
        Assert.Contains("TipsPanel/contentText：1、设置障碍物使不同颜色小球的接触次数达到目标值", game.Screen());
    }

    [Fact]
    public void StageOneIsClearedWithItsObstaclesAndTheClearIsSavedAndReadByANewStart()
    {
        string dataPath;
        using (var game = StartStageOne())
        {
            dataPath = game.DataPath;
            Assert.Equal(2, Player.FindActive(typeof(CommunityIcon)).Count);
            Assert.Equal(2, Player.FindActive(typeof(ResidentPreviewItem)).Count);
            // The two obstacles at x=424 and x=576 sit between community 1's right-side gate and
            // community 2's left-side gate.
            PlaceStoreObstacle(game, 1, 424, 350);
            PlaceStoreObstacle(game, 1, 576, 350);
            Assert.Equal(2, Player.FindActive(typeof(ObstacleView)).Count);

            // Three seconds in, 22 residents are active and the contact count still reads 0.
            // Eighteen more seconds, 21 in total, is enough for the result panel to appear.
            game.Do("StageManager.HandleStartButton", "wait 3");
            Assert.Equal(22, Player.FindActive(typeof(ResidentIcon)).Count);
            Assert.Contains("StreamModeUI/streamNumText：0", game.Screen());
            game.Do("wait 18");
            string screen = game.Screen();
            Assert.Contains("StageResultPanel/titleText：挑战成功", screen);
            Assert.Contains("接触次数：0", screen);
            Assert.True(StageResultPanel.Instance.firstImage.activeSelf);
            // This first clear sets the saved progress to 1 and shows firstImage.
            Assert.Equal(1, StageSaveData.Instance.stageId);
            Assert.Empty(Player.Errors);
        }
        // A new session on the same DataPath loads stageId 1, so index 1 is unlocked and index 0
        // is marked done.
        using (var game = new GameSession(dataPath).SignIn())
        {
            Assert.Equal(1, StageSaveData.Instance.stageId);
            game.Do("MainMenu.HandleStageButton");
            var items = Player.FindActive(typeof(StageItem)).Cast<StageItem>().ToList();
            Assert.True(items[1].button.interactable);
            Assert.True(items[0].doneImage.activeSelf);
        }
    }

    [Fact]
    public void StageOneWithoutObstaclesFailsWithContacts()
    {
        using var game = StartStageOne();
        // Without obstacles, contacts are counted (streamNum > 0), the next button stays hidden,
        // and progress stays at 0.
        game.Do("StageManager.HandleStartButton", "wait 21");
        Assert.Contains("StageResultPanel/titleText：挑战失败", game.Screen());
        Assert.True(StageData.Instance.streamNum > 0);
        Assert.False(StageResultPanel.Instance.nextButton.activeSelf);
        Assert.Equal(0, StageSaveData.Instance.stageId);
    }

    [Fact]
    public void RetryKeepsThePlacedObstaclesNextStartsTheNextStageAndReturnGoesBackToTheList()
    {
        using var game = StartStageOne();
        PlaceStoreObstacle(game, 1, 424, 350);
        // The debug button followed by a 1-second wait brings up the result panel, so its buttons
        // can be used.
        game.Do("StageManager.HandleStartButton", "EditorDebug.HandleDebugButton", "wait 1");
        // Retry removes every resident but keeps the one placed obstacle, and it returns the
        // operation mode to normal.
        game.Do("StageResultPanel.HandleRetryButton");
        Assert.Empty(Player.FindActive(typeof(ResidentIcon)));
        Assert.Single(Player.FindActive(typeof(ObstacleView)));
        Assert.Equal(Constant.OPERATION_MODE_NORMAL, DataBinder.Instance.OperationMode);

        PlaceStoreObstacle(game, 1, 576, 350);
        game.Do("StageManager.HandleStartButton", "wait 21");
        Assert.Contains("挑战成功", game.Screen());
        // Next loads stage id 2 with no residents or obstacles carried over.
        game.Do("StageResultPanel.HandleNextButton", "wait 0.1");
        Assert.Equal(2, StageData.Instance.id);
        Assert.Empty(Player.FindActive(typeof(ResidentIcon)));
        Assert.Empty(Player.FindActive(typeof(ObstacleView)));

        // Return goes back to ChooseStagePanel, and no residents remain active.
        game.Do("StageManager.HandleStartButton", "EditorDebug.HandleDebugButton", "wait 1", "StageResultPanel.HandleReturnButton");
        Assert.Contains("ChooseStagePanel", game.Screen());
        Assert.Empty(Player.FindActive(typeof(ResidentIcon)));
    }

    [Fact]
    public void TheStoreAdButtonSaysNoAdCouldBeLoadedAndAnAdObstacleReplacesThePreviousOne()
    {
        using var game = StartStageOne();
        // With no ad available, confirming shows a load-failure dialog and the stage keeps its 2
        // obstacle datas.
        game.Do("GameManager.HandleObstacleButton", "ObstacleStorePanel.HandleAddButton", "DialogPanel.HandleConfirm");
        Assert.Contains("DialogPanel/text：广告加载失败，请稍后再试", game.Screen());
        game.Do("DialogPanel.HandleConfirm");
        Assert.Equal(2, StageData.Instance.obstacleDatas.Count);

        // Once an ad is available, the obstacle it grants is flagged ad, stored as the only saved
        // ad obstacle and added to the stage, which brings the total to 3. The active preview
        // count minus 1 also equals 3.
        AdManager.Instance.MakeAdAvailable();
        game.Do("ObstacleStorePanel.HandleAddButton", "DialogPanel.HandleConfirm");
        Assert.Contains("DialogPanel/text：获得新的障碍物", game.Screen());
        game.Do("DialogPanel.HandleConfirm");
        var first = StageSaveData.Instance.adObstacleDatas.Single();
        Assert.True(first.ad);
        Assert.Contains(first, StageData.Instance.obstacleDatas);
        Assert.Equal(3, Player.FindActive(typeof(ObstaclePreviewItem)).Count - 1);

        // A second ad first asks for confirmation. After two confirms, the new obstacle replaces
        // the first one instead of being added, so the count stays 3 and the reloaded save data
        // reports 1 ad obstacle.
        game.Do("ObstacleStorePanel.HandleAddButton");
        Assert.Contains("继续观看广告将替换之前获得的障碍物", game.Screen());
        game.Do("DialogPanel.HandleConfirm", "DialogPanel.HandleConfirm");
        var second = StageSaveData.Instance.adObstacleDatas.Single();
        Assert.NotSame(first, second);
        Assert.DoesNotContain(first, StageData.Instance.obstacleDatas);
        Assert.Equal(3, StageData.Instance.obstacleDatas.Count);
        Assert.Equal(1, StageManager.Instance.LoadStageSaveData().GetAdObstacleCount());
    }

    [Fact]
    public void TheSpeedButtonMakesTheFlowRunFaster()
    {
        using var game = StartStageOne();
        // The speed button sets the speed to 2, sets Time.timeScale to 2 and stores the value in
        // PlayerPrefs. After the 10.5-second wait, the result text is shown and timeScale is back
        // at 1.
        game.Do("StageManager.HandleStartButton", "StreamModeUI.HandleSpeedButton");
        Assert.Equal(2, DataBinder.Instance.streamModeSpeed);
        Assert.Equal(2f, Time.timeScale);
        Assert.Equal(2, PlayerPrefs.GetInt(Constant.KEY_STREAM_MODE_SPEED));
        game.Do("wait 10.5");
        Assert.Contains("挑战", game.Screen());
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void ClearingTheLastSpeedStageRaisesTheSpeed()
    {
        using var game = new GameSession().SignIn();
        // Progress 20 and current speed-mode stage 19 make index 19 the last speed stage at speed
        // 2. Clearing it raises GetSpeed to 3 and records 20 under key 2 in speedStageDict.
        StageSaveData.Instance.stageId = 20;
        StageSaveData.Instance.SetCurrentStageId(Constant.STAGE_MODE_SPEED, 19);
        game.Do("MainMenu.HandleSpeedStageButton");
        Assert.True(ChooseStagePanel.Instance.speedBgImage.activeSelf);
        Assert.Contains("ChooseStagePanel/speedText：2", game.Screen());
        game.Do("StageItem[19].HandleClick");
        Assert.Equal(2, StageData.Instance.speed);
        game.Do("StageManager.HandleStartButton", "EditorDebug.HandleDebugButton", "wait 1");
        Assert.Contains("挑战成功", game.Screen());
        Assert.Equal(3, StageSaveData.Instance.GetSpeed());
        Assert.Equal(20, StageSaveData.Instance.speedStageDict[2]);
    }
}

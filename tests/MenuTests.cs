/*
 * Checks the main menu's start-up and account flows through fresh GameSessions. The consent panel
 * appears only on a first start, and the answer is stored in PlayerPrefs, so a second session on
 * the same data folder skips it. Refusing consent requests a quit. Logout and login swap the stage
 * buttons, and speed stages unlock once StageSaveData.stageId reaches 10. Ending a scene must
 * unhook every delegate field on DataBinder, and the editor debug buttons end a stage and log
 * obstacle and community data as text.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void FirstStartAsksForConsentThenSignsInAndLaterStartsGoStraightToTheMenu()
    {
        // The folder is kept so that the second session reuses it, and with it the stored consent.
        string dataPath;
        using (var game = new GameSession())
        {
            dataPath = game.DataPath;
            // The consent panel is not up after half a second. It is up by two seconds in all.
            game.Do("wait 0.5");
            Assert.DoesNotContain("UserPolicyPanel", game.Screen());
            game.Do("wait 1.5");
            Assert.Contains("UserPolicyPanel/contentText：欢迎", game.Screen());
            Assert.DoesNotContain("MainMenu/stageButton", game.Screen());

            game.Do("UserPolicyPanel.HandleAgreeButton", "wait 1");
            string screen = game.Screen();
            Assert.DoesNotContain("UserPolicyPanel", screen);
            // The bracketed name is the console handler that presses this button.
            Assert.Contains("MainMenu/stageButton [MainMenu.HandleStageButton] 可点击", screen);
            Assert.Contains("MainMenu/speedStageButton", screen);
            Assert.Contains("MainMenu/logoutButton", screen);
            Assert.DoesNotContain("MainMenu/loginButton", screen);
            Assert.Equal(1, PlayerPrefs.GetInt(Constant.KEY_AGREE_USER_PRIVACY));
        }
        using (var game = new GameSession(dataPath))
        {
            // With consent already stored, the menu is up after only a tenth of a second, and the
            // consent panel never shows in the next two.
            game.Do("wait 0.1");
            Assert.Contains("MainMenu/stageButton", game.Screen());
            game.Do("wait 2");
            Assert.DoesNotContain("UserPolicyPanel", game.Screen());
            Assert.Empty(Player.Errors);
        }
    }

    [Fact]
    public void TheEndedSceneLeavesNoHandlerOnTheDataBinder()
    {
        using var game = new GameSession().SignIn();
        game.Do("MainMenu.HandleRestartButton", "DifficultyItem[0].HandleChooseDifficulty");
        // Player.Reset ends the scene. After it, every non-public delegate field of DataBinder
        // must be null, so each scene object has to unsubscribe when it ends. The failing field's
        // name is reported.
        Player.Reset();
        foreach (var field in typeof(DataBinder).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
        {
            if (typeof(System.Delegate).IsAssignableFrom(field.FieldType))
            {
                Assert.True(field.GetValue(DataBinder.Instance) == null, field.Name);
            }
        }
    }

    [Fact]
    public void RefusingTheConsentEndsTheProgram()
    {
        using var game = new GameSession();
        // Refusing consent requests a quit and leaves the stored consent at 0.
        game.Do("wait 2", "UserPolicyPanel.HandleRefuseButton");
        Assert.True(Player.QuitRequested);
        Assert.Equal(0, PlayerPrefs.GetInt(Constant.KEY_AGREE_USER_PRIVACY));
    }

    [Fact]
    public void LogoutHidesTheStageButtonsAndLoggingInAgainBringsThemBack()
    {
        using var game = new GameSession().SignIn();
        game.Do("MainMenu.HandleLogoutButton");
        string screen = game.Screen();
        Assert.Contains("MainMenu/loginButton", screen);
        Assert.DoesNotContain("MainMenu/stageButton", screen);
        Assert.DoesNotContain("MainMenu/logoutButton", screen);

        game.Do("MainMenu.HandleLoginButton");
        screen = game.Screen();
        Assert.DoesNotContain("MainMenu/loginButton", screen);
        Assert.Contains("MainMenu/stageButton", screen);
        // Logging in again also sets AntiAddictionChecked.
        Assert.True(DataBinder.Instance.AntiAddictionChecked);
    }

    [Fact]
    public void SpeedStagesAreGreyedAndRefusedUntilNormalStageTenIsCleared()
    {
        using (var game = new GameSession().SignIn())
        {
            game.Do("MainMenu.HandleSpeedStageButton");
            Assert.Contains("LightPromptPanel/contentText：通过普通关卡第10关后解锁", game.Screen());
            Assert.DoesNotContain("ChooseStagePanel", game.Screen());
            // While locked, the speed-stage button's Image uses the gray material, and pressing it
            // only shows a prompt.
            Assert.Equal("Materials/Gray", MainMenu.Instance.speedStageButton.GetComponent<UnityEngine.UI.Image>().material.name);

            // Setting the saved stage id to 10 directly is enough to unlock speed stages.
            StageSaveData.Instance.stageId = 10;
            game.Do("MainMenu.HandleSpeedStageButton");
            Assert.Contains("ChooseStagePanel", game.Screen());
            Assert.Equal(Constant.STAGE_MODE_SPEED, DataBinder.Instance.stageMode);
        }
    }

    [Fact]
    public void DebugButtonsEndTheFlowAtOnceAndLogObstaclesAndCommunitiesAsConfigText()
    {
        using var game = new GameSession().SignIn();
        var logs = new List<string>();
        // Log messages are captured here, and the handler is removed in finally so that later
        // tests do not keep collecting.
        System.Action<string, string, LogType> onLog = (message, stack, type) => logs.Add(message);
        Application.logMessageReceived += onLog;
        try
        {
            game.Do("MainMenu.HandleStageButton", "StageItem.HandleClick", "StageManager.HandleStartButton", "wait 1");
            game.Do("EditorDebug.HandleDebugButton", "wait 1");
            Assert.Contains("StageResultPanel/titleText", game.Screen());

            int before = StageData.Instance.obstacleDatas.Count;
            logs.Clear();
            game.Do("EditorDebug.HandleDebug2Button");
            // Debug2 adds ten obstacle entries and logs each one as a JSON object that starts with
            // its type.
            Assert.Equal(before + 10, StageData.Instance.obstacleDatas.Count);
            Assert.Equal(10, logs.FindAll(l => l.StartsWith("{\"type\":")).Count);

            logs.Clear();
            game.Do("EditorDebug.HandleDebug3Button");
            // Debug3 logs the stage size and then one JSON line per community. In stage 1,
            // community 1 has 11 normal residents and no rampaging or micro ones.
            Assert.Contains("rows: 1, columns: 2", logs);
            Assert.Contains(logs, l => l.StartsWith("{\"id\":1,") && l.EndsWith("\"normalNum\":11,\"rampageNum\":0,\"microNum\":0}"));
        }
        finally
        {
            Application.logMessageReceived -= onLog;
        }
    }
}

using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh start of the game for one test: its own data folder, the start's scene, the console's clicks.
/// </summary>
public sealed class GameSession : IDisposable
{
    private readonly StringWriter output = new StringWriter();
    private readonly GameConsole console;

    public string DataPath { get; }

    public GameSession(string dataPath = null, int seed = 1)
    {
        // Without a path each session gets a new temp folder, so saved prefs never carry over
        // between tests; passing a path reuses an earlier run's data.
        DataPath = dataPath ?? Directory.CreateTempSubdirectory("game-test").FullName;
        // Set before the scene is built, so everything saved or loaded goes to this folder.
        Environment.SetEnvironmentVariable(Application.DataPathVariable, DataPath);
        Player.Reset();
        DataBinder.Instance = new DataBinder();
        AdManager.Instance = new AdManager();
        // A fixed seed makes resident movement repeat from run to run.
        UnityEngine.Random.InitState(seed);
        GameScene.Build();
        console = new GameConsole(output);
    }

    /// <summary>Runs console lines; returns what they printed.</summary>
    public string Do(params string[] lines)
    {
        // Cleared first, so Do returns only what these lines printed.
        output.GetStringBuilder().Clear();
        foreach (var line in lines)
        {
            console.Execute(line);
        }
        return output.ToString();
    }

    public string Screen() => GameConsole.Screen();

    /// <summary>Agrees to the privacy consent on a first start and waits for the sign-in.</summary>
    public GameSession SignIn()
    {
        Do("wait 1.2");
        // The consent panel only comes up while the agreement flag is 0.
        if (PlayerPrefs.GetInt(Constant.KEY_AGREE_USER_PRIVACY, 0) == 0)
        {
            Do("UserPolicyPanel.HandleAgreeButton");
        }
        Do("wait 0.2");
        return this;
    }

    public void Dispose()
    {
        Player.Reset();
    }
}

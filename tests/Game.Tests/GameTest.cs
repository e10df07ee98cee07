using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is one world per process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh install: its own save folder, a reset engine, the Player's scene
/// builders and the game's static switches back at their defaults.
/// </summary>
public abstract class GameTest : IDisposable
{
    private readonly string m_DataPath;
    private readonly TextWriter m_Out = Console.Out;
    protected readonly StringWriter Output = new StringWriter();

    protected GameTest()
    {
        m_DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(m_DataPath);
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", m_DataPath);
        Environment.SetEnvironmentVariable("REGION", "US");
        EngineHost.Reset();
        Scenes.Register();
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        UIGamePlay.LevelStartType = EMTLevelStartType.None;
        GameManager.IsShowHint = false;
        GameSetting.GM_HintNoVideo = false;
        Console.SetOut(Output);
    }

    public void Dispose()
    {
        Console.SetOut(m_Out);
        EngineHost.Reset();
        Directory.Delete(m_DataPath, true);
    }

    /// <summary>
    /// Starts the game as the Player does and runs it for the given seconds.
    /// </summary>
    protected static void Launch(float seconds, string region = "US")
    {
        Environment.SetEnvironmentVariable("REGION", region);
        SceneManager.LoadScene("ApplicationScene");
        EngineHost.Frame();
        EngineHost.Run(seconds);
    }

    /// <summary>
    /// A launch that has already seen its opening cutscene, up to the main menu.
    /// </summary>
    protected static UIMainMenu LaunchToMenu()
    {
        CutScenesManager.SetCutScenesPlayed(CutScenesManager.ECutScenesType.Opening);
        Launch(4);
        return UIManager.Instance.GetOpenWindow<UIMainMenu>(EUIName.MainMenu);
    }

    protected static T Window<T>(EUIName name) where T : UIWindowBase
    {
        return UIManager.Instance.GetOpenWindow<T>(name);
    }

    protected static void Wait(float seconds)
    {
        EngineHost.Run(seconds);
    }
}

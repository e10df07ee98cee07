/*
 * Drives the built game through the menu, level start, pin input and the game-over window, then
 * checks scene names, window fields, saved GameData values and lines in the captured Output.
 * LevelPlayTest holds the shared steps. StartLevel goes in through the menu's start button and
 * waits past the opening, while LoadLevel sets the second level's config directly. Pointer and
 * Body build input events and physics bodies. Each test sets state first, gives input, calls Wait
 * and only then asserts, because scenes, windows and saved values change only as simulated time
 * passes. Finish ends the first level as a win or a loss before the game-over window is read.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Shared steps of the level tests: into a level through the menu, its pin, bodies on the way.</summary>
public abstract class LevelPlayTest : GameTest
{
    /// <summary>
    /// Name of the active scene; the tests compare it with level names and CutScene to tell how far
    /// a transition has got.
    /// </summary>
    protected static string Scene => SceneManager.GetActiveScene().name;
    /// <summary>
    /// Looked up by name on every access, so after a restart it returns the pin of the new scene;
    /// it throws if no object named Plug exists.
    /// </summary>
    protected static PlugSlideUnit Plug => GameObject.Find("Plug").GetComponent<PlugSlideUnit>();
    protected static PlayerController Hero => PlayerController.Instance;
    /// <summary>
    /// First Animator among the hero's children; the rule tests read parameters such as finishType,
    /// moveSpeed and victory from it.
    /// </summary>
    protected static Animator HeroAnim => Hero.GetComponentInChildren<Animator>();

    /// <summary>Menu start into the first level, its opening cutscene played.</summary>
    protected static GameManager StartLevel()
    {
        // LaunchToMenu returns the menu window, whose start button is pressed at once. The 2.5 s
        // wait covers the first level's cutscene, which the level-start theory shows is still
        // running at 0.5 s.
        LaunchToMenu().ButtonEvent_StartGame();
        Wait(2.5f);
        return GameManager.Instance;
    }

    /// <summary>The second level (no cutscene) built, one frame before its objects start.</summary>
    protected static GameManager LoadLevel()
    {
        LaunchToMenu();
        // Loads Levels[1] directly rather than through the start button, so saved progress does
        // not choose the level.
        GameManager.SetConfigToLoadScene(LevelSetting.Instance.Levels[1], false);
        // A single frame: the returned manager exists, but callers can still replace fields such
        // as m_PlugHintStep or m_Stages before the level uses them.
        EngineHost.Frame();
        return GameManager.Instance;
    }

    /// <summary>
    /// Press is fixed at (100, 100) and the pointer ends dx pixels to the right: dx 60 is a
    /// rightward drag, -60 a leftward one, and 0 a tap.
    /// </summary>
    protected static PointerEventData Pointer(float dx = 0f) =>
        new PointerEventData(null) { pressPosition = new Vector2(100f, 100f), position = new Vector2(100f + dx, 100f) };

    /// <summary>
    /// Local x of the pin's moving part; the tests expect -1.3 where it rests at the start and 1.3
    /// after it slides to the far end.
    /// </summary>
    protected static float PinX(PlugSlideUnit plug) => plug.RootPlug.localPosition.x;

    /// <summary>
    /// Builds a bare body whose name is its tag, with a dynamic Rigidbody2D and a square
    /// BoxCollider2D of side size. The trigger flag lets the hazard theory cover both trigger and
    /// solid contact.
    /// </summary>
    protected static GameObject Body(string tag, float x, float y = 0f, bool trigger = false, float size = 0.5f)
    {
        var go = new GameObject(tag) { tag = tag };
        go.transform.position = new Vector3(x, y, 0f);
        go.AddComponent<Rigidbody2D>();
        var box = go.AddComponent<BoxCollider2D>();
        box.size = Vector2.one * size;
        box.isTrigger = trigger;
        return go;
    }
}

/// <summary>Level start, gameplay HUD, pins and the game-over window.</summary>
public class LevelFlowTests : LevelPlayTest
{
    /// <summary>
    /// Text of Output at the moment of reading; assertions search it for the [track], [ads] and
    /// other lines the game writes.
    /// </summary>
    private string Out => Output.ToString();

    /// <summary>
    /// Starts the first level. A win taps the pin and waits 2.5 s, while a loss taps nothing and
    /// waits 8.5 s for the level to fail by itself. Returns the game-over window, or null if it is
    /// not open.
    /// </summary>
    private UIGameOver Finish(bool win)
    {
        StartLevel();
        if (win)
            Plug.OnPointerClick(Pointer());
        Wait(win ? 2.5f : 8.5f);
        return Window<UIGameOver>(EUIName.GameOver);
    }

    /// <summary>
    /// done is the saved count of finished levels and lastPlay the saved last-played index. With
    /// done 6 every level counts as done, so lastPlay 3 selects Level4. Only the Level1 and Level4
    /// rows expect a cutscene first.
    /// </summary>
    [Theory]
    [InlineData(0, 0, "Level1", true)]
    [InlineData(1, 0, "Level2", false)]
    [InlineData(6, 3, "Level4", true)] // every level done: the last played one again
    public void StartPicksTheLevelPlaysItsOpeningAndOpensTheHud(int done, int lastPlay, string scene, bool opening)
    {
        GameData.SetLevelIndex(done);
        GameData.SetLevelLastPlay(lastPlay);
        LaunchToMenu().ButtonEvent_StartGame();
        Wait(0.5f);
        // At 0.5 s a level with an opening is still in the CutScene scene; without one, the level
        // scene is already active.
        Assert.Equal(opening ? "CutScene" : scene, Scene);
        Wait(2f);
        Assert.Equal(scene, Scene);
        Assert.Equal(scene, GameManager.CurrentLevel.SceneName);
        // The HUD label is "Level " followed by what comes after the five-letter prefix: Level4
        // gives "Level 4".
        Assert.Equal("Level " + scene.Substring(5), Window<UIGamePlay>(EUIName.GamePlay).Label_LevelNum.text);
        Assert.Contains("[track] levelStart 1 skin_a", Out);
        Assert.Contains("[deltadna] levelStart " + scene.Substring(5), Out);
        Assert.True(AdsManager.IsBannerShown);
    }

    [Fact]
    public void HudShowsStageDotsAndReplayAfterTheFirstPinRestartsWithoutCutscene()
    {
        var gm = StartLevel();
        var hud = Window<UIGamePlay>(EUIName.GamePlay);
        // One dot is shown per stage of the level; the first level shows one, and the two-stage
        // rule test expects two.
        Assert.Equal(new[] { true, false, false }, hud.LevelPoint.Select(p => p.activeSelf));
        Assert.True(hud.LevelPoint[0].transform.GetChild(0).gameObject.activeSelf);
        Assert.True(hud.Btn_Hint.gameObject.activeSelf);
        // Replay stays hidden until a pin has been used; the tap below shows it at once, with no
        // wait.
        Assert.False(hud.Btn_Replay.gameObject.activeSelf);
        Plug.OnPointerClick(Pointer());
        Assert.True(hud.Btn_Replay.gameObject.activeSelf);
        hud.ButtonEvent_Replay();
        Wait(0.1f);
        Assert.Equal("Level1", Scene);
        // A different GameManager instance shows the scene was actually reloaded, not only reset
        // in place.
        Assert.NotSame(gm, GameManager.Instance);
        Assert.Contains("[ads] insert LevelReplay", Out);
        // Replay restarts with start type 3; the hint, win-replay, continue and lose paths expect
        // other numbers in their own tests.
        Assert.Contains("[track] levelStart 3 ", Out);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)] // the debug switch skips the video
    public void HintAfterTheRewardVideoRestartsInAHintRunWithTheHandOnTheLastPin(bool noVideo)
    {
        // With the switch on, no reward line is expected, but the rest of the hint run is the
        // same.
        GameSetting.GM_HintNoVideo = noVideo;
        StartLevel();
        Window<UIGamePlay>(EUIName.GamePlay).ButtonEvent_Hint();
        Wait(1f);
        Assert.Equal(!noVideo, Out.Contains("[ads] reward LevelHint watched"));
        // Start type 4 marks the restart as a hint run; during it IsShowHint is off and the HUD
        // hides its hint button.
        Assert.Contains("[track] levelStart 4 ", Out);
        Assert.True(GameManager.Instance.IsNowLevelHint);
        Assert.False(GameManager.IsShowHint);
        Assert.False(Window<UIGamePlay>(EUIName.GamePlay).Btn_Hint.gameObject.activeSelf);
        var hand = GameObject.Find("HintHand(Clone)");
        // The hand sits at the centre of the pin collider's bounds, the only pin of this level.
        Assert.Equal(Plug.GetComponentInChildren<BoxCollider2D>().bounds.center, hand.transform.position);
        Plug.OnPointerClick(Pointer());
        Wait(0.5f);
        // Compared with == so that Unity's destroyed-object equality applies: the hand is gone
        // half a second after the pin is tapped.
        Assert.True(hand == null);
    }

    [Fact]
    public void HintRunPlaysEachStepAndWaitsItsDelayBeforeTheHandShows()
    {
        var gm = LoadLevel();
        // Builds the hint run by hand: the show flag, the hint start type, and a two-step list
        // with a copy of the pin first and the original pin last.
        GameManager.IsShowHint = true;
        UIGamePlay.LevelStartType = EMTLevelStartType.GamePlayHintReplay;
        var pin2 = Object.Instantiate(Plug, Plug.transform.parent);
        // The copy is moved to (2, 6), away from the original pin.
        pin2.transform.position = new Vector3(2f, 6f, 0f);
        gm.m_PlugHintStep = new PlugUnitBase[] { pin2, Plug };
        Wait(1f);
        // After 1 s the first step has slid its pin to the far end, and the HUD hint fill is
        // between 0.2 and 0.5, still counting.
        Assert.Equal(1.3f, PinX(pin2), 2);
        Assert.InRange(Window<UIGamePlay>(EUIName.GamePlay).Im_HintFill.fillAmount, 0.2f, 0.5f);
        Wait(2f); // the step's slide, its count's 1.5 s, then HintDelayTime
        Assert.Null(GameObject.Find("HintHand(Clone)"));
        Wait(0.5f);
        // The hand appears between 3 and 3.5 s in, for the last step; that step's pin is still at
        // -1.3 because the hint only points at it.
        Assert.NotNull(GameObject.Find("HintHand(Clone)"));
        Assert.Equal(-1.3f, PinX(Plug), 2);
    }

    [Fact]
    public void TappedKeyPinSlidesToTheFarEndUnlocksAndWinsTheLevel()
    {
        var gm = StartLevel();
        var plug = Plug;
        Assert.False(plug.IsUnlock);
        plug.OnPointerClick(Pointer());
        Wait(0.5f);
        Assert.Equal(1.3f, PinX(plug), 2);
        Assert.True(plug.IsUnlock);
        // Indices of the unlocked pins joined by dashes: "0" here, and "0-1" in the two-stage rule
        // test.
        Assert.Equal("0", gm.GetPlugSequence());
        Wait(1.5f);
        // The win is expected within 2 s of the tap.
        Assert.True(gm.IsGameOver);
        Assert.NotNull(Window<UIGameOver>(EUIName.GameOver));
    }

    [Fact]
    public void PinSlideFinishesUnderThePauseWindow()
    {
        StartLevel();
        Plug.OnPointerClick(Pointer());
        Window<UIGamePlay>(EUIName.GamePlay).ButtonEvent_Pause();
        // The tap comes before the pause, so the pin is already moving when Time.timeScale drops
        // to 0; it still reaches 1.3.
        Wait(0.5f);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(1.3f, PinX(Plug), 2);
    }

    [Theory]
    [InlineData(60f, false, true)]
    [InlineData(60f, true, true)]   // still dragging
    [InlineData(-60f, false, false)] // toward the closed end
    public void DragSlidesThePinOnlyPastTheThresholdTowardTheOpenEnd(float dx, bool dragging, bool slides)
    {
        StartLevel();
        var plug = Plug;
        plug.OnPointerDown(Pointer());
        if (dragging)
            plug.OnDrag(Pointer(dx));
        else
            plug.OnPointerUp(Pointer(dx));
        Wait(0.5f);
        Assert.Equal(slides ? 1.3f : -1.3f, PinX(plug), 2);
        Assert.Equal(slides, plug.IsUnlock);
    }

    [Fact]
    public void KeyPinUnlocksAfterItsCountAndIgnoresTapsWhileItMoves()
    {
        var gm = StartLevel();
        var plug = Plug;
        // UnlockCount is private and is set by reflection to 2, so the pin needs two finished
        // slides before it unlocks.
        typeof(PlugSlideUnit).GetField("UnlockCount", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(plug, 2);
        plug.OnPointerClick(Pointer());
        // The second tap comes while the first slide is still moving and is ignored, so after 0.5
        // s the pin has made only one slide.
        plug.OnPointerClick(Pointer());
        Wait(0.5f);
        Assert.Equal(1.3f, PinX(plug), 2);
        Assert.False(plug.IsUnlock);
        Assert.Equal("0", gm.GetPlugSequence());
        // The next slide brings the pin back to -1.3 and completes the count of 2.
        plug.OnPointerClick(Pointer());
        Wait(0.5f);
        Assert.Equal(-1.3f, PinX(plug), 2);
        Assert.True(plug.IsUnlock);
        Wait(1.6f);
        Assert.True(gm.IsGameOver);
        // After game over, taps no longer move the pin.
        plug.OnPointerClick(Pointer());
        Wait(0.5f);
        Assert.Equal(-1.3f, PinX(plug), 2);
    }

    [Fact]
    public void PinThatHitsAnotherPinBouncesBackWithoutCounting()
    {
        StartLevel();
        var plug = Plug;
        // The pin and a second body tagged Plug at (3.5, 3) are both kinematic. The test expects
        // the slide to end back at -1.3, not unlocked, playing Plug_Shake and with a
        // huoxing(Clone) object spawned.
        plug.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
        Body("Plug", 3.5f, 3f).GetComponent<Rigidbody2D>().isKinematic = true;
        plug.OnPointerClick(Pointer());
        Wait(1f);
        Assert.Equal(-1.3f, PinX(plug), 2);
        Assert.False(plug.IsUnlock);
        Assert.True(plug.GetComponentInChildren<Animation>().IsPlaying("Plug_Shake"));
        Assert.NotNull(GameObject.Find("huoxing(Clone)"));
    }

    [Fact]
    public void WinShowsIqAddsCoinsAndSkinProgressAndContinuesToTheNextLevel()
    {
        var over = Finish(true);
        // GameTime is read once the window is open. The IQ text is 150 minus twice that time,
        // clamped to 70–150 with one decimal, so a 2.5 s game gives "IQ 145.0".
        float time = GameManager.Instance.GameTime;
        Wait(1.1f);
        Assert.True(over.Root_Result[0].activeSelf);
        Assert.Equal("IQ " + Mathf.Clamp(150 - time * 2, 70, 150).ToString("0.0"), over.Label_IQ.text);
        // Starting from zero, a win gives 50 coins and 35% skin progress, and moves the saved
        // level index from 0 to 1.
        Assert.Equal(50, GameData.GetCoin());
        Assert.Equal("35%", over.Label_SkinProgress.text);
        Assert.Equal(1, GameData.GetLevelIndex());
        over.ButtonEvent_Share();
        // Sharing writes _ShareIcon.png into the persistent data folder.
        Assert.True(File.Exists(Application.persistentDataPath + "/_ShareIcon.png"));
        over.ButtonEvent_Continue();
        Wait(0.1f);
        Assert.Equal("Level2", Scene);
        // Continue loads the next level with start type 5.
        Assert.Contains("[track] levelStart 5 ", Out);
    }

    [Fact]
    public void WinAddsNoSkinProgressWhenTheSettingTurnsItOff()
    {
        // SkinConfigProgress lives on a shared settings asset, so the finally restores 35, the
        // value the other win tests expect.
        SkinSetting.Instance.SkinConfigProgress = 0;
        try
        {
            var over = Finish(true);
            Wait(1.1f);
            Assert.Equal("0%", over.Label_SkinProgress.text);
            Assert.Equal(0, SkinManager.Instance.CurrentProgressValue);
        }
        finally { SkinSetting.Instance.SkinConfigProgress = 35; }
    }

    [Theory]
    [InlineData(2, 3, "Level4")]   // chapter 1 ends: its cutscene, then the next level
    [InlineData(5, 0, "GameScene")] // the last level: every level done, its cutscene, then the menu
    public void ContinueAfterAChapterEndPlaysItsCutsceneFirst(int done, int lastPlay, string scene)
    {
        GameData.SetLevelIndex(done);
        var over = Finish(true);
        Assert.Equal(done + 1, GameData.GetLevelIndex());
        Assert.Equal(lastPlay, GameData.GetLevelLastPlay());
        over.ButtonEvent_Continue();
        Wait(0.5f);
        Assert.Equal("CutScene", Scene);
        // The cutscene is still playing at 0.5 s and is over by 6.5 s.
        Wait(6f);
        Assert.Equal(scene, Scene);
    }

    [Fact]
    public void WinThatFillsTheSkinProgressOpensTheUnlockWindowForThatSkin()
    {
        // 70 plus the win's 35 fills the progress to 100%, which opens the unlock window for
        // Skins[1]; the progress index is then expected to be 2.
        SkinManager.Instance.AddProgress(70);
        var over = Finish(true);
        Wait(1.5f);
        Assert.Equal("100%", over.Label_SkinProgress.text);
        var unlock = Window<UISkinUnlock>(EUIName.SkinUnlock);
        Assert.Same(SkinSetting.Instance.Skins[1].Icon, unlock.Im_Icon.sprite);
        Assert.Equal(2, SkinManager.Instance.CurrentProgressIndex);
    }

    [Theory]
    [InlineData("ButtonEvent_WinReplay", "[track] levelStart 6 ", 50)]
    [InlineData("ButtonEvent_MoreCoin", "[ads] reward GameOverMoreCoin watched", 250)]
    [InlineData("ButtonEvent_Rate", "[url] market://details?id=", 50)]
    public void WinButtons(string button, string line, int coins)
    {
        var over = Finish(true);
        Wait(0.1f);
        typeof(UIGameOver).GetMethod(button).Invoke(over, null);
        Wait(0.1f);
        Assert.Contains(line, Out);
        Assert.Equal(coins, GameData.GetCoin());
    }

    [Fact]
    public void LoseOffersTheHintAndRestartsTheLevelWhenItsCountdownEnds()
    {
        var over = Finish(false);
        var gm = GameManager.Instance;
        // A loss's IQ is 70 minus twice the game time, with no clamp: a GameTime of 8 gives "IQ
        // 54.0".
        Assert.Equal("IQ " + (70 - gm.GameTime * 2).ToString("0.0"), over.Label_IQ.text);
        Assert.True(over.Root_Result[1].activeSelf);
        Assert.True(over.Root_LoseType[0].activeSelf);
        Assert.Equal(0, GameData.GetCoin());
        // The countdown has not restarted the level 9 s after the window opens, but it has by 10.1
        // s, with start type 10.
        Wait(9f);
        Assert.Same(gm, GameManager.Instance);
        Wait(1.1f);
        Assert.NotSame(gm, GameManager.Instance);
        Assert.Contains("[ads] insert OverCountDown", Out);
        Assert.Contains("[track] levelStart 10 ", Out);
    }

    [Theory]
    [InlineData("ButtonEvent_Hint", "[ads] reward GameOverFailHint watched", 8)]
    [InlineData("ButtonEvent_Replay", "[deltadna] levelReplay", 7)]
    [InlineData("ButtonEvent_NoThanks", "[ads] insert OverNoThanks", 9)]
    [InlineData("ButtonEvent_Main", "[ads] insert OverReturnMain", -1)]
    public void LoseButtonsRestartTheLevelOrGoToTheMenu(string button, string line, int startType)
    {
        var over = Finish(false);
        typeof(UIGameOver).GetMethod(button).Invoke(over, null);
        Wait(1f);
        Assert.Contains(line, Out);
        if (startType < 0)
        {
            Assert.NotNull(Window<UIMainMenu>(EUIName.MainMenu));
            Assert.False(AdsManager.IsBannerShown);
            return;
        }
        Assert.Contains("[track] levelStart " + startType + " ", Out);
        Assert.Equal(startType == 8, GameManager.Instance.IsNowLevelHint);
    }
}

/*
 * Exercises the screens outside play: launch and its opening cutscene, main menu, level select,
 * pause, skins, coin videos, debug settings, message boxes, tips and the network warning. Each
 * test sets saved GameData or engine state first, launches, calls button methods directly, then
 * waits and checks windows, the active scene and saved values. Where a test calls EngineHost.Reset
 * and launches again, saved data survives, which is how the tests show what persists across
 * launches.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// Launch, main menu, level select, pause, skins, video coins, debug settings, message box, tips, network warning.
public class ScreenTests : GameTest
{
    static string Scene => SceneManager.GetActiveScene().name;

    [Fact]
    public void Launch_FirstTimeLoadsPlaysOpeningThenMenu_LaterLaunchSkipsOpening()
    {
        // After Launch(1) the loading bar is between 0.3 and 0.4; the opening cutscene is showing
        // by 3.5 s, and the menu by 6.5 s.
        Launch(1);
        Assert.InRange(Window<UILaunchLoading>(EUIName.LaunchLoading).m_Slider.value, 0.3f, 0.4f);
        Wait(2.5f);
        Assert.Equal("CutScene", Scene);
        Wait(3);
        Assert.NotNull(Window<UIMainMenu>(EUIName.MainMenu));
        // The second launch finds the opening already played and reaches the menu in GameScene
        // without it.
        EngineHost.Reset();
        Launch(3.5f);
        Assert.Equal("GameScene", Scene);
        Assert.NotNull(Window<UIMainMenu>(EUIName.MainMenu));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void Launch_CountsPlayAndLoginDay_OnlyAFreshInstallJoinsABTest(bool playedBefore)
    {
        if (playedBefore) GameData.AddTotalPlayTimes();
        Launch(1);
        // Only a fresh install has the AB test flag on and marked as set. The play count includes
        // this launch, and the login day count is 1 in both rows.
        Assert.Equal(!playedBefore, GameData.GetUserABTest() && GameData.HadSetABVersionBefore());
        Assert.Equal(playedBefore ? 2 : 1, GameData.GetTotalPlayTimes());
        Assert.Equal(1, GameData.GetLoginDays());
    }

    [Fact]
    public void MainMenu_ShowsNextLevel_KeepsSoundToggles_Shares()
    {
        // Saved index 4 shows "Level 5" and the chapter 2 background texture.
        GameData.SetLevelIndex(4);
        UIMainMenu menu = LaunchToMenu();
        Assert.Equal("Level 5", menu.Label_LevelNum.text);
        Assert.Equal("Chapter2_Main", GameObject.Find("UIBackground").GetComponentInChildren<RawImage>().texture.name);
        menu.ButtonEvent_Audio(false);
        menu.ButtonEvent_BGM(false);
        menu.ButtonEvent_Share();
        Assert.True(File.Exists(Application.persistentDataPath + "/_ShareIcon.png"));
        EngineHost.Reset();
        menu = LaunchToMenu();
        // Both toggles are still off after the relaunch: the first button of each pair is shown
        // and both mute flags are set.
        Assert.True(menu.Btn_Audio[0].gameObject.activeSelf && !menu.Btn_Audio[1].gameObject.activeSelf);
        Assert.True(menu.Btn_BGM[0].gameObject.activeSelf && !menu.Btn_BGM[1].gameObject.activeSelf);
        Assert.True(WJSound2D.MuteSoundEffect && WJSound2D.MuteBackground);
    }

    [Theory]
    [InlineData(2, "Level 3")]
    [InlineData(6, "Level 1")]
    public void MainMenu_AllLevelsDone_ShowsLastPlayedLevel(int lastPlay, string label)
    {
        GameData.SetLevelIndex(9);
        GameData.SetLevelLastPlay(lastPlay);
        Assert.Equal(label, LaunchToMenu().Label_LevelNum.text);
    }

    [Fact]
    public void LevelSelect_MarksPoints_LockedShowsTip_StartsChosenLevel()
    {
        GameData.SetLevelIndex(1);
        LaunchToMenu().ButtonEvent_Level();
        Wait(0.1f);
        // Points are sorted by their config Index. With saved index 1, only point 1 carries the
        // red mark, and points 2 and up are locked.
        PartLevelPoint[] points = Window<UILevel>(EUIName.Level).GetComponentsInChildren<PartLevelPoint>().OrderBy(p => p.m_Config.Index).ToArray();
        Assert.Equal(new[] { false, true, false, false, false, false }, points.Select(p => p.Im_Red.gameObject.activeSelf));
        Assert.Equal(new[] { false, false, true, true, true, true }, points.Select(p => p.Im_Lock.gameObject.activeSelf));
        // A locked point shows a tip and opens no preloading; the open point 1 loads Level2.
        points[2].ButtonEvent_Click();
        Assert.Equal("Finish the earlier levels first", Window<UIFloatingTips>(EUIName.FloatingTips).Label_Tips.text);
        Assert.Null(Window<UIPreloading>(EUIName.Preloading));
        points[1].ButtonEvent_Click();
        Wait(0.5f);
        Assert.Equal("Level2", Scene);
    }

    [Fact]
    public void LevelSelect_ChapterCutscenePlaysThenReturnsToLevelSelect()
    {
        GameData.SetLevelIndex(3);
        LaunchToMenu().ButtonEvent_Level();
        Wait(0.1f);
        PartLevelChapter[] chapters = Window<UILevel>(EUIName.Level).GetComponentsInChildren<PartLevelChapter>();
        // At index 3, chapter 2's ending button leaves the scene as it is, while chapter 1's
        // ending plays its cutscene and then returns to the level select rather than the menu.
        Assert.True(chapters[1].Btn_Opening.gameObject.activeSelf);
        chapters[1].ButtonEvent_Ending();
        Wait(0.1f);
        Assert.Equal("GameScene", Scene);
        chapters[0].ButtonEvent_Ending();
        Wait(0.5f);
        Assert.Equal("CutScene", Scene);
        Wait(2);
        Assert.Equal("GameScene", Scene);
        Assert.NotNull(Window<UILevel>(EUIName.Level));
        Assert.Null(Window<UIMainMenu>(EUIName.MainMenu));
    }

    [Fact]
    public void Pause_StopsTime_KeepsToggles_ContinuesAndReturnsToMenu()
    {
        LaunchToMenu().ButtonEvent_StartGame();
        // Three seconds cover the first level's opening.
        Wait(3);
        UIGamePlay play = Window<UIGamePlay>(EUIName.GamePlay);
        play.ButtonEvent_Pause();
        UIGamePause pause = Window<UIGamePause>(EUIName.GamePause);
        Wait(0.1f);
        Assert.Equal(0, Time.timeScale);
        pause.ButtonEvent_Audio(false);
        pause.ButtonEvent_Vibrate(false);
        pause.ButtonEvent_Continue();
        Wait(0.1f);
        Assert.Null(Window<UIGamePause>(EUIName.GamePause));
        Assert.Equal(1, Time.timeScale);
        play.ButtonEvent_Pause();
        Wait(0.1f);
        pause = Window<UIGamePause>(EUIName.GamePause);
        // Toggles switched off while paused are still shown off when the window opens again, and
        // the mute and vibrate settings are saved.
        Assert.True(pause.Btn_Audio[0].gameObject.activeSelf && pause.Btn_Vibrate[0].gameObject.activeSelf);
        Assert.True(WJSound2D.MuteSoundEffect && !GameData.GetVibrate());
        pause.ButtonEvent_Main();
        Wait(1);
        Assert.Equal("GameScene", Scene);
        Assert.NotNull(Window<UIMainMenu>(EUIName.MainMenu));
        // Going to the menu restores Time.timeScale to 1.
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void Skins_ListedByIndexUI_BuyWithCoins_ChooseOwned_VideoSkin()
    {
        // With 150 coins, buying skin_c costs 100. Clicking skin_d makes it the worn skin.
        // Clicking the bought skin_c again wears it, and the coins stay at 50.
        GameData.SetCoin(150);
        LaunchToMenu().ButtonEvent_Skin();
        Wait(0.1f);
        PartSkinItem[] items = Window<UISkin>(EUIName.Skin).GetComponentsInChildren<PartSkinItem>();
        // Items are listed in this order, not sorted by key.
        Assert.Equal(new[] { "skin_a", "skin_c", "skin_d", "skin_b" }, items.Select(i => i.m_Config.Key));
        items[1].ButtonEvent_Click();
        Assert.Equal(50, GameData.GetCoin());
        items[2].ButtonEvent_Click();
        Assert.Equal("skin_d", SkinManager.Instance.UseSkin);
        items[1].ButtonEvent_Click();
        Assert.Equal(50, GameData.GetCoin());
        Assert.Equal("skin_c", SkinManager.Instance.UseSkin);
        Assert.True(items[1].IsSelect && !items[2].IsSelect);
    }

    [Fact]
    public void Skins_WornHighlighted_OthersShowPriceOrVideo_TooFewCoinsBuysNothing()
    {
        LaunchToMenu().ButtonEvent_Skin();
        Wait(0.1f);
        UISkin shop = Window<UISkin>(EUIName.Skin);
        PartSkinItem[] items = shop.GetComponentsInChildren<PartSkinItem>();
        // With no coins, skin_a is worn and shows no price, and skin_d shows a video badge instead
        // of a price. Clicking skin_b buys nothing and hides the shop's player info panel.
        Assert.True(items[0].IsSelect && !items[0].Root_Price.activeSelf && items[2].Root_Video.activeSelf && !items[2].Root_Price.activeSelf);
        items[3].ButtonEvent_Click();
        Wait(0.1f);
        Assert.False(SkinManager.Instance.CheckSkinOwn("skin_b") || shop.m_PlayerInfo.gameObject.activeSelf);
    }

    [Fact]
    public void SkinUnlock_NoThanksGivesNothing_VideoGivesAndWearsSkin()
    {
        LaunchToMenu();
        SkinConfig skin = SkinSetting.Instance.Skins[1];
        // The window opens with a callback that hands it the skin.
        UIManager.Instance.OpenWindow<UISkinUnlock>(EUIName.SkinUnlock, w => w.Open(skin));
        Window<UISkinUnlock>(EUIName.SkinUnlock).ButtonEvent_NoThanks();
        Assert.Null(Window<UISkinUnlock>(EUIName.SkinUnlock));
        Assert.False(SkinManager.Instance.CheckSkinOwn(skin.Key));
        UIManager.Instance.OpenWindow<UISkinUnlock>(EUIName.SkinUnlock, w => w.Open(skin));
        Window<UISkinUnlock>(EUIName.SkinUnlock).ButtonEvent_VideoGet();
        Assert.Null(Window<UISkinUnlock>(EUIName.SkinUnlock));
        Assert.True(SkinManager.Instance.CheckSkinOwn(skin.Key));
        Assert.Equal(skin.Key, SkinManager.Instance.UseSkin);
    }

    [Fact]
    public void VideoCoins_TooFewCoinsForSkinOpensIt_EachVideoAdds200()
    {
        LaunchToMenu().ButtonEvent_Skin();
        Wait(0.1f);
        UISkin shop = Window<UISkin>(EUIName.Skin);
        shop.GetComponentsInChildren<PartSkinItem>()[3].ButtonEvent_Click();
        Wait(0.1f);
        UIVideoCoin coins = Window<UIVideoCoin>(EUIName.VideoCoin);
        // Each claim adds 200, so two claims give 400 from zero, and the shop's coin label
        // follows.
        coins.ButtonEvent_Claim();
        coins.ButtonEvent_Claim();
        Assert.Equal(400, GameData.GetCoin());
        Assert.Equal("400", shop.m_PlayerInfo.Label_Coin.text);
        coins.ButtonEvent_Close();
        // Closing the coin window shows the player info panel again.
        Assert.True(shop.m_PlayerInfo.gameObject.activeSelf);
        Assert.Null(Window<UIVideoCoin>(EUIName.VideoCoin));
    }

    [Fact]
    public void Debug_CyclesABMode_TogglesHintWithoutVideo_CloseReturnsToMenu()
    {
        LaunchToMenu().ButtonEvent_Debug();
        Wait(0.1f);
        UISetting setting = Window<UISetting>(EUIName.Setting);
        // Mode_C is set first; each press moves on to the next mode and shows its label.
        GameData.SetTestModeABType(GameData.GameModeType.Mode_C);
        setting.ButtonEvent_GM_ABTest();
        Assert.Equal("1063-Mode_OldUser", setting.Label_GM_ABTest.text);
        setting.ButtonEvent_GM_ABTest();
        Assert.Equal("1060-Mode_Default", setting.Label_GM_ABTest.text);
        setting.Button_HintNoVideo();
        Assert.True(GameSetting.GM_HintNoVideo);
        setting.ButtonEvent_Close();
        Wait(0.1f);
        Assert.True(UIManager.Instance.CheckTopWindow(EUIName.MainMenu));
    }

    [Theory]
    [InlineData("5", "Level5")]
    [InlineData("99", "Level6")]
    [InlineData("x", "Level1")]
    public void Debug_JumpToLevel_ClampsInput(string input, string scene)
    {
        LaunchToMenu().ButtonEvent_Debug();
        Wait(0.1f);
        Window<UISetting>(EUIName.Setting).OnEndInputLevel(input);
        Wait(3);
        Assert.Equal(scene, Scene);
        Assert.NotNull(Window<UIGamePlay>(EUIName.GamePlay));
    }

    [Theory]
    [InlineData("DE", true)]
    [InlineData("US", false)]
    public void Debug_PrivacyOpensConsentTogglesForEUOnly(string region, bool eu)
    {
        // Consent is marked as verified and the opening as played before launching with the given
        // region.
        GameData.SetGDPR_Verify(true);
        CutScenesManager.SetCutScenesPlayed(CutScenesManager.ECutScenesType.Opening);
        Launch(4, region);
        Window<UIMainMenu>(EUIName.MainMenu).ButtonEvent_Debug();
        Wait(0.1f);
        Window<UISetting>(EUIName.Setting).ButtonEvent_Privacy();
        // For DE the privacy button opens the consent window on its toggle page and closes the
        // settings. For US the settings stay open, and the null-conditional yields no toggle page.
        Assert.Equal(eu, Window<UIGDPR>(EUIName.GDPR)?.Root_Page[2].activeSelf == true);
        Assert.Equal(eu, Window<UISetting>(EUIName.Setting) == null);
    }

    [Fact]
    public void MessageBoxAndFloatingTips_ShowTextAndCloseThemselves()
    {
        LaunchToMenu();
        UIManager.Instance.OpenWindow<UIMessageBox>(EUIName.MessageBox, w => w.Open("Saved"));
        UIMessageBox box = Window<UIMessageBox>(EUIName.MessageBox);
        Assert.Equal(new[] { "Saved", "OK" }, new[] { box.Text_Info.text, box.Text_Btn.text });
        box.ButtonEvent_OK();
        Assert.Null(Window<UIMessageBox>(EUIName.MessageBox));
        // A float message and a floating tip open together. The tip's text is shown at 1.4 s, and
        // both windows have closed by 1.6 s.
        UIMessageBox.CreatFloat("one");
        UIManager.Instance.CreatFloatingTips("tip");
        Wait(1.4f);
        Assert.Equal("tip", Window<UIFloatingTips>(EUIName.FloatingTips).Label_Tips.text);
        Wait(0.2f);
        Assert.Null(Window<UIMessageBox>(EUIName.MessageBox));
        Assert.Null(Window<UIFloatingTips>(EUIName.FloatingTips));
    }

    [Fact]
    public void FloatMessage_HidesButton_NextOneReplacesTextAndRestartsTimer()
    {
        LaunchToMenu();
        UIMessageBox.CreatFloat("one");
        Wait(1);
        // The second float message replaces the text of the first and restarts its timer. It is
        // still open 1.2 s later and gone by 1.6 s, with its button and mask hidden.
        UIMessageBox.CreatFloat("two");
        UIMessageBox box = Window<UIMessageBox>(EUIName.MessageBox);
        Assert.Equal("two", box.Text_Info.text);
        Assert.False(box.Btn_Sure.gameObject.activeSelf || box.Im_mask.gameObject.activeSelf);
        Wait(1.2f);
        Assert.NotNull(Window<UIMessageBox>(EUIName.MessageBox));
        Wait(0.4f);
        Assert.Null(Window<UIMessageBox>(EUIName.MessageBox));
    }

    [Fact]
    public void NetWarning_OfflineLaunchShowsIt_NetworkBackClosesIt()
    {
        CutScenesManager.SetCutScenesPlayed(CutScenesManager.ECutScenesType.Opening);
        // Reachability is set offline before launch. The warning stays open at 3.5 s and closes
        // within 0.1 s of the network returning.
        Application.internetReachability = NetworkReachability.NotReachable;
        Launch(1);
        Assert.NotNull(Window<UINetWarning>(EUIName.NetWarning));
        Wait(3.5f);
        Assert.NotNull(Window<UINetWarning>(EUIName.NetWarning));
        Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
        Wait(0.1f);
        Assert.Null(Window<UINetWarning>(EUIName.NetWarning));
    }
}

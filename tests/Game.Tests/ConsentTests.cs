/*
 * These tests launch the game with a region set, either "DE", which the WJUtils stub counts as EU,
 * or the default "US". They drive the consent window's pages, toggles and buttons and the menu's
 * privacy buttons. Each test then checks which page or window is open, Time.timeScale, the choices
 * GameData stored, and the lines the analytics and ads stubs printed to Output.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

/// Privacy consent: dialog pages and toggles, stored choices, tracking codes, reminder and warning.
public class ConsentTests : GameTest
{
    /// <summary>
    /// These presets let an EU launch go past the consent dialog and the opening cutscene, so the
    /// window returned is the open main menu.
    /// </summary>
    static UIMainMenu LaunchEUToMenu()
    {
        GameData.SetGDPR_Verify(true);
        PlayerPrefs.SetInt("_GDPR_CLOSE_START_", 1);
        CutScenesManager.SetCutScenesPlayed(CutScenesManager.ECutScenesType.Opening);
        Launch(4, "DE");
        return Window<UIMainMenu>(EUIName.MainMenu);
    }

    [Fact]
    public void EUFirstLaunch_PagesToggleConfirm_StoresChoiceAndStartsLevel()
    {
        CutScenesManager.SetCutScenesPlayed(CutScenesManager.ECutScenesType.Opening);
        Launch(4, "DE");
        UIGDPR gdpr = Window<UIGDPR>(EUIName.GDPR);
        // Next on pages 0 and 1 leads to page 2, which holds the toggles.
        gdpr.ButtonEvent_Next(0);
        gdpr.ButtonEvent_Next(1);
        Assert.True(gdpr.Root_Page[2].activeSelf);
        // One click on the ads toggle leaves ads consent off, as the later GetGDPR_ADS check
        // shows.
        gdpr.Toggle_Ads.OnPointerClick(new PointerEventData(null));
        gdpr.ButtonEvent_Accept(2);
        Assert.True(gdpr.Root_Page[3].activeSelf);
        gdpr.ButtonEvent_Next(3);
        Assert.False(GameData.GetGDPR_ADS());
        // After the dialog closes on a first launch, three more seconds of play are expected to
        // reach the scene "Level1".
        Wait(3);
        Assert.Equal("Level1", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void EULaunch_DialogOnlyTheFirstTime()
    {
        CutScenesManager.SetCutScenesPlayed(CutScenesManager.ECutScenesType.Opening);
        Launch(4, "DE");
        Window<UIGDPR>(EUIName.GDPR).ButtonEvent_Accept(0);
        // Reset keeps the save data, as DataTests shows, so the second launch sees the stored
        // choice and goes straight to the menu.
        EngineHost.Reset();
        Launch(4, "DE");
        Assert.NotNull(Window<UIMainMenu>(EUIName.MainMenu));
    }

    /// <summary>
    /// The tracked code is analytics + 2 × ads: off/off gives 0, analytics only 1, ads only 2, both
    /// 3.
    /// </summary>
    [Theory]
    [InlineData(false, false, 0)]
    [InlineData(true, false, 1)]
    [InlineData(false, true, 2)]
    [InlineData(true, true, 3)]
    public void OpenStopsTime_CloseTracksChoiceCode_AnalyticsOffStopsTracking(bool analytics, bool ads, int code)
    {
        LaunchEUToMenu().ButtonEvent_Privacy();
        UIGDPR gdpr = Window<UIGDPR>(EUIName.GDPR);
        Assert.True(gdpr.Root_Page[2].activeSelf);
        // Opening the dialog from the menu stops game time, and closing it brings Time.timeScale
        // back to 1.
        Assert.Equal(0, Time.timeScale);
        gdpr.OnToggle_Analytics(analytics);
        gdpr.OnToggle_Ads(ads);
        // In each switch pair the object at index 1 shows the on state and the one at index 0 the
        // off state.
        Assert.True(gdpr.Btn_Switch_Analytics[analytics ? 1 : 0].activeSelf && gdpr.Btn_Switch_Ads[ads ? 1 : 0].activeSelf);
        gdpr.ButtonEvent_Next(3);
        Assert.Equal(1, Time.timeScale);
        Assert.Contains("[track] gdpr " + code, Output.ToString());
        // The AppsFlyer stop line is expected exactly when analytics is off.
        Assert.Equal(!analytics, Output.ToString().Contains("[appsflyer] stopTracking"));
        Assert.Equal(ads, GameData.GetGDPR_ADS());
        Assert.Equal(analytics, GameData.GetGDPR_Analytics());
        // This line is printed by the WJUtils stub's setGDPRAdsConsent.
        Assert.Contains("[ads] consent " + (ads ? "on" : "off"), Output.ToString());
    }

    [Fact]
    public void LaterCloseWithChoiceOff_ShowsReminder_ThenWarningButtonReopensDialog()
    {
        LaunchEUToMenu().ButtonEvent_Privacy();
        UIGDPR gdpr = Window<UIGDPR>(EUIName.GDPR);
        gdpr.OnToggle_Ads(false);
        gdpr.ButtonEvent_Next(3);
        // Closing with ads off opens the reminder within 0.1 s; five seconds later it has closed
        // itself and the warning button on the menu shows.
        Wait(0.1f);
        Assert.NotNull(Window<UIGDPRTips>(EUIName.GDPRTips));
        UIMainMenu menu = Window<UIMainMenu>(EUIName.MainMenu);
        Wait(5);
        Assert.Null(Window<UIGDPRTips>(EUIName.GDPRTips));
        Assert.True(menu.Btn_GDPRWarning.gameObject.activeSelf);
        menu.ButtonEvent_GDPRWarming();
        // The warning button reopens the dialog on its last page and closes the main menu.
        Assert.True(Window<UIGDPR>(EUIName.GDPR).Root_Page[3].activeSelf);
        Assert.Null(Window<UIMainMenu>(EUIName.MainMenu));
    }

    [Fact]
    public void Reminder_OnlyWhenChoiceOffAndNotShown_TapOpensFirstPage()
    {
        LaunchEUToMenu();
        // GDPRTipsCheckShow is true only when ads consent is off and the reminder has not yet been
        // shown: false while consent is on, true once it is off, false on the call after that.
        Assert.False(UIManager.Instance.GDPRTipsCheckShow());
        GameData.SetGDPR_ADS(false);
        Assert.True(UIManager.Instance.GDPRTipsCheckShow());
        Assert.False(UIManager.Instance.GDPRTipsCheckShow());
        Window<UIGDPRTips>(EUIName.GDPRTips).ButtonEvent_Click();
        Assert.True(Window<UIGDPR>(EUIName.GDPR).Root_Page[0].activeSelf);
        Assert.Null(Window<UIGDPRTips>(EUIName.GDPRTips));
    }

    [Fact]
    public void NonEUWithAnalyticsOff_GetsDialog_AcceptTracksOnceAfterSaving()
    {
        GameData.SetGDPR_Analytics(false);
        CutScenesManager.SetCutScenesPlayed(CutScenesManager.ECutScenesType.Opening);
        Launch(4);
        UIGDPR gdpr = Window<UIGDPR>(EUIName.GDPR);
        // Losing focus before accepting adds no tracked line here: only the accept's "gdpr 3" is
        // printed, unlike the dialog opened from the menu.
        gdpr.gameObject.SendMessage("OnApplicationFocus", false);
        gdpr.ButtonEvent_Accept(0);
        Assert.True(GameData.GetGDPR_Analytics() && GameData.GetGDPR_ADS());
        // Console lines are split on '\n'; a trailing '\r' stays at the end of a line, so
        // StartsWith still matches.
        Assert.Single(Output.ToString().Split('\n'), l => l.StartsWith("[track] gdpr"));
        Assert.Contains("[track] gdpr 3", Output.ToString());
        Assert.DoesNotContain("[appsflyer]", Output.ToString());
    }

    [Fact]
    public void NonEU_NoPrivacyButton_PrivacyAndWarningDoNothing()
    {
        UIMainMenu menu = LaunchToMenu();
        // Outside the EU both buttons are hidden, and calling their handlers directly opens
        // nothing and leaves the menu on top.
        Assert.False(menu.Btn_Privacy.gameObject.activeSelf || menu.Btn_GDPRWarning.gameObject.activeSelf);
        menu.ButtonEvent_Privacy();
        menu.ButtonEvent_GDPRWarming();
        Assert.Null(Window<UIGDPR>(EUIName.GDPR));
        Assert.True(UIManager.Instance.CheckTopWindow(EUIName.MainMenu));
    }

    [Fact]
    public void FocusLossWhileOpen_Tracks4()
    {
        LaunchEUToMenu().ButtonEvent_Privacy();
        UIGDPR gdpr = Window<UIGDPR>(EUIName.GDPR);
        gdpr.gameObject.SendMessage("OnApplicationFocus", true);
        Assert.DoesNotContain("[track] gdpr", Output.ToString());
        gdpr.gameObject.SendMessage("OnApplicationFocus", false);
        // Gaining focus tracks nothing, while losing it with the dialog open from the menu tracks
        // code 4.
        Assert.Contains("[track] gdpr 4", Output.ToString());
    }
}

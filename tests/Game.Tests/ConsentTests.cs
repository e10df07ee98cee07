using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// Privacy consent: dialog pages and toggles, stored choices, tracking codes, reminder and warning.
public class ConsentTests : GameTest
{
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
        Assert.True(gdpr.Root_Page[0].activeSelf && GameData.GetGDPR_EUUser() && GameData.GetGDPR_Verify());
        Assert.Equal(0, Time.timeScale);
        gdpr.ButtonEvent_Next(0);
        gdpr.ButtonEvent_Next(1);
        Assert.True(gdpr.Root_Page[2].activeSelf && gdpr.Btn_Switch_Ads[1].activeSelf);
        gdpr.Toggle_Ads.isOn = false;
        gdpr.OnToggle_Ads(false);
        gdpr.ButtonEvent_Accept(2);
        Assert.True(gdpr.Root_Page[3].activeSelf && gdpr.Btn_Switch_Ads[0].activeSelf);
        gdpr.ButtonEvent_Next(3);
        Assert.Null(Window<UIGDPR>(EUIName.GDPR));
        Assert.False(GameData.GetGDPR_ADS());
        Assert.True(GameData.GetGDPR_Analytics());
        Assert.Contains("[track] gdpr 1", Output.ToString());
        Assert.Contains("[ads] consent off", Output.ToString());
        Assert.Equal(1, Time.timeScale);
        Wait(3);
        Assert.Equal("Level1", SceneManager.GetActiveScene().name);
    }

    [Theory]
    [InlineData(false, false, 0)]
    [InlineData(true, false, 1)]
    [InlineData(false, true, 2)]
    [InlineData(true, true, 3)]
    public void Close_TracksChoiceCode_AnalyticsOffStopsTracking(bool analytics, bool ads, int code)
    {
        LaunchEUToMenu().ButtonEvent_Privacy();
        UIGDPR gdpr = Window<UIGDPR>(EUIName.GDPR);
        Assert.True(gdpr.Root_Page[2].activeSelf);
        gdpr.OnToggle_Analytics(analytics);
        gdpr.OnToggle_Ads(ads);
        gdpr.ButtonEvent_Next(3);
        Assert.Contains("[track] gdpr " + code, Output.ToString());
        Assert.Equal(!analytics, Output.ToString().Contains("[appsflyer] stopTracking"));
        Assert.Equal(ads, GameData.GetGDPR_ADS());
        Assert.Equal(analytics, GameData.GetGDPR_Analytics());
    }

    [Fact]
    public void LaterCloseWithChoiceOff_ShowsReminder_ThenWarningButtonReopensDialog()
    {
        LaunchEUToMenu().ButtonEvent_Privacy();
        UIGDPR gdpr = Window<UIGDPR>(EUIName.GDPR);
        gdpr.OnToggle_Ads(false);
        gdpr.ButtonEvent_Next(3);
        Wait(0.1f);
        Assert.NotNull(Window<UIGDPRTips>(EUIName.GDPRTips));
        UIMainMenu menu = Window<UIMainMenu>(EUIName.MainMenu);
        Wait(5);
        Assert.Null(Window<UIGDPRTips>(EUIName.GDPRTips));
        Assert.True(menu.Btn_GDPRWarning.gameObject.activeSelf);
        menu.ButtonEvent_GDPRWarming();
        Assert.True(Window<UIGDPR>(EUIName.GDPR).Root_Page[3].activeSelf);
        Assert.Null(Window<UIMainMenu>(EUIName.MainMenu));
    }

    [Fact]
    public void Reminder_OnlyWhenChoiceOffAndNotShown_TapOpensFirstPage()
    {
        LaunchEUToMenu();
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
        gdpr.ButtonEvent_Accept(0);
        Assert.True(GameData.GetGDPR_Analytics() && GameData.GetGDPR_ADS());
        Assert.Single(Output.ToString().Split('\n'), l => l.StartsWith("[track] gdpr"));
        Assert.Contains("[track] gdpr 3", Output.ToString());
        Assert.DoesNotContain("[appsflyer]", Output.ToString());
    }

    [Fact]
    public void NonEU_NoPrivacyButton_PrivacyAndWarningDoNothing()
    {
        UIMainMenu menu = LaunchToMenu();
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
        Assert.Contains("[track] gdpr 4", Output.ToString());
    }
}

/*
 * Shows a paged consent dialog for analytics and ads while the game is paused, keeping the
 * player's choices in two local flags until it closes. Open loads the stored choices and shows the
 * start page. The button handlers move between pages 0 to 3 and change the flags through the
 * toggle handlers. CloseTrue alone saves and reports the flags, resumes time and opens the next
 * screen; the public Close override is empty, so calling it leaves the window up.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIGDPR : UIWindowBase
{
    public GameObject Background;
    public GameObject[] Root_Page;
    
    public GameObject[] Btn_Switch_Analytics;
    public GameObject[] Btn_Switch_Ads;
    public Toggle Toggle_Analytics;
    public Toggle Toggle_Ads;

    public GameObject[] URL_ios;
    public GameObject[] URL_google;

    /// <summary>
    /// Working copies of the two consents; they can differ from the stored values until CloseTrue
    /// writes them back.
    /// </summary>
    private bool _bAllowAnalytics;
    private bool _bAllowAds;
    
    private int m_StartPage;
    

    public void Open(int page)
    {
        Time.timeScale = 0;
        m_StartPage = page;

        _bAllowAnalytics = GameData.GetGDPR_Analytics();
        _bAllowAds = GameData.GetGDPR_ADS();
        
        if (GameManager.Instance != null)
        {
            GameManager.Instance.HideBannerAds();
        }

        // The iOS link objects are hidden and the Google ones shown every time, whatever the
        // platform.
        foreach (var t in URL_ios)
        {
            t.SetActive(false);
        }
        foreach (var t in URL_google)
        {
            t.SetActive(true);
        }


        Background.SetActive(true);
        ShowPage(m_StartPage);
    }


    /// <summary>
    /// Reports the pending choice as one code, with ads counting 2 and analytics 1: none gives 0,
    /// analytics only 1, ads only 2, both 3.
    /// </summary>
    private void TrackGDPR()
    {
        if (!_bAllowAds && !_bAllowAnalytics)
        {
            RenveVanHelper.Track("gdpr", 0);
        }

        else if (!_bAllowAds && _bAllowAnalytics)
        {
            RenveVanHelper.Track("gdpr", 1);
        }
        else if (_bAllowAds && !_bAllowAnalytics)
        {
            RenveVanHelper.Track("gdpr", 2);
        }
        else if (_bAllowAds && _bAllowAnalytics)
        {
            RenveVanHelper.Track("gdpr", 3);
        }
    }

    
    public override void Close()
    {
    }

    private void CloseTrue()
    {
        base.Close();

        // Read before saving so the old consent decides when to report. If analytics was already
        // allowed, the new choice is sent before it is stored, so a withdrawal is still recorded.
        // If analytics is granted for the first time, it is sent after storing. Example: stored
        // off, choice ads on and analytics off, nothing is sent.
        var bTrackGDPR_Before = GameData.GetGDPR_Analytics();
        
        if (bTrackGDPR_Before)
        {
            TrackGDPR();
        }

        GameData.SetGDPR_ADS(_bAllowAds);
        GameData.SetGDPR_Analytics(_bAllowAnalytics);

        //GDPR 최초 동의일때.
        if(!bTrackGDPR_Before && _bAllowAnalytics)
        {
            
            TrackGDPR();
        }
        
        GameData.InitGDPRState();

        if (GameManager.Instance != null)
        {
            GameManager.Instance.ShowBannerAds();
        }
        Time.timeScale = 1;

        // The key is set on the first completed close only; that time a level loads through the
        // preloading window, and later closes return to the main menu.
        if (PlayerPrefs.GetInt("_GDPR_CLOSE_START_", 0) == 0)
        {
            //처음 동의 완료한 경우
            PlayerPrefs.SetInt("_GDPR_CLOSE_START_", 1);
            UIGamePlay.LevelStartType = EMTLevelStartType.MainMenuStart;
            UIManager.Instance.OpenWindow<UIPreloading>(EUIName.Preloading, (win) =>
            {
                win.OpenLevel(null);
            });
           
        }
        else
        {
            UIManager.Instance.CloseAllWindow();
            UIManager.Instance.GDPRTipsCheckShow();
            UIManager.Instance.OpenWindow<UIMainMenu>(EUIName.MainMenu);
        }
        
    }

    private void ShowPage(int index)
    {
        for (var i = 0; i < Root_Page.Length; i++)
        {
            Root_Page[i].SetActive(i == index);
        }

        // Page 2 holds the toggles, so they and the switch graphics are refreshed from the flags
        // each time it is shown.
        if (index == 2)
        {
            Toggle_Analytics.isOn = _bAllowAnalytics;
            Toggle_Ads.isOn = _bAllowAds;
            OnToggle_Analytics(Toggle_Analytics.isOn);
            OnToggle_Ads(Toggle_Ads.isOn);
        }
    }

    #region Button Event
    /// <summary>
    /// Pages 0 and 1 accept both consents and close. On page 2, which reads the Toggle controls
    /// rather than the flags, any toggle left off leads to page 3; accepting there returns to page
    /// 2.
    /// </summary>
    public void ButtonEvent_Accept(int page)
    {
        switch (page)
        {
            case 0:
                OnToggle_Analytics(true);
                OnToggle_Ads(true);
                CloseTrue();

                break;
            case 1:
                OnToggle_Analytics(true);
                OnToggle_Ads(true);
                CloseTrue();
                break;
            case 2:
                if (!Toggle_Analytics.isOn || !Toggle_Ads.isOn)
                {
                    ShowPage(3);
                }
                else
                {
                    CloseTrue();
                }
                break;
            case 3:
                ShowPage(2);
                break;
        }
    }

    /// <summary>
    /// Moves 0 to 1, 1 to 2 and 2 back to 1; on page 3 it closes with whatever partial choice the
    /// flags hold.
    /// </summary>
    public void ButtonEvent_Next(int page)
    {
        switch (page)
        {
            case 0:
                ShowPage(1);
                break;
            case 1:
                ShowPage(2);
                break;
            case 2:
                ShowPage(1);
                break;
            case 3:
                CloseTrue();
                break;
        }
    }

    /// <summary>
    /// Element 0 is shown when off and element 1 when on, so each switch array needs at least two
    /// entries.
    /// </summary>
    public void OnToggle_Analytics(bool on)
    {
        Btn_Switch_Analytics[0].SetActive(!on);
        Btn_Switch_Analytics[1].SetActive(on);

        _bAllowAnalytics = on;
    }

    public void OnToggle_Ads(bool on)
    {
        Btn_Switch_Ads[0].SetActive(!on);
        Btn_Switch_Ads[1].SetActive(on);

        _bAllowAds = on;
    }

    public void ButtonEvent_URL(Text text)
    {
        Application.OpenURL(text.text);
    }

    private void OnApplicationFocus(bool focus)
    {
        if(!focus && GameData.GetGDPR_Analytics())
        {
            // Code 4 is sent when the app loses focus while this window exists, if analytics
            // was allowed.
            RenveVanHelper.Track("gdpr", 4);
        }
    }
    #endregion
}

/*
 * Drives the main menu window. On start it settles which level the play button will open, labels
 * it, and sets the background and character position from that level's chapter. It also sets the
 * sound, music and debug toggles and the privacy buttons. Instance is set in Awake so other code
 * can reach the live menu. Each button handler plays the click sound and a vibration. Handlers
 * that leave the menu close it, or every window, before opening the next one.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMainMenu : UIWindowBase
{
    public static UIMainMenu Instance { get; private set; }
    [Header("Binding")]
    public Transform Root_PlayerInfo;
    public Button Btn_GDPRWarning;
    public Button Btn_Privacy;
    [Space]
    public GameObject Root_SettingButton;
    public Text Label_LevelNum;
    public Button[] Btn_Audio;
    public Button[] Btn_BGM;
    public Button[] Btn_Vibrate;
    public Button Btn_Debug;

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }

    private void Start()
    {
        // The warning button is only evaluated when no GDPR tips window is open.
        if (UIManager.Instance.GetOpenWindow<UIGDPRTips>(EUIName.GDPRTips) == null)
        {
            CheckGDPRWarning();
        }

        // Keeps the saved progress in range. Example with 50 levels: a saved index of 57 becomes
        // 50. Since 50 is not below 50, the last played level is shown, and a last-play value of
        // 50 or more resets to 0. A saved index below the count is shown and also recorded as last
        // played.
        if (GameData.GetLevelIndex() > LevelSetting.Instance.Levels.Count)
        {
            GameData.SetLevelIndex(LevelSetting.Instance.Levels.Count);
        }
        if (GameData.GetLevelLastPlay() >= LevelSetting.Instance.Levels.Count)
        {
            GameData.SetLevelLastPlay(0);
        }
        LevelConfig level = null;
        if (GameData.GetLevelIndex() < LevelSetting.Instance.Levels.Count)
        {
            level = LevelSetting.Instance.GetLevelByIndex(GameData.GetLevelIndex());
            GameData.SetLevelLastPlay(level.Index);
        }
        else
        {
            level = LevelSetting.Instance.GetLevelByIndex(GameData.GetLevelLastPlay());
        }
        // The label shows Index + 1, so level Index 0 reads as level 1 in the localized format.
        Label_LevelNum.text = string.Format(LocalizationSetting.Instance.GetString("2006"), level.Index + 1);
        LevelChapterConfig chapterConfig = LevelSetting.Instance.GetLevelChapter(level);

        // Both lookups are by scene object name, so objects named UIBackground and Character must
        // exist or these lines throw.
        RawImage bg = GameObject.Find("UIBackground").GetComponentInChildren<RawImage>();
        bg.texture = chapterConfig.MainBackground;
        GameObject character = GameObject.Find("Character");
        character.transform.position = chapterConfig.CharacterPosition;

        // Each pair holds two buttons: element 0 is shown while muted (flag 1) and element 1 while
        // not muted. Exactly one of each pair is visible.
        Btn_Audio[0].gameObject.SetActive(PlayerPrefs.GetInt("isSound2DMuteSoundEffect", 0) == 1);
        Btn_Audio[1].gameObject.SetActive(PlayerPrefs.GetInt("isSound2DMuteSoundEffect", 0) == 0);
        Btn_BGM[0].gameObject.SetActive(PlayerPrefs.GetInt("isSound2DMuteBackground", 0) == 1);
        Btn_BGM[1].gameObject.SetActive(PlayerPrefs.GetInt("isSound2DMuteBackground", 0) == 0);
        Btn_Vibrate[0].gameObject.SetActive(!GameData.GetVibrate());
        Btn_Vibrate[1].gameObject.SetActive(GameData.GetVibrate());
        Btn_Vibrate[0].gameObject.SetActive(false);
        Btn_Vibrate[1].gameObject.SetActive(false);
        Btn_Privacy.gameObject.SetActive(GameData.GetGDPR_EUUser());
        Btn_Debug.gameObject.SetActive(GameSetting.Test_ShowGMTools);
        UIManager.CreatPlayerInfoItem(Root_PlayerInfo);
    }

    public void CheckGDPRWarning()
    {
        // Shown only for EU users who still lack either the ads consent or the analytics consent.
        Btn_GDPRWarning.gameObject.SetActive(GameData.GetGDPR_EUUser() && (!GameData.GetGDPR_ADS() || !GameData.GetGDPR_Analytics()));
    }

    private void ActivePlayerInfo(bool active)
    {
        Root_PlayerInfo.gameObject.SetActive(active);
    }

    public override void Close()
    {
        base.Close();
        // Cross ads are cancelled whenever the menu closes.
        UIManager.CancleCrossAds();
    }

    public void ButtonEvent_Setting()
    {
        Root_SettingButton.SetActive(!Root_SettingButton.activeSelf);
        Common.PlaySoundEffect("Common:button");
        TUtility.Vibrate(1);
    }

    public void ButtonEvent_StartGame()
    {
        // The start type MainMenuStart lets OpenLevel play the level's opening cutscene. OpenLevel
        // is called without a config, so it picks the saved level by the same clamping rules as
        // Start.
        Close();
        UIGamePlay.LevelStartType = EMTLevelStartType.MainMenuStart;
        UIManager.Instance.OpenWindow<UIPreloading>(EUIName.Preloading, (win) =>
        {
            win.OpenLevel();
        });
        Common.PlaySoundEffect("Common:button");
        TUtility.Vibrate(1);
    }

    public void ButtonEvent_Level()
    {
        Close();
        UIManager.Instance.OpenWindow<UILevel>(EUIName.Level, null);
        Common.PlaySoundEffect("Common:button");
        TUtility.Vibrate(1);
    }

    public void ButtonEvent_Share()
    {
        Common.PlaySoundEffect("Common:button");
        TUtility.Vibrate(1);
        UIManager.GameShare();
    }

    public void ButtonEvent_GameCenter()
    {
        Common.PlaySoundEffect("Common:button");
        TUtility.Vibrate(1);
    }

    public void ButtonEvent_NoAds()
    {
        Common.PlaySoundEffect("Common:button");
        TUtility.Vibrate(1);
    }

    public void ButtonEvent_Shop()
    {
        Common.PlaySoundEffect("Common:button");
        TUtility.Vibrate(1);
    }

    public void ButtonEvent_Skin()
    {
        Common.PlaySoundEffect("Common:button");
        TUtility.Vibrate(1);
        UIManager.Instance.CloseAllWindow();
        UIManager.Instance.OpenWindow<UISkin>(EUIName.Skin, null);
    }

    public void ButtonEvent_Privacy()
    {
        // Only EU users get the privacy window. This handler and ButtonEvent_GDPRWarming differ
        // only in the value passed to Open.
        if (!GameData.GetGDPR_EUUser())
        {
            return;
        }
        UIManager.Instance.CloseAllWindow();
        UIManager.Instance.OpenWindow<UIGDPR>(EUIName.GDPR, (win) =>
        {
            win.Open(2);
        });
        Common.PlaySoundEffect("Common:button");
        TUtility.Vibrate(1);
    }

    public void ButtonEvent_GDPRWarming()
    {
        if (!GameData.GetGDPR_EUUser())
        {
            return;
        }
        UIManager.Instance.CloseAllWindow();
        UIManager.Instance.OpenWindow<UIGDPR>(EUIName.GDPR, (win) =>
        {
            win.Open(3);
        });
        Common.PlaySoundEffect("Common:button");
        TUtility.Vibrate(1);
    }

    public void ButtonEvent_Vibrate(bool on)
    {
        GameData.SetVibrate(on);
        Btn_Vibrate[0].gameObject.SetActive(!on);
        Btn_Vibrate[1].gameObject.SetActive(on);
        Common.PlaySoundEffect("Common:button");
        TUtility.Vibrate(1);
    }

    public void ButtonEvent_Audio(bool on)
    {
        WJSound2D.MuteSoundEffect = !on;
        Btn_Audio[0].gameObject.SetActive(!on);
        Btn_Audio[1].gameObject.SetActive(on);
        Common.PlaySoundEffect("Common:button");
        TUtility.Vibrate(1);
    }

    public void ButtonEvent_BGM(bool on)
    {
        WJSound2D.MuteBackground = !on;
        Btn_BGM[0].gameObject.SetActive(!on);
        Btn_BGM[1].gameObject.SetActive(on);
        Common.PlaySoundEffect("Common:button");
        TUtility.Vibrate(1);
    }

    public void ButtonEvent_GM_ClearData()
    {
        // Clears every PlayerPrefs key, including the mute flags that Start reads.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
    }

    public void ButtonEvent_Debug()
    {
        UIManager.Instance.CloseAllWindow();
        UIManager.Instance.OpenWindow<UISetting>(EUIName.Setting, null);
    }
}

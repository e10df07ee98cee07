/*
 * Handles the settings window, which holds sound, music and vibration toggles, a privacy entry,
 * and test tools that appear only when GameSetting.Test_ShowGMTools is set. The test tools cycle
 * the A/B game mode, toggle the HintNoVideo flag, and jump straight to a typed level number.
 * Closing always reopens the main menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISetting : UIWindowBase
{
    public Button Btn_GM_ABTest;
    public Button Btn_GM_HintNoVideo;
    public Button[] Btn_Audio;
    public Button[] Btn_BGM;
    public Button[] Btn_Vibrate;
    public Text Label_GM_ABTest;
    public Text Label_GM_HintNoVideo;
    public InputField Input_GM_Level;

    private void Start()
    {
        // Element 0 of each pair shows while muted and element 1 while not, which matches the main
        // menu's toggles.
        Btn_Audio[0].gameObject.SetActive(PlayerPrefs.GetInt("isSound2DMuteSoundEffect", 0) == 1);
        Btn_Audio[1].gameObject.SetActive(PlayerPrefs.GetInt("isSound2DMuteSoundEffect", 0) == 0);
        Btn_BGM[0].gameObject.SetActive(PlayerPrefs.GetInt("isSound2DMuteBackground", 0) == 1);
        Btn_BGM[1].gameObject.SetActive(PlayerPrefs.GetInt("isSound2DMuteBackground", 0) == 0);
        Btn_Vibrate[0].gameObject.SetActive(!GameData.GetVibrate());
        Btn_Vibrate[1].gameObject.SetActive(GameData.GetVibrate());
        Btn_Vibrate[0].gameObject.SetActive(false);
        Btn_Vibrate[1].gameObject.SetActive(false);
        Btn_GM_HintNoVideo.gameObject.SetActive(GameSetting.Test_ShowGMTools);
        Input_GM_Level.gameObject.SetActive(GameSetting.Test_ShowGMTools);
        Btn_GM_ABTest.gameObject.SetActive(GameSetting.Test_ShowGMTools);
        // The label shows the test version and the current game mode, and is refreshed after each
        // cycle.
        Label_GM_ABTest.text = GameData.Version_ABTest + "-" + GameData.ABGameType.ToString();
        Label_GM_HintNoVideo.text = "HintNoVideo: " + GameSetting.GM_HintNoVideo;
    }

    public override void Close()
    {
        base.Close();
        UIManager.Instance.OpenWindow<UIMainMenu>(EUIName.MainMenu, null);
    }

    public void ButtonEvent_Close()
    {
        Close();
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

    public void ButtonEvent_Restore()
    {
        Common.PlaySoundEffect("Common:button");
        TUtility.Vibrate(1);
    }

    public void ButtonEvent_Privacy()
    {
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

    public void ButtonEvent_GM_ABTest()
    {
        // Steps to the next mode and wraps at the member count, treating the enum members as 0 to
        // count-1. Example: with three members and the current value 2, the index becomes 3 and
        // wraps to 0.
        int count = System.Enum.GetValues(typeof(GameData.GameModeType)).Length;
        int index = (int)GameData.ABGameType + 1;
        if(index >= count)
        {
            index = 0;
        }
        GameData.SetTestModeABType((GameData.GameModeType)index);
        Label_GM_ABTest.text = GameData.Version_ABTest + "-" + GameData.ABGameType.ToString();
    }

    public void OnEndInputLevel(string input)
    {
        UIManager.Instance.CloseAllWindow();
        int index = 0;
        int.TryParse(input, out index);
        // The typed number is 1-based. Example with 50 levels: "1" opens level 0, "999" clamps to
        // 49, and text that fails to parse leaves 0, which clamps to 0.
        index = Mathf.Clamp(index - 1, 0, LevelSetting.Instance.Levels.Count - 1);
        UIManager.Instance.OpenWindow<UIPreloading>(EUIName.Preloading, (win) =>
        {
            win.OpenLevel(LevelSetting.Instance.GetLevelByIndex(index));
        });
    }

    public void Button_HintNoVideo()
    {
        // Toggles the test flag and shows the new value on the label.
        GameSetting.GM_HintNoVideo = !GameSetting.GM_HintNoVideo;
        Label_GM_HintNoVideo.text = "HintNoVideo: " + GameSetting.GM_HintNoVideo;
    }

    public void ButtonEvent_URL(string url)
    {
        Application.OpenURL(url);
    }

    public void ButtonEvent_PrivacyGarveren()
    {
        WJUtils.OpenURL("https://www.selsalia.example/privacy/selsalia.html", true);
        Common.PlaySoundEffect("Common:button");
        TUtility.Vibrate(1);
    }
}

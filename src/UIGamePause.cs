/*
 * Pauses the game while open and shows the stored sound, music and vibration settings as paired on
 * and off buttons. Each handler writes its setting and swaps which button of the pair is visible.
 * Close resumes time at scale 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGamePause : UIWindowBase
{
    public Button[] Btn_Audio;
    public Button[] Btn_BGM;
    public Button[] Btn_Vibrate;

    void Start()
    {
        Time.timeScale = 0;
        // Element 0 is the muted state, shown when the stored value is 1; element 1 is shown when
        // it is 0. The keys are read directly here, while changes go through the WJSound2D
        // properties.
        Btn_Audio[0].gameObject.SetActive(PlayerPrefs.GetInt("isSound2DMuteSoundEffect", 0) == 1);
        Btn_Audio[1].gameObject.SetActive(PlayerPrefs.GetInt("isSound2DMuteSoundEffect", 0) == 0);
        Btn_BGM[0].gameObject.SetActive(PlayerPrefs.GetInt("isSound2DMuteBackground", 0) == 1);
        Btn_BGM[1].gameObject.SetActive(PlayerPrefs.GetInt("isSound2DMuteBackground", 0) == 0);
        Btn_Vibrate[0].gameObject.SetActive(!GameData.GetVibrate());
        Btn_Vibrate[1].gameObject.SetActive(GameData.GetVibrate());
    }

    public override void Close()
    {
        base.Close();
        // Resumes time after closing, so both the close and continue buttons unpause.
        Time.timeScale = 1.0f;
    }

    #region Button Event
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
        // The argument means sound enabled, so the mute flag takes its inverse.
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

    public void ButtonEvent_Main()
    {
        UIManager.Instance.ReturnMainMenu();
        Common.PlaySoundEffect("Common:button");
        TUtility.Vibrate(1);
    }

    public void ButtonEvent_Continue()
    {
        Close();
        Common.PlaySoundEffect("Common:button");
        TUtility.Vibrate(1);
    }

    public void ButtonEvent_PrivacyGarveren()
    {
        WJUtils.OpenURL("https://www.privacy.example/privacy/policy.html", true);
        Common.PlaySoundEffect("Common:button");
        TUtility.Vibrate(1);
    }
    #endregion
}

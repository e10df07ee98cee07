/*
 * Shows the result of a finished level and sends the player on to the next step. Open picks the
 * win or lose layout and computes the shown IQ score. On a win it also awards coins and animates
 * skin progress through two coroutines, and plays an insert ad that pauses time through
 * SetTimeScale. On a loss with hint steps, Update runs a ten-second countdown that reloads the
 * level when it expires. The button handlers set UIGamePlay.LevelStartType and sometimes
 * AdsManager.OnSceneLoadAds before opening the preloading window or returning to the main menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIGameOver : UIWindowBase
{
    public Button Btn_Main;
    public Button Btn_Countinue;
    public Button Btn_Replay;
    public Button Btn_MoreCoin;

    public Button Btn_TimeScaleMask;

    public GameObject[] Root_Result;
    public GameObject[] Root_LoseType;

    public Image Im_SkinProgress;
    public Image Im_HintProgress;
    public Image Im_GetCoin;
    public Text Label_IQ;
    public Text Label_SkinProgress;
    public Text Label_HintProgress;

    /// <summary>
    /// Skin being earned, its progress before this win, and whether this win completes it; set in
    /// Open and read by the coroutines.
    /// </summary>
    SkinConfig m_CurrentSkin;
    float m_OldSkinProgress;
    bool b_IsUnlockSkin;
    public void Open(bool win)
    {
        // Score starts at 150 on a win or 70 on a loss and drops by 2 per unit of GameTime; only a
        // win is clamped to 70..150. Example: a win with GameTime 30 gives 90, with GameTime 50
        // gives 50, raised to 70; a loss with GameTime 10 gives 50.
        var time=(win ? 150 : 70)-GameManager.Instance.GameTime*2;
        if (win)
        {
            UIManager.CreatPlayerInfoItem(transform);
            time = Mathf.Clamp(time, 70, 150);
            StartCoroutine(AddWinCoin());

            // Progress is shown only while some skin is still unowned; otherwise the bar's parent
            // is hidden.
            if (SkinManager.Instance.GetOwnSkinCount() < SkinSetting.Instance.Skins.Length)
            {
                m_CurrentSkin = SkinSetting.Instance.Skins[SkinManager.Instance.CurrentProgressIndex];
                // Captured before AddProgress so the animation starts from the value before this
                // win.
                m_OldSkinProgress = SkinManager.Instance.CurrentProgressValue;
                Im_SkinProgress.fillAmount = m_OldSkinProgress / 100;
                Label_SkinProgress.text = m_OldSkinProgress + "%";
                if (SkinManager.Instance.SkinConfigProgress > 0)
                {
                    int newProgress = SkinManager.Instance.AddProgress(SkinManager.Instance.SkinConfigProgress);
                    StartCoroutine(UpdateSkinProgress(newProgress));
                    // The flag is set after AddWinCoin starts, but that coroutine reads it only
                    // after more than a second of waiting, so it sees the value.
                    if (newProgress >= 100)
                        b_IsUnlockSkin = true;
                }              
            }
            else
            {
                Im_SkinProgress.transform.parent.gameObject.SetActive(false);
            }
        }
        else
        {
            // Loss layout 0, which also drives the countdown in Update, is used only when the
            // level has hint steps.
            var isShowHintPlug = GameManager.Instance.m_PlugHintStep != null && GameManager.Instance.m_PlugHintStep.Length > 0;
            Root_LoseType[0].SetActive(isShowHintPlug);
            Root_LoseType[1].SetActive(!isShowHintPlug);
        }

        Label_IQ.text = string.Format(LocalizationSetting.Instance.GetString("2002"), Math.Round(time, 1).ToString("0.0"));
        
        Root_Result[0].SetActive(win);
        Root_Result[1].SetActive(!win);
        Common.PlaySoundEffect(win ? "Common:win" : "Common:fail");

        RenveVanHelper.Track("levelEnd", GameManager.Instance.GameTime, win ? 1 : 0,
            GameManager.Instance.GetPlugSequence(),
            GameManager.Instance.IsNowLevelHint ? 1 : 0);

        if (win)
        {
            DeltaDNAEventHelper.TrackLevelCompleteEvent(RenveVanHelper.Level, (int)GameManager.Instance.GameTime, -1, -1);
            AdsManager.ShowInsertAds(AdsManager.EInserType.LevelWin, () =>
            {
                SetTimeScale(true);
            }, () =>
            {
                SetTimeScale(false);
            });
        }
        else
        {
            DeltaDNAEventHelper.TrackLevelFailEvent(RenveVanHelper.Level, -1);
        }
    }

    /// <summary>
    /// Waits to the end of the frame before granting 50 coins from the coin image's position, then
    /// after one second opens the skin unlock window if this win reached 100.
    /// </summary>
    IEnumerator AddWinCoin()
    {
        yield return new WaitForEndOfFrame();
        GameData.SetCoin(50, Im_GetCoin.transform.position, true);

        yield return new WaitForSeconds(1.0f);
        if(b_IsUnlockSkin)
        {
            UIManager.Instance.OpenWindow<UISkinUnlock>(EUIName.SkinUnlock,  (win) =>
            {
                win.Open(m_CurrentSkin);
            });
        }              
    }

    /// <summary>
    /// After a half-second delay the bar moves from the old to the new value over 0.5 s in
    /// whole-number steps; from 40 to 70, at 0.25 s it shows 55. The last assignment sets the exact
    /// target in case the final frame stops short.
    /// </summary>
    IEnumerator UpdateSkinProgress(int newProgress)
    {
        yield return new WaitForSeconds(0.5f);
        float duration = 0;
        yield return new WaitWhile(() => 
        {
            duration += Time.deltaTime;
            int value = (int)Mathf.Lerp(m_OldSkinProgress, newProgress, duration / 0.5f);
            Im_SkinProgress.fillAmount = value / 100.0f;
            Label_SkinProgress.text =  value + "%";
            return duration < 0.5f;
        });
        Im_SkinProgress.fillAmount = newProgress / 100.0f;
        Label_SkinProgress.text = newProgress + "%";
    }

    /// <summary>
    /// True stops time and shows the mask button, false resumes. The win ad passes true in its
    /// first callback and false in its second, and ButtonEvent_ResetTimeScale also resumes.
    /// </summary>
    void SetTimeScale(bool open)
    {
        Time.timeScale = open ? 0 : 1;
        Btn_TimeScaleMask.gameObject.SetActive(open);
    }

    public override void Close()
    {
        base.Close();
    }

    float hintTime = 10;
    private void Update()
    {
        if(Root_LoseType[0].activeSelf)
        {
            // Counts down from 10 only while loss layout 0 is active, with the fill and the
            // rounded-up number following it. It uses scaled time, so it stalls at time scale 0.
            // Once it reaches 0 the inner block runs just once, because the outer check then
            // fails, and reloads the current level with an ad stored for the scene load.
            if(hintTime > 0)
            {
                hintTime -= Time.deltaTime;
                Im_HintProgress.fillAmount = hintTime / 10;
                Label_HintProgress.text = string.Empty + Mathf.CeilToInt(hintTime);
                if(hintTime <= 0)
                {
                    AdsManager.OnSceneLoadAds = () => {
                        AdsManager.ShowInsertAds(AdsManager.EInserType.OverCountDown, null, null);
                    };
                    DeltaDNAEventHelper.TrackLevelReplayEvent(RenveVanHelper.Level);
                    UIGamePlay.LevelStartType = EMTLevelStartType.GameOverFailCountDown;
                    UIManager.Instance.OpenWindow<UIPreloading>(EUIName.Preloading, (win) => {
                        win.OpenLevel(GameManager.CurrentLevel);
                    });
                }
            }
        }
    }

    #region Button Event

    public void ButtonEvent_Continue()
    {
        Common.PlaySoundEffect("Common:button");
        TUtility.Vibrate(1);

        UIGamePlay.LevelStartType = EMTLevelStartType.GameOverContinue;
        // The next level is looked up first but used only when the current level is not the last
        // in the list; the last level returns to the main menu. With an ending cutscene, the same
        // choice is made after it plays.
        LevelConfig config = LevelSetting.Instance.GetLevelByIndex(GameManager.CurrentLevel.Index + 1);
        if(GameManager.CurrentLevel.AnimeEnding != null)
        {
            CutScenesManager.PlayCutScenes(GameManager.CurrentLevel.AnimeEnding, () =>
            {
                if (GameManager.CurrentLevel == LevelSetting.Instance.Levels[LevelSetting.Instance.Levels.Count - 1])
                {
                    UIManager.Instance.ReturnMainMenu();
            }
                else
                {
                    UIManager.Instance.OpenWindow<UIPreloading>(EUIName.Preloading, (win) =>
                    {
                        win.OpenLevel(config);
                    });
                }
            });
        }
        else
        {
        if (GameManager.CurrentLevel == LevelSetting.Instance.Levels[LevelSetting.Instance.Levels.Count - 1])
        {
            UIManager.Instance.ReturnMainMenu();
        }
        else
        {
            UIManager.Instance.OpenWindow<UIPreloading>(EUIName.Preloading, (win) =>
            {
                win.OpenLevel(config);
            });
        }
    }
    }

    public void ButtonEvent_MoreCoin()
    {
        Common.PlaySoundEffect("Common:button");
        TUtility.Vibrate(1);
        // A completed reward grants 200 coins and hides the button, so the bonus can be taken once
        // per window.
        AdsManager.ShowRewardAds(AdsManager.ERewardVideoType.GameOverMoreCoin, null, (success) =>
        {
            if(success)
            {
                GameData.SetCoin(200, Btn_MoreCoin.transform.position, true);
                Btn_MoreCoin.gameObject.SetActive(false);
            }
        });
    }

    public void ButtonEvent_WinReplay()
    {
        Common.PlaySoundEffect("Common:button");
        TUtility.Vibrate(1);
        DeltaDNAEventHelper.TrackLevelReplayEvent(RenveVanHelper.Level);
        UIGamePlay.LevelStartType = EMTLevelStartType.GameOverWinReplay;
        UIManager.Instance.OpenWindow<UIPreloading>(EUIName.Preloading, (win) =>
        {
            win.OpenLevel(GameManager.CurrentLevel);
        });
    }

    public void ButtonEvent_Hint()
    {
        Common.PlaySoundEffect("Common:button");
        TUtility.Vibrate(1);
        // Only a completed rewarded ad replays the level with GameManager.IsShowHint set.
        AdsManager.ShowRewardAds(AdsManager.ERewardVideoType.GameOverFailHint, null, (success) => 
        {
            if(success)
            {
                DeltaDNAEventHelper.TrackLevelReplayEvent(RenveVanHelper.Level);
                UIGamePlay.LevelStartType = EMTLevelStartType.GameOverHintReplay;
                GameManager.IsShowHint = true;
                UIManager.Instance.OpenWindow<UIPreloading>(EUIName.Preloading, (win) =>
                {
                    win.OpenLevel(GameManager.CurrentLevel);
                });
            }
        });
    }

    public void ButtonEvent_Replay()
    {
        Common.PlaySoundEffect("Common:button");
        TUtility.Vibrate(1);
        DeltaDNAEventHelper.TrackLevelReplayEvent(RenveVanHelper.Level);
        UIGamePlay.LevelStartType = EMTLevelStartType.GameOverFailReplay;
        UIManager.Instance.OpenWindow<UIPreloading>(EUIName.Preloading, (win) =>
        {
            win.OpenLevel(GameManager.CurrentLevel);
        });
    }

    public void ButtonEvent_NoThanks()
    {
        Common.PlaySoundEffect("Common:button");
        TUtility.Vibrate(1);
        DeltaDNAEventHelper.TrackLevelReplayEvent(RenveVanHelper.Level);
        // The ad is stored in OnSceneLoadAds instead of being shown here.
        AdsManager.OnSceneLoadAds = () => {
            AdsManager.ShowInsertAds(AdsManager.EInserType.OverNoThanks, null, null);
        };
        UIGamePlay.LevelStartType = EMTLevelStartType.GameOverFailNoThanks;
        UIManager.Instance.OpenWindow<UIPreloading>(EUIName.Preloading, (win) =>
        {
            win.OpenLevel(GameManager.CurrentLevel);
        });
    }

    public void ButtonEvent_Main()
    {
        AdsManager.OnSceneLoadAds = () => {
            AdsManager.ShowInsertAds(AdsManager.EInserType.OverReturnMain, null, null);
        };
        UIManager.Instance.ReturnMainMenu();
        Common.PlaySoundEffect("Common:button");
        TUtility.Vibrate(1);
    }

    public void ButtonEvent_ResetTimeScale()
    {
        SetTimeScale(false);
    }

    public void ButtonEvent_Rate()
    {
        Common.PlaySoundEffect("Common:button");
        Application.OpenURL("market://details?id=com.example.pullhimout");
    }

    public void ButtonEvent_Share()
    {
        TUtility.Vibrate(1);
        Common.PlaySoundEffect("Common:button");
        UIManager.GameShare();
    }

    /// <summary>
    /// Only plays the button sound.
    /// </summary>
    public void ButtonEvent_Rank()
    {
        Common.PlaySoundEffect("Common:button");
    }
    #endregion
}

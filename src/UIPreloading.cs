using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Shows animated loading dots, starts the chosen level, and fades out on close instead of
/// vanishing.
/// </summary>
public class UIPreloading : UIWindowBase
{
    /// <summary>
    /// m_Duration is the seconds per dot step, m_PointMaxNum is the most dots shown, and
    /// m_CloseDutation is the fade-out length.
    /// </summary>
    public float m_Duration = 0.1f;
    public int m_PointMaxNum = 3;
    public float m_CloseDutation = 2f;

    public CanvasGroup m_Group;
    public Text Label_Txt;

    private AsyncOperation m_Operation;

    private void Start()
    {
        StartCoroutine(PreLoad());
    }

    public void OpenLevel(LevelConfig config = null)
    {
        // With no config, the same clamping as the main menu picks the level: the saved index if
        // it is in range, otherwise the last played one.
        if (config == null)
        {
            if (GameData.GetLevelIndex() > LevelSetting.Instance.Levels.Count)
            {
                GameData.SetLevelIndex(LevelSetting.Instance.Levels.Count);
            }
            if (GameData.GetLevelLastPlay() >= LevelSetting.Instance.Levels.Count)
            {
                GameData.SetLevelLastPlay(0);
            }
            if (GameData.GetLevelIndex() < LevelSetting.Instance.Levels.Count)
            {
                config = LevelSetting.Instance.GetLevelByIndex(GameData.GetLevelIndex());
                GameData.SetLevelLastPlay(config.Index);
            }
            else
            {
                config = LevelSetting.Instance.GetLevelByIndex(GameData.GetLevelLastPlay());
            }
        }

        // The opening cutscene plays only when one exists and the start type is MainMenuStart,
        // GameOverContinue or None. The scene loads in its callback, after the cutscene.
        if (config.AnimeOpening != null &&
            (UIGamePlay.LevelStartType == EMTLevelStartType.MainMenuStart ||
             UIGamePlay.LevelStartType == EMTLevelStartType.GameOverContinue ||
             UIGamePlay.LevelStartType == EMTLevelStartType.None)
        )
        {
            CutScenesManager.PlayCutScenes(config.AnimeOpening, () =>
            {
                GameManager.SetConfigToLoadScene(config, false);
            });
        }
        else
        {
            GameManager.SetConfigToLoadScene(config, false);
        }
    }

    IEnumerator PreLoad()
    {
        float duration = m_Duration;
        int count = 1;
        yield return new WaitWhile(() =>
        {
            duration -= Time.unscaledDeltaTime;
            if (duration <= 0)
            {
                // PadRight(count) yields count dots. With a maximum of 3, the text cycles 1, 2, 3,
                // 1 dots, one step every m_Duration unscaled seconds.
                Label_Txt.text = ".".PadRight(count, '.');
                count += 1;
                if (count > m_PointMaxNum)
                {
                    count = 1;
                }
                duration = m_Duration;
            }
            // The predicate always returns true, so the dots keep animating until the object's
            // coroutines stop.
            return true;
        });
    }

    public override void Close()
    {
        // The base close runs at the end of CloseAlpha, so the window stays until the fade
        // completes.
        StartCoroutine(CloseAlpha());
    }

    private IEnumerator CloseAlpha()
    {
        yield return new WaitForEndOfFrame();
        float duration = m_CloseDutation;
        yield return new WaitWhile(() =>
        {
            // Steps by the frame's unscaled time; the alpha goes from 1 to 0 over the whole duration.
            duration -= Time.unscaledDeltaTime;
            m_Group.alpha = Mathf.Lerp(1, 0, 1 - duration / m_CloseDutation);
            return duration > 0;
        });
        base.Close();
    }
}

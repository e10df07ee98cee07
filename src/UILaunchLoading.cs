/*
 * Shows a loading slider that fills over three seconds, and closes once that time has passed and
 * the helper reports it is initialized. On close, the opening cutscene plays if it has not been
 * marked as played, and the main menu is shown afterwards.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UILaunchLoading : UIWindowBase
{
    public Slider m_Slider;

    private IEnumerator Start()
    {
        m_Slider.value = 0;
        float duration = 0;
        yield return new WaitUntil(() =>
        {
            duration += Time.deltaTime;
            // Mathf.Lerp clamps its factor, so the bar holds at 1 while initialization is still
            // pending after three seconds.
            m_Slider.value = Mathf.Lerp(0, 1, duration / 3);
            return duration >= 3 && MagicTavernHelper.IsInited;
        });
        Close();
    }

    public override void Close()
    {
        base.Close();
        if (CutScenesManager.GetCutScenesPlayed(CutScenesManager.ECutScenesType.Opening))
        {
            UIManager.Instance.ReturnMainMenu(null);
        }
        else
        {
            CutScenesManager.PlayCutScenes(GameSetting.CutSceneOpening, () =>
            {
                // The played flag is set inside the completion callback, just before the menu
                // returns.
                CutScenesManager.SetCutScenesPlayed(CutScenesManager.ECutScenesType.Opening);
                UIManager.Instance.ReturnMainMenu(null);
            });
        }
    }
}

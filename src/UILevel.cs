/*
 * Fills the scroll list with one chapter entry per configured chapter, then animates the scroll to
 * the chapter that holds the saved level. The close button returns to the main menu.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UILevel : UIWindowBase
{
    public PartLevelChapter Obj_Item;
    public ScrollRect m_Scroll;

    public void ButtonEvent_Close()
    {
        Close();
        UIManager.Instance.OpenWindow<UIMainMenu>(EUIName.MainMenu, null);
        Common.PlaySoundEffect("Common:button");
        TUtility.Vibrate(1);
    }

    private void Start()
    {
        int index = GameData.GetLevelIndex();
        int chapterIndex = 0;
        for (int i = 0; i < LevelSetting.Instance.Chapters.Length; i++)
        {
            LevelChapterConfig chapterConfig = LevelSetting.Instance.Chapters[i];
            PartLevelChapter item = Instantiate(Obj_Item, m_Scroll.content);
            item.Init(i, chapterConfig);

            // A chapter matches when the saved index lies between the Index values of its first
            // and last level, so every chapter needs at least one level. The last match wins, and
            // with no match the list stays on chapter 0.
            if (index >= chapterConfig.Levels[0].Index
               && index <= chapterConfig.Levels[chapterConfig.Levels.Length - 1].Index)
            {
                chapterIndex = i;
            }
        }
        StartCoroutine(MoveToSelect(chapterIndex));
    }

    private IEnumerator MoveToSelect(int index)
    {
        // Waiting one frame lets the layout group size the new entries before their heights are
        // read.
        yield return new WaitForEndOfFrame();
        float spacing = m_Scroll.content.GetComponent<VerticalLayoutGroup>().spacing;
        float itemRectHeight = 0f;
        float scollHeigh = m_Scroll.GetComponent<RectTransform>().rect.height - itemRectHeight - spacing;
        float contentHeigh = m_Scroll.content.rect.height - itemRectHeight - spacing - scollHeigh;
        float preHeigh = 0;
        for (int i = 0; i < index; i++)
        {
            preHeigh += m_Scroll.content.GetChild(i).GetComponent<RectTransform>().rect.height + spacing;
        }
        // Normalized position 1 is the top. Example: content 2000, viewport 800, spacing 20 gives
        // scollHeigh 780 and contentHeigh 1200. Two earlier entries of height 300 give preHeigh
        // 640, so endValue is 1 - 640/1200 ≈ 0.47.
        float endValue = Mathf.Clamp01(1 - (preHeigh / contentHeigh));
        float startValue = m_Scroll.verticalNormalizedPosition;
        float duration = 0.5f;
        yield return new WaitWhile(() =>
        {
            duration -= Time.unscaledDeltaTime;
            // The factor falls from 1 to 0, moving from startValue to endValue. The final negative
            // duration clamps to 0, so the scroll lands exactly on endValue. Unscaled time keeps
            // it moving when the time scale is zero.
            m_Scroll.verticalNormalizedPosition = Mathf.Lerp(endValue, startValue, duration / 0.5f);
            return duration > 0;
        });
    }

    public override void Close()
    {
        base.Close();
    }
}

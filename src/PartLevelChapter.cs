/*
 * Builds one chapter panel on the level-select screen from a LevelChapterConfig and the player's
 * saved progress. Init sets the background and title, and shows the opening and ending cutscene
 * buttons only once progress has reached them. It then creates one PartLevelPoint per level under
 * RootPoint and starts ReSort, which waits a frame and reverses the children's sibling order. The
 * two button handlers play the chapter's first-level opening or last-level ending cutscene, then
 * return to the main menu and reopen the level window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

//----------------------
// PartLevelChapter
//----------------------

/// <summary>
/// PartLevelChapter
/// </summary>
public class PartLevelChapter : MonoBehaviour {
	//--------------UI 相关引用-------------
	public PartLevelPoint Obj_LevelPoint;

	[Space]
	public Transform RootPoint;
	public Image Im_BG;
	public Image Im_Opening;
	public Image Im_Ending;

	public Text Label_Title;
	public Button Btn_Opening;
	public Button Btn_Ending;

	//--------------变量-------------
	public int Index = 0;
	public LevelChapterConfig m_Config;

	//--------------生命周期-------------
	public void Init(int index, LevelChapterConfig config) {
		Index = index;
		m_Config = config;

		Im_BG.sprite = m_Config.UIBackground;
		Label_Title.text = string.Format(LocalizationSetting.Instance.GetString("2007"), m_Config.Title);

		//是否解锁
		var nowLevelIndex = Mathf.Clamp(GameData.GetLevelIndex(), 0, LevelSetting.Instance.Levels.Count - 1);
		// The opening unlocks once progress reaches the first level's Index. The ending needs
		// progress strictly past the last level. For example, with levels 10–19, progress 10 shows
		// the opening, and the ending needs 20.
		Btn_Opening.gameObject.SetActive(nowLevelIndex >= m_Config.Levels[0].Index);
		// The image shows only while the button is hidden, so it acts as the locked look.
		Im_Opening.enabled = !Btn_Opening.gameObject.activeSelf;
		// With no opening animation the whole opening object is hidden, locked or not; the check
		// at the loop below relies on this running first.
		Im_Opening.gameObject.SetActive(m_Config.Levels[0].AnimeOpening != null);

		Btn_Ending.gameObject.SetActive(nowLevelIndex > m_Config.Levels[m_Config.Levels.Length - 1].Index);
		Im_Ending.enabled = !Btn_Ending.gameObject.activeSelf;
		Im_Ending.gameObject.SetActive(m_Config.Levels[m_Config.Levels.Length - 1].AnimeEnding != null);
		//创建点
		for (int i = 0; i < m_Config.Levels.Length; i++) {
			var obj = Instantiate(Obj_LevelPoint, RootPoint);
			obj.Init(m_Config.Levels[i], nowLevelIndex);
			//开场动画没放就不显示开场动画和第一关的连线
			if (!Im_Opening.gameObject.activeSelf && i == 0) {
				obj.Im_Line.gameObject.SetActive(false);
			}
		}
		// Keeps the ending marker after the newly created points, before ReSort reverses the
		// order.
		Im_Ending.transform.SetAsLastSibling();
		StartCoroutine(ReSort());
	}
	private IEnumerator ReSort() {
		// Waiting lets the HorizontalLayoutGroup place the children first. Disabling it then
		// freezes those positions, so changing the sibling order below only changes draw order.
		yield return new WaitForEndOfFrame();

		RootPoint.GetComponent<HorizontalLayoutGroup>().enabled = false;

		List<Transform> child = new List<Transform>();
		for (int i = 0; i < RootPoint.childCount; i++) {
			child.Add(RootPoint.GetChild(i));
		}

		// Moving each child to the front in turn reverses the order: A, B, C becomes C, B, A.
		// Earlier items then draw on top.
		child.ForEach((x) => { x.SetAsFirstSibling(); });
	}

	//--------------按键点击-------------
	public void ButtonEvent_Opening() {
		// Ignores clicks while the cutscene is still locked.
		if (!Btn_Opening.gameObject.activeSelf) {
			return;
		}
		CutScenesManager.PlayCutScenes(m_Config.Levels[0].AnimeOpening, () => {
			UIManager.Instance.ReturnMainMenu(() => {
				UIManager.Instance.OpenWindow<UILevel>(EUIName.Level);
			});
		});
		Common.PlaySoundEffect("Common:button");
		TUtility.Vibrate(1);
	}
	public void ButtonEvent_Ending() {
		if (!Btn_Ending.gameObject.activeSelf) {
			return;
		}
		CutScenesManager.PlayCutScenes(m_Config.Levels[m_Config.Levels.Length - 1].AnimeEnding, () => {
			UIManager.Instance.ReturnMainMenu(() => {
				UIManager.Instance.OpenWindow<UILevel>(EUIName.Level);
			});
		});
		Common.PlaySoundEffect("Common:button");
		TUtility.Vibrate(1);
	}
}

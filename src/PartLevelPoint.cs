/*
 * Shows one level marker inside a chapter and starts that level when tapped. Init compares the
 * level's Index with the player's progress to mark it as current or locked. The click handler
 * either shows a localized tip for a locked level or opens the preloading window with this level's
 * config.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

//----------------------
// PartLevelPoint
//----------------------

/// <summary>
/// PartLevelPoint
/// </summary>
public class PartLevelPoint : MonoBehaviour {
	//--------------UI 相关引用-------------
	public Image Im_Red;
	public Image Im_Lock;

	public Image Im_Button;
	public Image Im_Line;
	public Text Label_Num;

	//--------------变量-------------
	public LevelConfig m_Config;

	//--------------生命周期-------------
	public void Init(LevelConfig config, int nowLevelIndex) {
		m_Config = config;

		// Index is 0-based, so Index 0 shows "1".
		Label_Num.text = string.Empty + (m_Config.Index + 1);
		Im_Red.gameObject.SetActive(m_Config.Index == nowLevelIndex);
		// Only levels past the progress are locked; earlier levels show neither the red mark nor
		// the lock.
		Im_Lock.gameObject.SetActive(m_Config.Index > nowLevelIndex);
		Label_Num.gameObject.SetActive(!Im_Lock.gameObject.activeSelf);
		if (Im_Lock.gameObject.activeSelf) {
			// Locked points stop taking pointer hits on the button image.
			Im_Button.raycastTarget = false;
		}
	}

	//--------------按键点击-------------
	public void ButtonEvent_Click() {
		if (Im_Lock.gameObject.activeSelf) {
			UIManager.Instance.CreatFloatingTips(LocalizationSetting.Instance.GetString("2016"));
			return;
		}
		// This static value is set before the preloading window opens the level.
		UIGamePlay.LevelStartType = EMTLevelStartType.LevelSelect;
		UIManager.Instance.OpenWindow<UIPreloading>(EUIName.Preloading, (UIPreloading win) => { win.OpenLevel(m_Config); });
		Common.PlaySoundEffect("Common:button");
		TUtility.Vibrate(1);
	}
}

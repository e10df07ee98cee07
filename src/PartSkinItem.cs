/*
 * Shows one skin in the skin shop and handles getting or selecting it. Init shows either a price
 * tag or a video tag for unowned skins, none for owned ones, and marks the item selected if it is
 * the skin in use. On click, an owned skin is selected. A video skin is granted after a successful
 * reward ad. A coin skin is bought if coins suffice; otherwise a coin-video window opens.
 */
using UnityEngine;
using UnityEngine.UI;

//----------------------
// PartSkinItem
//----------------------

/// <summary>
/// PartSkinItem
/// </summary>
public class PartSkinItem : MonoBehaviour {
	//--------------UI 相关引用-------------
	public GameObject Root_Price;
	public GameObject Root_Video;
	public Image Im_Icon;

	public Image Im_Select;
	public Text Label_Price;

	//--------------变量-------------
	public SkinConfig m_Config;

	/// <summary>
	/// Selection state is just whether the Im_Select object is active.
	/// </summary>
	public bool IsSelect {
		get {
			return Im_Select.gameObject.activeSelf;
		}
		set {
			Im_Select.gameObject.SetActive(value);
		}
	}

	//--------------生命周期-------------
	public void Init(SkinConfig config) {
		m_Config = config;
		if (SkinManager.Instance.CheckSkinOwn(m_Config.Key)) {
			Root_Price.SetActive(false);
			Root_Video.SetActive(false);
		} else {
			// Exactly one of the two tags shows, chosen by IsVideoGet.
			Root_Price.SetActive(!m_Config.IsVideoGet);
			Root_Video.SetActive(m_Config.IsVideoGet);

			Label_Price.text = string.Empty + m_Config.Price;
		}
		Im_Icon.sprite = m_Config.Icon;
		Im_Icon.SetNativeSize();
		Im_Select.gameObject.SetActive(m_Config.Key == SkinManager.Instance.UseSkin);
	}

	//--------------按键点击-------------
	public void ButtonEvent_Click() {
		Common.PlaySoundEffect("Common:button");
		TUtility.Vibrate(1);

		if (SkinManager.Instance.CheckSkinOwn(m_Config.Key)) {
			UISkin.Instance.SetSkinSelect(this);
			return;
		}
		if (m_Config.IsVideoGet) {
			//播放视频获得道具
			AdsManager.ShowRewardAds(AdsManager.ERewardVideoType.VideoGetSkin, null, (bool success) => {
				if (success) {
					//播放成功赠送
					SkinManager.Instance.AddSkin(m_Config.Key);
					UISkin.Instance.SetSkinSelect(this);
					Root_Price.SetActive(false);
					Root_Video.SetActive(false);
					// The ad path and the coin path report the same event name with different
					// numeric values.
					RenveVanHelper.Track("getSkin", new object[] { m_Config.Key, 3 });
				}
			});
		} else {
			//没有直接购买
			if (GameData.GetCoin() < m_Config.Price) {
				// Player info is hidden while the coin-video window is open and restored by its
				// close callback.
				UISkin.Instance.m_PlayerInfo.gameObject.SetActive(false);
				UIManager.Instance.OpenWindow<UIVideoCoin>(EUIName.VideoCoin, (UIVideoCoin win) => { win.OnCloseOpen = () => { UISkin.Instance.m_PlayerInfo.gameObject.SetActive(true); }; });
				return;
			}
			// Passes the negated price; the ownership grant below follows only after this
			// deduction.
			GameData.SetCoin(-m_Config.Price);

			SkinManager.Instance.AddSkin(m_Config.Key);
			UISkin.Instance.SetSkinSelect(this);
			Root_Price.SetActive(false);
			Root_Video.SetActive(false);
			RenveVanHelper.Track("getSkin", new object[] { m_Config.Key, 1 });
		}
	}
}

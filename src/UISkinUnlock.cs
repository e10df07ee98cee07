/*
 * Offers one skin for a rewarded video. Open must be called first, since the reward callback reads
 * the stored config.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISkinUnlock : UIWindowBase
{
    public Image Im_Icon;

    private SkinConfig m_Config;

    public void Open(SkinConfig config)
    {
        m_Config = config;
        Im_Icon.sprite = m_Config.Icon;
        Im_Icon.SetNativeSize();
    }

    public void ButtonEvent_VideoGet()
    {
        Common.PlaySoundEffect("Common:button");
        TUtility.Vibrate(1);

        AdsManager.ShowRewardAds(AdsManager.ERewardVideoType.SkinUnlock, null, (bool success) =>
        {
            // Only a successful view adds the skin, equips it, tracks the getSkin event and
            // closes; otherwise the window stays open.
            if (success)
            {
                SkinManager.Instance.AddSkin(m_Config.Key);
                SkinManager.Instance.SetUseSkin(m_Config.Key);
                MagicTavernHelper.Track("getSkin", new object[] { m_Config.Key, 2 });
                Close();
            }
        }, null, null);
    }

    public void ButtonEvent_NoThanks()
    {
        Common.PlaySoundEffect("Common:button");
        TUtility.Vibrate(1);
        Close();
    }

    public override void Close()
    {
        base.Close();
    }
}

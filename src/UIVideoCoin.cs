using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Offers coins for watching a rewarded video and shows the player info bar.
/// </summary>
public class UIVideoCoin : UIWindowBase
{
    public Button Btn_Claim;

    private void Start()
    {
        UIManager.CreatPlayerInfoItem(transform);
    }

    public override void Close()
    {
        base.Close();
    }

    public void ButtonEvent_Close()
    {
        Common.PlaySoundEffect("Common:button");
        TUtility.Vibrate(1);
        Close();
    }

    public void ButtonEvent_Claim()
    {
        Common.PlaySoundEffect("Common:button");
        TUtility.Vibrate(1);
        AdsManager.ShowRewardAds(AdsManager.ERewardVideoType.VideoCoin, null, (bool success) =>
        {
            if (success)
            {
                // Only a successful view calls SetCoin with 200 and the claim button's world
                // position. On failure the window stays open.
                GameData.SetCoin(200, Btn_Claim.transform.position, true);
            }
        }, null, null);
    }
}

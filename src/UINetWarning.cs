using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Blocks play while the device has no network: it hides cross ads on start, then each frame closes
/// once reachability is anything but NotReachable, which shows the ads again.
/// </summary>
public class UINetWarning : UIWindowBase
{
    private void Start()
    {
        UIManager.CancleCrossAds();
    }

    private void Update()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            Close();
        }
    }

    public override void Close()
    {
        base.Close();
        UIManager.ShowCrossAds();
    }
}

using UnityEngine;

/// <summary>
/// Start object of the first scene, beside the UIManager object: records the launch, sets up the
/// AB test and the consent state, and tells UIManager when the consent step has finished.
/// </summary>
public class ApplicationScene : MonoBehaviour
{
    /// <summary>
    /// True once the EU check has answered and consent has been applied.
    /// </summary>
    public static bool GetGDPRFinish { get; private set; }

    private void Awake()
    {
        // Static state outlives a reload of this scene, so it starts over here.
        GetGDPRFinish = false;
        // Kept across loads to watch the network, since each load closes every window.
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        // Nothing is counted yet on a first install: it joins the AB test with this version.
        if (GameData.GetTotalPlayTimes() == 0 && !GameData.HadSetABVersionBefore())
        {
            GameData.SetUserABTest(true);
            GameData.SetABInitVersion();
        }
        GameData.SetLogin();
        GameData.AddTotalPlayTimes();
        GameData.InitABType();

        WJUtils.CheckEUUser(OnCheckEUUser);
    }

    private void Update()
    {
        // The warning stays up while the device has no network; it closes itself once it has.
        if (Application.internetReachability == NetworkReachability.NotReachable && UIManager.Instance != null
            && UIManager.Instance.GetOpenWindow<UINetWarning>(EUIName.NetWarning) == null)
        {
            UIManager.Instance.OpenWindow<UINetWarning>(EUIName.NetWarning);
        }
    }

    /// <summary>
    /// Static, so the answer counts even when it comes after this object is gone.
    /// </summary>
    private static void OnCheckEUUser(bool isEU)
    {
        GameData.SetGDPR_EUUser(isEU ? 1 : 0);
        GameData.InitGDPRState();
        GetGDPRFinish = true;
    }
}

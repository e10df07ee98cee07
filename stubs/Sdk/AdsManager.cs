// Stand-in for the publisher's ads SDK (AdsManager). A plain stand-in: every ad is shown at once
// (one printed line) and every reward video is watched to its end.
using System;
using UnityEngine.SceneManagement;

public static class AdsManager
{
    public enum EInserType
    {
        LevelReplay,
        LevelWin,
        OverCountDown,
        OverNoThanks,
        OverReturnMain,
    }

    public enum ERewardVideoType
    {
        LevelHint,
        GameOverMoreCoin,
        GameOverFailHint,
        VideoGetSkin,
        SkinUnlock,
        VideoCoin,
    }

    private static Action s_OnSceneLoadAds;

    public static bool IsBannerShown { get; private set; }

    // Runs once on the next scene load, then is cleared.
    public static Action OnSceneLoadAds
    {
        set
        {
            s_OnSceneLoadAds = value;
            // Subscribed again on each set: the host may have cleared sceneLoaded since.
            SceneManager.sceneLoaded -= OnSceneLoaded;
            SceneManager.sceneLoaded += OnSceneLoaded;
        }
    }

    private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        Action ads = s_OnSceneLoadAds;
        s_OnSceneLoadAds = null;
        ads?.Invoke();
    }

    public static void ShowInsertAds(EInserType type, Action onOpen, Action onClose)
    {
        Console.WriteLine("[ads] insert " + type);
        onOpen?.Invoke();
        onClose?.Invoke();
    }

    // onClick / onFail are never called: the stand-in's video always plays to its end.
    public static void ShowRewardAds(ERewardVideoType type, Action onOpen, Action<bool> onResult, Action onClick = null, Action onFail = null)
    {
        Console.WriteLine("[ads] reward " + type + " watched");
        onOpen?.Invoke();
        onResult?.Invoke(true);
    }

    public static void ShowBanner()
    {
        IsBannerShown = true;
        Console.WriteLine("[ads] banner shown");
    }

    public static void HideBanner()
    {
        IsBannerShown = false;
        Console.WriteLine("[ads] banner hidden");
    }
}

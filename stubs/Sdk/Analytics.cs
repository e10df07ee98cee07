// Stand-in for the publisher's analytics SDKs (RenveVanHelper, DeltaDNAEventHelper,
// MagicTavernHelper, AppsFlyerEventHelper). A plain stand-in: one printed line per event, none
// after StopTracking (kept in PlayerPrefs, so it holds for this install).
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

internal static class AnalyticsLog
{
    private const string KEY_STOPPED = "AnalyticsTrackingStopped";

    public static bool Stopped
    {
        get { return PlayerPrefs.GetInt(KEY_STOPPED, 0) == 1; }
        set { PlayerPrefs.SetInt(KEY_STOPPED, value ? 1 : 0); PlayerPrefs.Save(); }
    }

    public static void Write(string tag, string eventName, params object[] args)
    {
        if (Stopped) return;
        var parts = new[] { "[" + tag + "]", eventName }
            .Concat((args ?? new object[0]).Select(a => Convert.ToString(a, CultureInfo.InvariantCulture)));
        Console.WriteLine(string.Join(" ", parts));
    }
}

public static class RenveVanHelper
{
    public static int Level { get; set; }

    public static void Track(string eventName, params object[] args)
    {
        AnalyticsLog.Write("track", eventName, args);
    }
}

public static class DeltaDNAEventHelper
{
    public static void TrackLevelStartEvent(int level)
    {
        AnalyticsLog.Write("deltadna", "levelStart", level);
    }

    public static void TrackLevelReplayEvent(int level)
    {
        AnalyticsLog.Write("deltadna", "levelReplay", level);
    }

    public static void TrackLevelFailEvent(int level, int a)
    {
        AnalyticsLog.Write("deltadna", "levelFail", level, a);
    }

    public static void TrackLevelCompleteEvent(int level, int time, int a, int b)
    {
        AnalyticsLog.Write("deltadna", "levelComplete", level, time, a, b);
    }
}

public static class MagicTavernHelper
{
    public static bool IsInited { get; } = true;

    public static void Track(string eventName, params object[] args)
    {
        AnalyticsLog.Write("mt", eventName, args);
    }
}

public static class AppsFlyerEventHelper
{
    public static void StopTracking()
    {
        AnalyticsLog.Write("appsflyer", "stopTracking");
        AnalyticsLog.Stopped = true;
    }
}

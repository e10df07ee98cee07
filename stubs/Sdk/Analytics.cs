// Stand-in for the publisher's analytics SDKs (RenveVanHelper, DeltaDNAEventHelper,
// MagicTavernHelper, AppsFlyerEventHelper). A plain stand-in: one printed line per event;
// AppsFlyer's StopTracking stops that one SDK, which sends nothing else here.
using System;
using System.Globalization;
using System.Linq;

internal static class AnalyticsLog
{
    public static void Write(string tag, string eventName, params object[] args)
    {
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
    }
}

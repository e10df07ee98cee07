// Stand-in for the Unity engine's device services: Application, Screen, Debug, PlayerPrefs (a JSON
// file under Application.persistentDataPath), Handheld and their enums. What a phone would report
// is a plain settable value with a phone's default, the network state this machine's; a URL or a
// vibration prints one line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine;

public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

public enum SystemLanguage
{
    Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
    Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian,
    Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian,
    Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified,
    ChineseTraditional, Unknown
}

public static class Application
{
    static NetworkReachability? s_Reachability;
    /// <summary>This machine's network state, as a device reports its own, unless a test has set it.</summary>
    public static NetworkReachability internetReachability
    {
        get => s_Reachability ?? (System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable);
        set => s_Reachability = value;
    }
    public static bool isPlaying => true;

    static Application() => ResetDefaults();

    internal static void ResetDefaults()
    {
        s_Reachability = null;
    }

    /// <summary>Env var PERSISTENT_DATA_PATH when set, else ~/.local/share/game-player; the folder is made if missing.</summary>
    public static string persistentDataPath
    {
        get
        {
            var path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
            if (string.IsNullOrEmpty(path))
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game-player");
            Directory.CreateDirectory(path);
            return path;
        }
    }

    public static void OpenURL(string url) => Console.WriteLine("[url] " + url);
}

public static class Screen
{
    public static int width { get; internal set; }
    public static int height { get; internal set; }
    public static float dpi { get; internal set; }

    static Screen() => ResetDefaults();

    internal static void ResetDefaults()
    {
        width = 1080;
        height = 1920;
        dpi = 420f;
    }
}

public static class Handheld
{
    public static void Vibrate() => Console.WriteLine("[vibrate]");
}

/// <summary>Log lines go to stderr, so that stdout keeps only what the Player prints.</summary>
public static class Debug
{
    public static void Log(object message) => Console.Error.WriteLine(message);
    internal static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
    public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
    internal static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
}

/// <summary>
/// Kept in PlayerPrefs.json under Application.persistentDataPath: read on first use (and again
/// after EngineHost.Reset), written on every change and on Save.
/// </summary>
public static class PlayerPrefs
{
    const string FileName = "PlayerPrefs.json";
    static string s_Path;
    static Dictionary<string, int> s_Ints;
    static Dictionary<string, string> s_Strings;

    sealed class Data
    {
        public Dictionary<string, int> @int { get; set; } = new Dictionary<string, int>();
        public Dictionary<string, string> @string { get; set; } = new Dictionary<string, string>();
    }

    internal static void Reload() { s_Ints = null; s_Strings = null; s_Path = null; }

    static void Load()
    {
        if (s_Ints != null) return;
        s_Path = Path.Combine(Application.persistentDataPath, FileName);
        Data data = null;
        if (File.Exists(s_Path))
        {
            try { data = JsonSerializer.Deserialize<Data>(File.ReadAllText(s_Path)); }
            catch (Exception e) { Debug.LogError("PlayerPrefs: cannot read " + s_Path + ": " + e.Message); }
        }
        data ??= new Data();
        s_Ints = data.@int ?? new Dictionary<string, int>();
        s_Strings = data.@string ?? new Dictionary<string, string>();
    }

    public static void Save()
    {
        Load();
        var data = new Data { @int = s_Ints, @string = s_Strings };
        File.WriteAllText(s_Path, JsonSerializer.Serialize(data, new JsonSerializerOptions { WriteIndented = true }));
    }

    static void Set<T>(Dictionary<string, T> into, string key, T value)
    {
        s_Ints.Remove(key); s_Strings.Remove(key);
        into[key] = value;
        Save();
    }

    public static void SetInt(string key, int value) { Load(); Set(s_Ints, key, value); }
    public static void SetString(string key, string value) { Load(); Set(s_Strings, key, value ?? string.Empty); }
    public static int GetInt(string key) => GetInt(key, 0);
    public static int GetInt(string key, int defaultValue) { Load(); return s_Ints.TryGetValue(key, out var v) ? v : defaultValue; }
    public static string GetString(string key, string defaultValue) { Load(); return s_Strings.TryGetValue(key, out var v) ? v : defaultValue; }
    public static bool HasKey(string key) { Load(); return s_Ints.ContainsKey(key) || s_Strings.ContainsKey(key); }
    public static void DeleteAll() { Load(); s_Ints.Clear(); s_Strings.Clear(); Save(); }
}

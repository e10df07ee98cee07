// Stand-in for the publisher's device/utility SDK (WJUtils). A plain stand-in: no native code,
// only the members the game calls, answered from this machine.
using System;
using UnityEngine;

public static class WJUtils
{
    private const string KEY_DEVICE_UID = "WJUtilsDeviceUID";
    private const string KEY_GDPR_ADS_CONSENT = "WJUtilsGDPRAdsConsent";

    // EU member states by ISO 3166-1 alpha-2 code.
    private static readonly string[] EU_COUNTRIES =
    {
        "AT", "BE", "BG", "HR", "CY", "CZ", "DK", "EE", "FI", "FR", "DE", "GR", "HU", "IE",
        "IT", "LV", "LT", "LU", "MT", "NL", "PL", "PT", "RO", "SK", "SI", "ES", "SE",
    };

    // A random hex id, made once per install and kept in PlayerPrefs.
    public static string GetDeviceUID()
    {
        string uid = PlayerPrefs.GetString(KEY_DEVICE_UID, "");
        if (string.IsNullOrEmpty(uid))
        {
            uid = Guid.NewGuid().ToString("N");
            PlayerPrefs.SetString(KEY_DEVICE_UID, uid);
            PlayerPrefs.Save();
        }
        return uid;
    }

    public static bool IsAndroidNotchSupport()
    {
        return false;
    }

    public static void setGDPRAdsConsent(bool consent)
    {
        PlayerPrefs.SetInt(KEY_GDPR_ADS_CONSENT, consent ? 1 : 0);
        PlayerPrefs.Save();
        Console.WriteLine("[ads] consent " + (consent ? "on" : "off"));
    }

    public static void OpenURL(string url, bool inApp)
    {
        Application.OpenURL(url);
    }

    // Answers at once whether this machine is in the EU: the country from REGION (e.g. "DE"),
    // else from LANG ("de_DE.UTF-8" -> "DE"; "C.UTF-8" has none -> not EU).
    public static void CheckEUUser(Action<bool> onResult)
    {
        string country = Environment.GetEnvironmentVariable("REGION");
        if (string.IsNullOrEmpty(country))
        {
            string lang = Environment.GetEnvironmentVariable("LANG") ?? "";
            int end = lang.IndexOfAny(new[] { '.', '@' });
            if (end >= 0) lang = lang.Substring(0, end);
            int sep = lang.IndexOf('_');
            country = sep >= 0 ? lang.Substring(sep + 1) : "";
        }
        onResult?.Invoke(Array.IndexOf(EU_COUNTRIES, country.Trim().ToUpperInvariant()) >= 0);
    }
}

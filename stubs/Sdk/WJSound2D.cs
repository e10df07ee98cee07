// Stand-in for the publisher's 2D sound SDK (WJSound2D and its Common helpers). A plain stand-in:
// nothing is heard; it keeps the mute settings, the background AudioSource and the last sound played.
using UnityEngine;

public static class WJSound2D
{
    private const string KEY_MUTE_SOUND_EFFECT = "isSound2DMuteSoundEffect";
    private const string KEY_MUTE_BACKGROUND = "isSound2DMuteBackground";

    private static AudioSource s_BgAudioSource;

    // The last sound effect played ("Bank:clip").
    public static string LastEffect { get; private set; }

    public static bool MuteSoundEffect
    {
        get { return PlayerPrefs.GetInt(KEY_MUTE_SOUND_EFFECT, 0) == 1; }
        set
        {
            PlayerPrefs.SetInt(KEY_MUTE_SOUND_EFFECT, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    public static bool MuteBackground
    {
        get { return PlayerPrefs.GetInt(KEY_MUTE_BACKGROUND, 0) == 1; }
        set
        {
            PlayerPrefs.SetInt(KEY_MUTE_BACKGROUND, value ? 1 : 0);
            PlayerPrefs.Save();
            if (s_BgAudioSource != null) s_BgAudioSource.mute = value;
        }
    }

    // Made on first use (again when it was destroyed) and kept across scene loads.
    public static AudioSource BgAudioSource
    {
        get
        {
            if (s_BgAudioSource == null)
            {
                var go = new GameObject("WJSound2D");
                s_BgAudioSource = go.AddComponent<AudioSource>();
                s_BgAudioSource.mute = MuteBackground;
                Object.DontDestroyOnLoad(go);
            }
            return s_BgAudioSource;
        }
    }

    internal static void PlaySoundEffect(string name)
    {
        if (MuteSoundEffect) return;
        LastEffect = name;
    }

    internal static void PlayBackground(string name)
    {
        AudioSource source = BgAudioSource;
        source.mute = MuteBackground;
        if (!source.mute) source.Play();
    }
}

public static class Common
{
    public static void PlaySoundEffect(string name)
    {
        WJSound2D.PlaySoundEffect(name);
    }

    public static void PlayBackground(string name)
    {
        WJSound2D.PlayBackground(name);
    }
}

using UnityEngine;

/// <summary>
/// Owned skins, the skin in use and the win progress toward the next skin, all kept in
/// PlayerPrefs and read on each call.
/// </summary>
public class SkinManager
{
    private static SkinManager _Instance;

    public static SkinManager Instance
    {
        get
        {
            if (_Instance == null)
                _Instance = new SkinManager();
            return _Instance;
        }
    }

    // Owned skin: prefix plus Key, 1 when owned.
    private const string KEY_SKIN_OWN = "SkinOwn_";
    // Key of the skin in use.
    private const string KEY_SKIN_USE = "SkinUse";
    // The skin being earned by win progress, and its progress.
    private const string KEY_PROGRESS_INDEX = "SkinProgressIndex";
    private const string KEY_PROGRESS_VALUE = "SkinProgressValue";

    private const int PROGRESS_MAX = 100;

    private SkinConfig[] Skins
    {
        get { return SkinSetting.Instance.Skins; }
    }

    /// <summary>
    /// Progress one win adds toward the skin being earned.
    /// </summary>
    public int SkinConfigProgress
    {
        get { return SkinSetting.Instance.SkinConfigProgress; }
    }

    /// <summary>
    /// Key of the skin in use; the first skin until another is chosen.
    /// </summary>
    public string UseSkin
    {
        get { return PlayerPrefs.GetString(KEY_SKIN_USE, Skins[0].Key); }
    }

    public void SetUseSkin(string key)
    {
        PlayerPrefs.SetString(KEY_SKIN_USE, key);
        PlayerPrefs.Save();
    }

    public void AddSkin(string key)
    {
        PlayerPrefs.SetInt(KEY_SKIN_OWN + key, 1);
        PlayerPrefs.Save();
    }

    public bool CheckSkinOwn(string key)
    {
        return key == Skins[0].Key || PlayerPrefs.GetInt(KEY_SKIN_OWN + key, 0) == 1;
    }

    public int GetOwnSkinCount()
    {
        int count = 0;
        foreach (SkinConfig skin in Skins)
        {
            if (CheckSkinOwn(skin.Key))
                count++;
        }
        return count;
    }

    /// <summary>
    /// Index in Skins of the skin being earned, always below Skins.Length. A skin got in the shop
    /// meanwhile hands its place to the next unowned one.
    /// </summary>
    public int CurrentProgressIndex
    {
        get
        {
            int index = PlayerPrefs.GetInt(KEY_PROGRESS_INDEX, 0);
            if (index < 0 || index >= Skins.Length)
                index = 0;
            if (CheckSkinOwn(Skins[index].Key))
                index = GetNextUnownedIndex(index);
            return index;
        }
    }

    /// <summary>
    /// 0 to 100.
    /// </summary>
    public int CurrentProgressValue
    {
        get { return PlayerPrefs.GetInt(KEY_PROGRESS_VALUE, 0); }
    }

    /// <summary>
    /// Adds to the progress and returns the new value, at most 100. On 100 the next unowned skin
    /// becomes the one being earned, from 0; the reached skin is offered by the unlock window.
    /// </summary>
    public int AddProgress(int value)
    {
        int index = CurrentProgressIndex;
        int progress = CurrentProgressValue + value;
        if (progress >= PROGRESS_MAX)
        {
            progress = PROGRESS_MAX;
            PlayerPrefs.SetInt(KEY_PROGRESS_INDEX, GetNextUnownedIndex(index));
            PlayerPrefs.SetInt(KEY_PROGRESS_VALUE, 0);
        }
        else
        {
            PlayerPrefs.SetInt(KEY_PROGRESS_INDEX, index);
            PlayerPrefs.SetInt(KEY_PROGRESS_VALUE, progress);
        }
        PlayerPrefs.Save();
        return progress;
    }

    /// <summary>
    /// The first unowned skin after index, going round; index itself when no other is unowned.
    /// </summary>
    private int GetNextUnownedIndex(int index)
    {
        for (int i = 1; i < Skins.Length; i++)
        {
            int next = (index + i) % Skins.Length;
            if (!CheckSkinOwn(Skins[next].Key))
                return next;
        }
        return index;
    }
}

using UnityEngine;

/// <summary>
/// Every skin. Skins[0] is owned and worn from the start; win progress earns the others in
/// array order, while IndexUI orders the shop.
/// </summary>
[CreateAssetMenu(menuName = "Game Config/Skin Setting")]
public class SkinSetting : ScriptableObject
{
    private static SkinSetting _Instance;

    public SkinConfig[] Skins;
    // Progress one win adds toward the skin being earned; 0 turns the progress off.
    public int SkinConfigProgress;

    public static SkinSetting Instance
    {
        get
        {
            if (_Instance == null)
                _Instance = Resources.Load<SkinSetting>("Skin Setting");
            return _Instance;
        }
    }
}

[System.Serializable]
public class SkinConfig
{
    public string Key;
    public int IndexUI;
    public Sprite Icon;
    // Coins the shop asks for it, unless IsVideoGet: then a reward video gives it.
    public int Price;
    public bool IsVideoGet;
}

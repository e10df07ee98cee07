#region

using System.Collections.Generic;
using TORVILOR;
using UI.Localization;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

#endregion

[CreateAssetMenu(menuName = "Game Config/Localization Setting")]
public class LocalizationSetting : ScriptableObject
{
    private static LocalizationSetting _Instance;

    [SerializeField]
    private Font EnglishFont;
    [SerializeField]
    private Font ChineseFont;
    [SerializeField]
    private List<LocalizatoinConfig> m_Configs = new List<LocalizatoinConfig>();

    private Dictionary<string, LocalizatoinConfig> Dic_Config = new Dictionary<string, LocalizatoinConfig>();

    private const string LOCALIZATION_LOST = "Error-Localization Lost: ";

    public static LocalizationSetting Instance
    {
        get
        {
            if (_Instance == null)
                _Instance = Resources.Load<LocalizationSetting>("Localization Setting");
            return _Instance;
        }
    }

    public Font LocalizationFont
    {
        get
        {
            switch (SettingReader.ScriptableObject.Language)
            {
                case SystemLanguage.Chinese:
                case SystemLanguage.ChineseSimplified:
                case SystemLanguage.ChineseTraditional:
                    return ChineseFont;
                default:
                    return EnglishFont;
            }
        }
    }

    private void OnEnable()
    {
        m_Configs.ForEach(x => { Dic_Config[x.name] = x; });
    }

    /// <summary>
    /// 通过ID获取本地化字体对象
    /// </summary>
    public string GetString(string key)
    {
        if (Dic_Config.ContainsKey(key))
        {
            return Dic_Config[key];
        }
        Debug.LogError(LOCALIZATION_LOST + ": " + key);
        return key;
    }

    public LocalizatoinConfig GetConfig(string txt)
    {
        foreach (LocalizatoinConfig _config in m_Configs)
        {
            if (_config.Chinese == txt || _config.English == txt)
            {
                return _config;
            }
        }
        return null;
    }

    public void AddConfig(LocalizatoinConfig config)
    {
#if UNITY_EDITOR
        LocalizatoinConfig[] assets = ConfigUtility.LoadAssetsAtFolderPath<LocalizatoinConfig>("Assets/ResAB/L10n");

        foreach (LocalizatoinConfig item in assets)
        {
            if (config.English.Equals(item.English))
            {
                if (item == config)
                {
                    break;
                }
                if (!m_Configs.Contains(item))
                {
                    AddConfig(item);
                }
                return;
            }
        }

        if (!m_Configs.Contains(config))
        {
            int id = 0;
            if (m_Configs.Count == 0)
            {
                id = 1000;
            }
            else
            {
                id = int.Parse(m_Configs[m_Configs.Count - 1].name) + 1;
            }
            config.name = id.ToString();
            if (config.ID == 0)
            {
                config.ID = id;
            }
            m_Configs.Add(config);
            ScriptableObjectUtility.AddAssetToFile(config, "L10n", id.ToString());
        }
#endif
    }

    public void RemoveConfig(LocalizatoinConfig config)
    {
#if UNITY_EDITOR
        if (m_Configs.Contains(config))
        {
            m_Configs.Remove(config);
            ConfigUtility.DeleteFile(config);
        }
#endif
    }

    public void CheckNullValue()
    {
#if UNITY_EDITOR
        LocalizatoinConfig[] assets = ConfigUtility.LoadAssetsAtFolderPath<LocalizatoinConfig>("Assets/ResAB/L10n");
        System.Text.StringBuilder txt_Null = new System.Text.StringBuilder();

        foreach (LocalizatoinConfig item in assets)
        {
            if (string.IsNullOrEmpty(item.Chinese))
            {
                txt_Null.AppendLine(item.English + " - Null");
            }
            if (string.IsNullOrEmpty(item.English))
            {
                txt_Null.AppendLine(item.Chinese + " - Null");
            }
        }
        Debug.Log(txt_Null);
        EditorUtility.SetDirty(this);
#endif
    }

    [ContextMenu("Sort")]
    void SortByID()
    {
#if UNITY_EDITOR
        List<LocalizatoinConfig> assets = new List<LocalizatoinConfig>(ConfigUtility.LoadAssetsAtFolderPath<LocalizatoinConfig>("Assets/ResAB/L10n"));

        assets.Sort(delegate (LocalizatoinConfig a, LocalizatoinConfig b) { return a.ID.CompareTo(b.ID); });

        m_Configs = assets;
        EditorUtility.SetDirty(this);
        AssetDatabase.SaveAssets();
#endif
    }

    [ContextMenu("Load All")]
    public void LoadAll()
    {
#if UNITY_EDITOR
        foreach (LocalizatoinConfig item in ConfigUtility.LoadAssetsAtFolderPath<LocalizatoinConfig>("Assets/ResAB/L10n"))
        {
            if (!m_Configs.Contains(item))
            {
                AddConfig(item);
            }
        }
#endif
    }
}

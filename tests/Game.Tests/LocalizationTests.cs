/*
 * Checks that localized strings and the LocalizationText, LocalizationSprite and
 * LocalizationSpriteRenderer components switch with the language setting, and how
 * LocalizationSetting looks up keys and configs. The language sits on a shared settings object, so
 * the theory restores English in finally.
 */
using System.Reflection;
using TORVILOR;
using UI.Localization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// Localized strings, texts, fonts and sprites follow SettingReader's Language.
public class LocalizationTests : GameTest
{
    /// <summary>
    /// Writes a private instance field by name; GetField returns null for a wrong name, and
    /// SetValue then throws.
    /// </summary>
    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
    }

    [Theory]
    [InlineData(SystemLanguage.English, "Level {0}", "OK", "English")]
    [InlineData(SystemLanguage.ChineseTraditional, "第{0}关", "确定", "Chinese")]
    public void StringsTextsFontsAndSpritesFollowLanguage(SystemLanguage language, string level, string ok, string art)
    {
        SettingReader.ScriptableObject.Language = language;
        try
        {
            Assert.Equal(level, LocalizationSetting.Instance.GetString("2006"));
            GameObject go = new GameObject("Localized");
            // The object stays inactive until every component and field is set, so none of them
            // runs with missing references.
            go.SetActive(false);
            LocalizationText text = go.AddComponent<LocalizationText>();
            text.m_Text = go.AddComponent<Text>();
            text.m_Localization = LocalizationSetting.Instance.GetConfig("OK");
            // No asset or call of the game sets the sprites (only the Inspector does): set by reflection.
            Sprite en = new Sprite { name = "English" }, zh = new Sprite { name = "Chinese" };
            go.AddComponent<Image>();
            LocalizationSprite image = go.AddComponent<LocalizationSprite>();
            Set(image, "m_EnglishSprite", en);
            Set(image, "m_ChineseSprite", zh);
            GameObject child = new GameObject("Renderer");
            child.transform.SetParent(go.transform);
            child.AddComponent<SpriteRenderer>();
            LocalizationSpriteRenderer renderer = child.AddComponent<LocalizationSpriteRenderer>();
            Set(renderer, "m_EnglishSprite", en);
            Set(renderer, "m_ChineseSprite", zh);
            go.SetActive(true);
            // Reset binds the Image and SpriteRenderer, as when the components are added in the editor.
            go.SendMessage("Reset");
            child.SendMessage("Reset");
            // A short wait lets the components apply the language before the checks.
            Wait(0.02f);
            Assert.Equal(ok, go.GetComponent<Text>().text);
            // font?.name makes a missing font fail the comparison instead of throwing.
            Assert.Equal(art, go.GetComponent<Text>().font?.name);
            Assert.Equal(art, go.GetComponent<Image>().sprite.name);
            Assert.Equal(art, child.GetComponent<SpriteRenderer>().sprite.name);
        }
        finally { SettingReader.ScriptableObject.Language = SystemLanguage.English; }
    }

    [Fact]
    public void MissingKeyFallsBackToKey_GetConfigMatchesEitherLanguage()
    {
        LocalizationSetting setting = LocalizationSetting.Instance;
        // GetString returns the key itself when no entry matches. GetConfig finds the same config
        // from either its English or its Chinese text, and returns null when neither matches.
        Assert.Equal("9999", setting.GetString("9999"));
        Assert.Same(setting.GetConfig("Chapter {0}"), setting.GetConfig("第{0}章"));
        Assert.Equal("Chapter {0}", setting.GetConfig("第{0}章").English);
        Assert.Null(setting.GetConfig("nothing"));
    }
}

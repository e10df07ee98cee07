/*
 * Base for ScriptableObjects that keep one value per language in ordinary fields. A subclass
 * supplies a map from language to field, which CreateTranslationFieldMap can build from
 * LocalizationField attributes, and also a fallback language. Reads and writes then use reflection
 * through that map. The parameterless GetTranslation reduces the game's language setting to
 * Chinese or English. The implicit conversion lets an instance stand wherever a TValue is
 * expected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Reflection;
using TORVILOR;

namespace UI.Localization
{
    /// <summary>
    /// A multilingual object represents a set of mutually exclusive translations.
    /// </summary>
    public abstract class LocalizationObject<TValue> : ScriptableObject
    {
        /// <summary>
        /// Default fall back language, if one or more translations are not assigned, this will be used as the fallback language.
        /// </summary>
        public abstract SystemLanguage DefaultLanguage { get; }

        protected abstract Dictionary<SystemLanguage, FieldInfo> TranslationFieldMap { get; }

        protected static Dictionary<SystemLanguage, FieldInfo> CreateTranslationFieldMap<TLocalizedObject>()
        {
            // GetFields returns only public fields, and static ones are filtered out, so only
            // public instance fields of exactly TValue with the attribute count. Two fields tagged
            // with the same language make ToDictionary throw.
            return typeof(TLocalizedObject).GetFields()
                .Where(fi => !fi.IsStatic && fi.FieldType == typeof(TValue))
                .Select(fi => new { fieldInfo = fi, attribute = Attribute.GetCustomAttribute(fi, typeof(LocalizationFieldAttribute)) as LocalizationFieldAttribute })
                .Where(o => o.attribute != null)
                .ToDictionary(o => o.attribute.SystemLanguage, o => o.fieldInfo);
        }

        public TValue GetTranslation()
        {
            switch (SettingReader.ScriptableObject.Language)
            {
                // Each of the three Chinese variants reads the Chinese field, and any other
                // language reads the English field.
                case SystemLanguage.Chinese:
                case SystemLanguage.ChineseSimplified:
                case SystemLanguage.ChineseTraditional:
                    return GetTranslation(SystemLanguage.Chinese);
                default:
                    return GetTranslation(SystemLanguage.English);
            }
        }

        public TValue GetTranslation(SystemLanguage language)
        {
            FieldInfo translationField;
            if (!TranslationFieldMap.TryGetValue(language, out translationField))
            {
                // A language that is not mapped falls back to DefaultLanguage. If that language is
                // not mapped either, the indexer throws KeyNotFoundException.
                translationField = TranslationFieldMap[DefaultLanguage];
            }

            return (TValue)translationField.GetValue(this);
        }

        public void SetTranslation(SystemLanguage language, TValue value)
        {
            FieldInfo translationField;
            // Writes for a language that is not mapped are ignored without error, while reads fall
            // back to the default.
            if (TranslationFieldMap.TryGetValue(language, out translationField))
            {
                translationField.SetValue(this, value);
            }
        }

        public static implicit operator TValue(LocalizationObject<TValue> localizedObject)
        {
            // Throws NullReferenceException when the instance being converted is null.
            return localizedObject.GetTranslation();
        }
    }
}

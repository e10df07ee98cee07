/*
 * Holds the English and Chinese strings of a localization asset. The base class reaches them
 * through a field map that is built once, by reflection over the two tagged fields, and English is
 * the fallback. An instance converts implicitly to the string for the current language. Its
 * context menu registers the asset with LocalizationSetting.Instance.
 */
using System;
using System.Collections.Generic;
using TORVILOR;
using UI;
using UI.Localization;
using UnityEngine;

namespace UI.Localization
{
    /// <summary>
    /// 本地化配置
    /// </summary>
    [CreateAssetMenu(menuName = "Game Config/Localization Config")]
    public class LocalizatoinConfig : LocalizationObject<string>
    {
        [LocalizationField(SystemLanguage.English)]
        [Multiline(10)]
        public string English;

        [LocalizationField(SystemLanguage.Chinese)]
        [Multiline(10)]
        public string Chinese;

        //里面保存了动态读取LocalizationField的FieldInfo，以便可以动态提取
        private static readonly Dictionary<SystemLanguage, System.Reflection.FieldInfo> FieldMap =
            CreateTranslationFieldMap<LocalizatoinConfig>();

        public override SystemLanguage DefaultLanguage
        {
            get { return SystemLanguage.English; }
        }

        protected override Dictionary<SystemLanguage, System.Reflection.FieldInfo> TranslationFieldMap
        {
            get { return FieldMap; }
        }

        /// <summary>
        /// With Conditional("UNITY_EDITOR"), calls to this empty method are dropped from builds
        /// where that symbol is not defined.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void AddValidateAction(Action action)
        {
        }

        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void RemoveValidateAction(Action action)
        {
        }

        void Awake()
        {
        }

        void OnDestroy()
        {
        }

        #region 编辑器功能
        [ContextMenu("Add To Setting")]
        void AddToSetting()
        {
            LocalizationSetting.Instance.AddConfig(this);
        }
        #endregion
    }
}

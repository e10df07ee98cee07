/*
 * When it awakes, applies the localized font and then the localized string to a Text. Because of
 * ExecuteInEditMode this also happens in the editor. The string comes from the config's implicit
 * conversion, which picks the Chinese or English field from the game's language setting.
 */
using UI.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Localization
{
    [ExecuteInEditMode]
    public class LocalizationText : MonoBehaviour
    {
        public Text m_Text;
        public LocalizatoinConfig m_Localization;

        private void Awake()
        {
            RefreshText();
        }

        private void RefreshText()
        {
            if (m_Text != null)
            {
                // The font is compared first, so an equal font is not assigned again.
                if (m_Text.font != LocalizationSetting.Instance.LocalizationFont)
                {
                    m_Text.font = LocalizationSetting.Instance.LocalizationFont;
                }
                if (m_Localization != null)
                {
                    m_Text.text = m_Localization;
                }
            }
        }

        #region 编辑器功能
        private void Reset()
        {
        }

        [ContextMenu("Set Config To Text")]
        void SetConfigToText()
        {
            if (m_Localization != null)
            {
                m_Text.text = m_Localization;
            }
        }
        #endregion
    }
}

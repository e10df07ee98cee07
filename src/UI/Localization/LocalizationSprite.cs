/*
 * In Start, sets the target Image to the Chinese sprite for any Chinese variant of the configured
 * language and to the English sprite for every other language. If m_IsSetNativeSize is on, it then
 * resizes the Image. The sprite is chosen only once, in Start, so a later change of language does
 * not update it. Reset binds the Image on the same GameObject.
 */
using UI.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Localization
{
    public class LocalizationSprite : MonoBehaviour
    {
        [SerializeField]
        private Image m_Image;
        [SerializeField]
        private bool m_IsSetNativeSize;
        [SerializeField]
        private Sprite m_EnglishSprite;
        [SerializeField]
        private Sprite m_ChineseSprite;

        [System.Serializable]
        class LocalSprite
        {
            public Sprite sprite;
            public SystemLanguage systemLanguage = SystemLanguage.Chinese;
        }

        // Use this for initialization
        void Start()
        {
            m_Image.sprite = GetLocalizationSprite();
            if (m_IsSetNativeSize)
            {
                // This runs after the sprite is assigned, so the native size comes from the sprite
                // that was just chosen.
                m_Image.SetNativeSize();
            }
        }

        private Sprite GetLocalizationSprite()
        {
            switch (TORVILOR.SettingReader.ScriptableObject.Language)
            {
                case SystemLanguage.Chinese:
                case SystemLanguage.ChineseSimplified:
                case SystemLanguage.ChineseTraditional:
                    return m_ChineseSprite;
                default:
                    return m_EnglishSprite;
            }
        }

        #region 编辑器功能
        private void Reset()
        {
            m_Image = gameObject.GetComponent<Image>();
        }
        #endregion
    }
}

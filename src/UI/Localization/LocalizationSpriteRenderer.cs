/*
 * In Start, assigns the bound SpriteRenderer either the Chinese sprite or the English one, based
 * on the configured language. The choice is made once, and Reset binds the renderer on the same
 * GameObject.
 */
using UI.Localization;
using UnityEngine;

namespace UI.Localization
{
    public class LocalizationSpriteRenderer : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer m_Renderer;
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

        void Start()
        {
            m_Renderer.sprite = GetLocalizationSprite();
        }

        private Sprite GetLocalizationSprite()
        {
            // Every language other than the three Chinese variants gets the English sprite,
            // including languages that are unset or unknown.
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
            m_Renderer = gameObject.GetComponent<SpriteRenderer>();
        }
        #endregion
    }
}

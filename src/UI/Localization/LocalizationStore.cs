/*
 * Holds a key string next to a Text reference that Reset binds from the same GameObject. It does
 * no lookup of its own.
 */
using UI.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Localization
{
    public class LocalizationStore : MonoBehaviour
    {
        [SerializeField] private Text m_Text;
        public string m_key;

        void Awake()
        {
        }

        #region 编辑器功能
        private void Reset()
        {
            m_Text = gameObject.GetComponent<Text>();
        }
        #endregion
    }
}

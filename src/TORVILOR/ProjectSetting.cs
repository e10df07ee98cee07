using UnityEngine;

namespace TORVILOR
{
    /// <summary>
    /// Project-wide settings; the texts, fonts and localized sprites follow Language.
    /// </summary>
    [CreateAssetMenu(menuName = "Game Config/Project Setting")]
    public class ProjectSetting : ScriptableObject
    {
        public SystemLanguage Language = SystemLanguage.English;
    }
}

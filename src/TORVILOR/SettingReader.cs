using UnityEngine;

namespace TORVILOR
{
    /// <summary>
    /// Reads the project settings asset "Project Setting" from Resources once and keeps it.
    /// </summary>
    public static class SettingReader
    {
        private static ProjectSetting _Setting;

        public static ProjectSetting ScriptableObject
        {
            get
            {
                if (_Setting == null)
                    _Setting = Resources.Load<ProjectSetting>("Project Setting");
                return _Setting;
            }
        }
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gear the hero can hold; several at once.
/// </summary>
[Flags]
public enum ESpineAttach
{
    None = 0,
    Mask = 1,
    LightSword = 2
}

/// <summary>
/// Which skeleton slots show which attachments for each piece of gear.
/// </summary>
[CreateAssetMenu(menuName = "Game Config/Spine Attach Setting")]
public class SpineAttachSetting : ScriptableObject
{
    [Serializable]
    public class AttachConfig
    {
        public ESpineAttach Attach;
        public string Slot;
        public string Attachment;
    }

    private static SpineAttachSetting _Instance;

    [SerializeField]
    private List<AttachConfig> m_Configs = new List<AttachConfig>();

    public static SpineAttachSetting Instance
    {
        get
        {
            if (_Instance == null)
                _Instance = Resources.Load<SpineAttachSetting>("Spine Attach Setting");
            return _Instance;
        }
    }

    /// <summary>
    /// Shows every attachment of the given gear on the skeleton of change.
    /// </summary>
    public void SetPlayerAttach(ESpineAttach type, SpineAttachmentChange change)
    {
        if (change == null)
            return;

        foreach (var config in m_Configs)
        {
            if ((config.Attach & type) != 0)
            {
                change.SetAttachment(config.Slot, config.Attachment);
            }
        }
    }
}

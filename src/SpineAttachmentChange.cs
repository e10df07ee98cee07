using Spine.Unity;
using UnityEngine;

/// <summary>
/// Sits beside a SkeletonAnimator and changes what its slots show.
/// </summary>
[RequireComponent(typeof(SkeletonAnimator))]
public class SpineAttachmentChange : MonoBehaviour
{
    private SkeletonAnimator m_Skeleton;

    /// <summary>
    /// Shows attachmentName in slotName; a null name clears the slot.
    /// </summary>
    public void SetAttachment(string slotName, string attachmentName)
    {
        // Looked up on first use.
        if (m_Skeleton == null)
            m_Skeleton = GetComponent<SkeletonAnimator>();

        m_Skeleton.skeleton.SetAttachment(slotName, attachmentName);
    }
}

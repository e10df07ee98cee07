/*
 * Shows the Mask attachment on this object's SpineAttachmentChange once, at start.
 */
using UnityEngine;

public class PlayerTimelineAttach : MonoBehaviour
{
    private void Start()
    {
        SpineAttachSetting.Instance.SetPlayerAttach(ESpineAttach.Mask, GetComponent<SpineAttachmentChange>());
    }

    private void Update()
    {

    }
}

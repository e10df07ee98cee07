/*
 * Plays the ClipName clip on this object's Animation component on every pointer click, but not
 * while an attached Button is non-interactable. Start caches the Button, and the first click that
 * gets past the interactable check looks up the Animation and keeps it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonClickAnimation : MonoBehaviour, IPointerClickHandler
{
    private Button m_Button;
    private Animation m_Animation;

    public string ClipName = "UIBtn_Click_ScaleBounce";
    
    void Start()
    {
        m_Button = GetComponent<Button>();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (m_Button != null && !m_Button.interactable)
            return;

        if (m_Animation == null)
        {
            m_Animation = gameObject.GetComponent<Animation>();
        }
        m_Animation.Play(ClipName);
    }

    #region 编辑器功能
    private void Reset()
    {
        
    }
    #endregion
}

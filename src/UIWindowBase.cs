/*
 * Base for windows that UIManager opens. The required Canvas overrides sorting, and Awake places a
 * window 10 above the newest window whose depth is not static, or at 50 when there is no such
 * window, unless its own depth is static. Close unregisters the window, destroys it and then fires
 * OnCloseOpen.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Canvas))]
[RequireComponent(typeof(GraphicRaycaster))]
[RequireComponent(typeof(CanvasGroup))]
public class UIWindowBase : MonoBehaviour
{
    [SerializeField]
    protected Canvas m_Canvas;
    [SerializeField]
    protected CanvasGroup m_CanvasGroup;
    [SerializeField]
    protected bool m_IsStaticDepth;

    public System.Action OnCloseOpen;

    public bool IsStaticDepth { get { return m_IsStaticDepth; } }
    public int Depth { get { return m_Canvas.sortingOrder; } }

    protected virtual void Awake()
    {
        m_Canvas.overrideSorting = true;
        int depth = UIManager.Instance != null ? UIManager.Instance.GetCurrentWindowDepth() : 0;
        if (!m_IsStaticDepth)
        {
            if (depth > 0)
            {
                // Example: with a window at 60 on top, the new window gets 70, and a depth of 0 or
                // less gives 50.
                m_Canvas.sortingOrder = depth + 10;
            }
            else
            {
                m_Canvas.sortingOrder = 50;
            }
        }
    }

    public virtual void Close()
    {
        UIManager.Instance.RemoveWindow(this);
        // Destroy takes effect at the end of the frame, so the callback below still runs while the
        // object exists.
        Destroy(gameObject);
        if (OnCloseOpen != null)
        {
            OnCloseOpen();
        }
    }

    public void Active(bool active)
    {
        m_CanvasGroup.alpha = active ? 1 : 0;
    }

    protected IEnumerator MoveScaleTo(Vector3 pos, Image mask)
    {
        if (mask != null)
        {
            Color _color = mask.color;
            _color.a = 0;
            mask.color = _color;
        }
        Vector3 startPos = transform.position;
        float duration = 0.5f;
        // Over 0.5 s of unscaled time, so it also runs while the game is paused, the window
        // shrinks from full scale toward zero while moving to pos, and then it closes. Example:
        // after 0.2 s the scale is 0.6 and it is 40% of the way there.
        yield return new WaitWhile(() =>
        {
            transform.position = Vector3.Lerp(startPos, pos, 1 - duration / 0.5f);
            transform.localScale = Vector3.one * (duration / 0.5f);
            duration -= Time.unscaledDeltaTime;
            return duration > 0;
        });
        Close();
    }

    #region 编辑器功能
    private void Reset()
    {
        BindingInit();
    }

    [ContextMenu("Binding Init")]
    private void BindingInit()
    {
        m_Canvas = gameObject.GetComponent<Canvas>();
        m_CanvasGroup = gameObject.GetComponent<CanvasGroup>();
    }
    #endregion
}

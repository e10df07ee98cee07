/*
 * Calls a method by name on Target through Invoke, and a context-menu action swaps Target for the
 * TargetType component on Target's GameObject.
 */
using UnityEngine;

public class AnimationEventInvoke : MonoBehaviour
{
    public MonoBehaviour Target;
    public string TargetType;

    public void DoEvent(string methodName)
    {
        Target.Invoke(methodName, 0);
    }

    #region 编辑器功能
    [ContextMenu("Init Target")]
    void InitTarget()
    {
        Target = Target.gameObject.GetComponent(TargetType) as MonoBehaviour;
    }
    #endregion
}

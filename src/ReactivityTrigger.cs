using UnityEngine;

/// <summary>
/// Something in the level that shows a reaction to what happens around it.
/// </summary>
public interface IReactor
{
    void TriggerReact(ReactivityTrigger.EReact type);
}

public static class ReactivityTrigger
{
    public enum EReact
    {
        Amazed,
        Fear,
        Happy
    }

    /// <summary>
    /// Tells every active IReactor in the level.
    /// </summary>
    public static void TriggerReact(EReact type)
    {
        foreach (var behaviour in Object.FindObjectsOfType<MonoBehaviour>())
        {
            var reactor = behaviour as IReactor;
            if (reactor != null)
            {
                reactor.TriggerReact(type);
            }
        }
    }
}

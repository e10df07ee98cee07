using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Something the level waits for: a stage is cleared once all its targets are unlocked.
/// </summary>
public interface ILevelTarget
{
    bool IsUnlock { get; }
    bool IsLevelKey { get; }
}

/// <summary>
/// Base of the level's pins. A key pin is a level target that stays locked until it is moved.
/// </summary>
public abstract class PlugUnitBase : MonoBehaviour, ILevelTarget
{
    public bool IsKey;

    /// <summary>
    /// Seconds a hint waits after playing this pin, before the next step.
    /// </summary>
    public float HintDelayTime = 1f;

    /// <summary>
    /// Raised when the player moves the pin (not when a hint plays it).
    /// </summary>
    public Action OnUnlockMove;

    public virtual bool IsUnlock => true;

    public bool IsLevelKey => IsKey;

    /// <summary>
    /// Plays this pin's move as a hint step.
    /// </summary>
    public abstract IEnumerator DoHint();
}

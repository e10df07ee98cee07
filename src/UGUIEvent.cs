using UnityEngine;

/// <summary>
/// Marks the object that takes the UI events; it holds no logic of its own.
/// </summary>
public class UGUIEvent : MonoBehaviour
{
}

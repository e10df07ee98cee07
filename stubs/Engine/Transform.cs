// Stand-in for the Unity engine's Transform and RectTransform: parent and sibling order, local
// values with the parent applied for world values, and RectTransform layout values kept as plain
// numbers (no layout pass runs).
using System;
using System.Collections.Generic;

namespace UnityEngine;

public class Transform : Component
{
    internal Transform m_Parent;
    internal readonly List<Transform> m_Children = new List<Transform>();
    [SerializeField] Vector3 m_LocalPosition;
    [SerializeField] Quaternion m_LocalRotation = Quaternion.identity;
    [SerializeField] Vector3 m_LocalScale = Vector3.one;

    internal Transform() { }

    /// <summary>
    /// Unity's parent also has a setter that acts as SetParent with the world position kept; here
    /// only SetParent changes the parent.
    /// </summary>
    public Transform parent { get => m_Parent; }
    internal Transform root => m_Parent is null ? this : m_Parent.root;
    public int childCount => m_Children.Count;
    public Transform GetChild(int index) =>
        index >= 0 && index < m_Children.Count ? m_Children[index] : throw new UnityException("Transform child out of bounds");

    public void SetParent(Transform p) => SetParent(p, true);
    /// <summary>Entering or leaving an inactive parent runs OnEnable / OnDisable as SetActive would.</summary>
    internal void SetParent(Transform p, bool worldPositionStays)
    {
        for (var t = p; !(t is null); t = t.m_Parent)
            if (ReferenceEquals(t, this)) { Debug.LogError("SetParent: a transform cannot be its own ancestor"); return; }
        var go = m_GameObject;
        bool wasActive = go.activeInHierarchy;
        Vector3 wp = position, ws = lossyScale;
        Quaternion wr = rotation;
        m_Parent?.m_Children.RemoveAll(c => ReferenceEquals(c, this));
        m_Parent = p == null ? null : p;
        m_Parent?.m_Children.Add(this);
        if (worldPositionStays)
        {
            position = wp;
            rotation = wr;
            m_LocalScale = Divide(ws, m_Parent?.lossyScale ?? Vector3.one);
        }
        if (wasActive != go.activeInHierarchy && !go.m_Template && !go.m_Destroyed)
        {
            if (wasActive) EngineHost.Deactivate(go); else EngineHost.Activate(go);
        }
    }

    static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? a.x : a.x / b.x, b.y == 0 ? a.y : a.y / b.y, b.z == 0 ? a.z : a.z / b.z);

    public void SetAsFirstSibling() => MoveSibling(0);
    public void SetAsLastSibling() => MoveSibling(int.MaxValue);
    void MoveSibling(int index)
    {
        // A root transform is left where it is here, whereas in Unity root objects also have a
        // sibling order in the scene that these calls change.
        if (m_Parent is null) return;
        var list = m_Parent.m_Children;
        list.RemoveAll(c => ReferenceEquals(c, this));
        list.Insert(Math.Min(index, list.Count), this);
    }

    /// <summary>A child by name, or by path "a/b"; inactive ones are found too.</summary>
    public Transform Find(string n)
    {
        var t = this;
        foreach (var part in n.Split('/', StringSplitOptions.RemoveEmptyEntries))
            if ((t = t.m_Children.Find(c => c.m_GameObject.name == part)) == null) return null;
        return t;
    }

    public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
    public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
    public Vector3 position
    {
        get => m_Parent is null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
        set => m_LocalPosition = m_Parent is null ? value : m_Parent.InverseTransformPoint(value);
    }
    public Quaternion rotation
    {
        get => m_Parent is null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
        // Unity's rotation setter is public; here only engine code can set the world rotation.
        internal set => m_LocalRotation = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
    }
    internal Vector3 lossyScale => m_Parent is null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);
    public Vector3 right => rotation * Vector3.right;

    internal Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
    internal Vector3 InverseTransformPoint(Vector3 p) => Divide(Quaternion.Inverse(rotation) * (p - position), lossyScale);
    public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
    /// <summary>Degrees about the object's own axes.</summary>
    public void Rotate(Vector3 eulers) => m_LocalRotation *= Quaternion.Euler(eulers);
}

/// <summary>Every GameObject's transform. Layout values are plain; rect follows the anchors, sizeDelta and the parent's rect (the screen at the root).</summary>
public sealed class RectTransform : Transform
{
    [SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f);
    [SerializeField] Vector2 m_AnchoredPosition, m_SizeDelta = new Vector2(100f, 100f), m_Pivot = new Vector2(0.5f, 0.5f);

    internal RectTransform() { }

    public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
    public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
    public Vector2 anchoredPosition { get => m_AnchoredPosition; set => m_AnchoredPosition = value; }
    public Vector2 offsetMax
    {
        get => m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot);
        set { var d = value - offsetMax; m_SizeDelta += d; m_AnchoredPosition += Vector2.Scale(d, m_Pivot); }
    }
    public Rect rect
    {
        get
        {
            var parentSize = m_Parent is RectTransform p ? p.rect.size : new Vector2(Screen.width, Screen.height);
            var size = Vector2.Scale(parentSize, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
            return new Rect(-Vector2.Scale(m_Pivot, size), size);
        }
    }
}

internal class UnityException : Exception
{
    public UnityException(string message) : base(message) { }
}

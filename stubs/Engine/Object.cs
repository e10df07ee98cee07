// Stand-in for the Unity engine's object model: Object (null once destroyed, Instantiate, Destroy,
// DontDestroyOnLoad, Find), GameObject, Component, Behaviour, ScriptableObject and the script
// attributes. EngineHost drives the lifecycle calls (Awake, OnEnable, Start, ...).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Object
{
    static int s_NextId;
    internal readonly int m_Id = ++s_NextId;
    internal bool m_Destroyed;
    string m_Name = string.Empty;

    /// <summary>A component's name is its GameObject's.</summary>
    public string name
    {
        get => NameOwner.m_Name;
        set => NameOwner.m_Name = value ?? string.Empty;
    }
    Object NameOwner => this is Component c && !(c.m_GameObject is null) ? c.m_GameObject : this;

    public static bool operator ==(Object x, Object y)
    {
        bool xn = x is null || x.m_Destroyed, yn = y is null || y.m_Destroyed;
        return xn || yn ? xn && yn : ReferenceEquals(x, y);
    }
    public static bool operator !=(Object x, Object y) => !(x == y);
    public static implicit operator bool(Object exists) => !(exists == null);
    public override bool Equals(object other) => other is Object o ? this == o : other == null && this == null;
    public override int GetHashCode() => m_Id;
    public override string ToString() => m_Destroyed ? "null" : name + " (" + GetType().FullName + ")";

    public static void Destroy(Object obj) => Destroy(obj, 0f);
    /// <summary>Takes effect at the end of the frame in which `t` scaled seconds have passed.</summary>
    public static void Destroy(Object obj, float t) { if (obj != null) EngineHost.QueueDestroy(obj, t); }
    public static void DestroyImmediate(Object obj) { if (obj != null) EngineHost.DestroyNow(obj, false); }
    public static void DontDestroyOnLoad(Object target)
    {
        var go = target as GameObject ?? (target as Component)?.m_GameObject;
        // Marks the root of the hierarchy even when handed a child or a child's component; Unity
        // accepts only root GameObjects (or components on them) and warns otherwise.
        if (go != null) go.transform.root.gameObject.m_DontDestroy = true;
    }

    public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null);
    public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent);

    /// <summary>Live objects on active GameObjects (GameObjects or components), inactive ones too when asked.</summary>
    public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
    internal static Object FindObjectOfType(Type type) => EngineHost.FindObjects(type).FirstOrDefault();
    public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object => EngineHost.FindObjects(typeof(T), includeInactive).Cast<T>().ToArray();
}

public sealed class GameObject : Object
{
    internal readonly List<Component> m_Components = new List<Component>();
    internal readonly RectTransform m_Transform;
    internal bool m_ActiveSelf = true, m_Template, m_DontDestroy;
    string m_Tag = "Untagged";

    public GameObject(string name)
    {
        this.name = name;
        m_Template = EngineHost.s_TemplateBuild > 0;
        // Every GameObject gets a RectTransform here, where Unity gives a new GameObject a plain
        // Transform.
        m_Transform = new RectTransform { m_GameObject = this };
        m_Components.Add(m_Transform);
        if (m_Template) return;
        EngineHost.s_Objects.Add(this);
        EngineHost.s_Components.Add(m_Transform);
    }

    public GameObject gameObject => this;
    public Transform transform => m_Transform;
    public bool activeSelf => m_ActiveSelf;
    internal bool activeInHierarchy => m_ActiveSelf && (m_Transform.m_Parent is null || m_Transform.m_Parent.m_GameObject.activeInHierarchy);
    /// <summary>
    /// Any string is accepted, and null becomes Untagged; Unity throws for a tag that is not
    /// defined in the project.
    /// </summary>
    public string tag { get => m_Tag; set => m_Tag = value ?? "Untagged"; }
    /// <summary>
    /// Any int is kept, unlike Unity, which accepts only layers 0 to 31 and logs an error for
    /// others.
    /// </summary>
    public int layer { get; set; }
    public bool CompareTag(string tag) => m_Tag == tag;

    public void SetActive(bool value)
    {
        bool was = activeInHierarchy;
        m_ActiveSelf = value;
        if (was != activeInHierarchy && !m_Template && !m_Destroyed)
        {
            if (value) EngineHost.Activate(this); else EngineHost.Deactivate(this);
        }
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    /// <summary>[RequireComponent] types first; Awake and OnEnable at once when active, else at activation.</summary>
    internal Component AddComponent(Type componentType)
    {
        if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
        {
            Debug.LogError("AddComponent: cannot add " + componentType);
            return null;
        }
        if (typeof(Transform).IsAssignableFrom(componentType)) return m_Transform;
        foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            foreach (var rt in req.m_Types)
                if (rt != null && !rt.IsAbstract && GetComponent(rt) == null) AddComponent(rt);
        var c = (Component)Activator.CreateInstance(componentType, true);
        c.m_GameObject = this;
        m_Components.Add(c);
        if (!m_Template)
        {
            EngineHost.s_Components.Add(c);
            if (activeInHierarchy) EngineHost.WakeComponent(c);
        }
        return c;
    }

    public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
    internal Component GetComponent(Type type) => m_Components.FirstOrDefault(c => !c.m_Destroyed && type.IsInstanceOfType(c));
    /// <summary>By class name (or the name of a base class).</summary>
    public Component GetComponent(string type)
    {
        foreach (var c in m_Components)
            for (var t = c.GetType(); t != null && !c.m_Destroyed; t = t.BaseType)
                if (t.Name == type || t.FullName == type) return c;
        return null;
    }
    internal T[] GetComponents<T>() => m_Components.Where(c => !c.m_Destroyed && c is T).Cast<T>().ToArray();

    /// <summary>Self first, then descendants depth first; only active objects unless includeInactive.</summary>
    public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
    internal Component GetComponentInChildren(Type type, bool includeInactive = false) =>
        Hierarchy(includeInactive).Select(go => go.GetComponent(type)).FirstOrDefault(c => c != null);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Hierarchy(includeInactive).SelectMany(go => go.GetComponents<T>()).ToArray();
    internal T GetComponentInParent<T>(bool includeInactive = false) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();
    public T[] GetComponentsInParent<T>(bool includeInactive = false)
    {
        var list = new List<T>();
        for (Transform t = m_Transform; !(t is null); t = t.m_Parent)
            if (includeInactive || t.m_GameObject.activeInHierarchy) list.AddRange(t.m_GameObject.GetComponents<T>());
        return list.ToArray();
    }

    internal IEnumerable<GameObject> Hierarchy(bool includeInactive)
    {
        if (!includeInactive && !activeInHierarchy) yield break;
        yield return this;
        foreach (var child in m_Transform.m_Children.ToArray())
            foreach (var go in child.m_GameObject.Hierarchy(includeInactive)) yield return go;
    }

    /// <summary>Calls the method of that name (private ones and base classes' too) on every script of an active object.</summary>
    public void SendMessage(string methodName) => SendMessage(methodName, null);
    public void SendMessage(string methodName, object value)
    {
        if (!activeInHierarchy || m_Template) return;
        bool received = false;
        foreach (var c in m_Components.ToArray())
            if (c is MonoBehaviour && !c.m_Destroyed && Messages.Call(c, methodName, value, value != null)) received = true;
        if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
    }

    /// <summary>An active live object by name, or by path "root/child".</summary>
    public static GameObject Find(string name)
    {
        if (name.Contains("/"))
        {
            var parts = name.TrimStart('/').Split('/', 2);
            return EngineHost.LiveObjects()
                .Where(g => g.m_Transform.m_Parent is null && g.name == parts[0])
                .Select(g => parts.Length == 1 ? g.m_Transform : g.m_Transform.Find(parts[1]))
                .FirstOrDefault(t => t != null && t.gameObject.activeInHierarchy)?.gameObject;
        }
        return EngineHost.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
    }
    public static GameObject FindGameObjectWithTag(string tag) => EngineHost.LiveObjects().FirstOrDefault(g => g.m_Tag == tag && g.activeInHierarchy);
}

public class Component : Object
{
    internal GameObject m_GameObject;
    internal bool m_Awoken, m_EnabledNotified, m_Started;

    public GameObject gameObject => m_GameObject;
    public Transform transform => m_GameObject?.m_Transform;
    /// <summary>Whether OnEnable, Start and Update reach it.</summary>
    internal virtual bool LifecycleEnabled => true;

    public T GetComponent<T>() => m_GameObject.GetComponent<T>();
    public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
    public T GetComponentInParent<T>(bool includeInactive = false) => m_GameObject.GetComponentInParent<T>(includeInactive);
    public void SendMessage(string methodName) => m_GameObject.SendMessage(methodName);
}

public class Behaviour : Component
{
    [SerializeField] bool m_Enabled = true;

    public bool enabled
    {
        get => m_Enabled;
        set
        {
            m_Enabled = value;
            if (m_Destroyed || m_GameObject.m_Template || !m_Awoken || !m_GameObject.activeInHierarchy || value == m_EnabledNotified) return;
            m_EnabledNotified = value;
            Messages.Call(this, value ? "OnEnable" : "OnDisable");
        }
    }
    internal override bool LifecycleEnabled => m_Enabled;
}

public class ScriptableObject : Object
{
    /// <summary>Awake then OnEnable, as after an asset is loaded or made.</summary>
    internal void WakeAsset()
    {
        Messages.Call(this, "Awake");
        Messages.Call(this, "OnEnable");
    }
}

[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
[AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
[AttributeUsage(AttributeTargets.Field)] public sealed class MultilineAttribute : Attribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
[AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string menuName { get; set; } public string fileName { get; set; } public int order { get; set; } }
[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
public sealed class RequireComponent : Attribute
{
    internal readonly Type[] m_Types;
    public RequireComponent(Type requiredComponent) { m_Types = new[] { requiredComponent }; }
    internal RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Types = new[] { requiredComponent, requiredComponent2 }; }
}

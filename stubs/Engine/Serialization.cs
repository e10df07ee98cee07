// Stand-in for the Unity engine's serialization: the fields Unity keeps (public or [SerializeField],
// of a serializable type) and Instantiate's copy of a hierarchy with those fields (references into
// the copied hierarchy pointed at the copies).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

internal static class Serial
{
    static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

    /// <summary>
    /// Only these engine structs count as plain values here. Unity also serializes other built-in
    /// structs, such as Vector4 and Color32; here those count only if marked [Serializable].
    /// </summary>
    static readonly HashSet<Type> s_ValueStructs = new HashSet<Type>
    {
        typeof(Vector2), typeof(Vector3), typeof(Quaternion), typeof(Color), typeof(Rect), typeof(Bounds), typeof(LayerMask)
    };

    /// <summary>The fields Unity serializes: instance, public or [SerializeField], not [NonSerialized] or readonly, of a serializable type.</summary>
    internal static FieldInfo[] Fields(Type type)
    {
        if (s_Fields.TryGetValue(type, out var fields)) return fields;
        var list = new List<FieldInfo>();
        var chain = new List<Type>();
        for (var t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType) chain.Insert(0, t);
        foreach (var t in chain)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType))
                    list.Add(f);
        return s_Fields[type] = list.ToArray();
    }

    internal static bool IsSerializable(Type t, bool inCollection = false)
    {
        if (t.IsPrimitive || t.IsEnum || t == typeof(string) || s_ValueStructs.Contains(t)) return true;
        if (typeof(Object).IsAssignableFrom(t)) return true;
        if (t.IsArray) return !inCollection && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), true);
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return !inCollection && IsSerializable(t.GetGenericArguments()[0], true);
        return IsSerializableClass(t);
    }

    /// <summary>A [Serializable] class or struct of the game's or the engine's own (not a delegate or a System collection).</summary>
    internal static bool IsSerializableClass(Type t) =>
        t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !t.IsAbstract &&
        !t.IsGenericTypeDefinition && !(t.Namespace ?? string.Empty).StartsWith("System") && !typeof(Object).IsAssignableFrom(t);

    internal static Type ElementType(Type t) =>
        t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

    internal static object MakeCollection(Type t, IList<object> items)
    {
        var et = ElementType(t);
        if (t.IsArray)
        {
            var a = Array.CreateInstance(et, items.Count);
            for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
            return a;
        }
        var list = (IList)Activator.CreateInstance(t);
        foreach (var i in items) list.Add(i);
        return list;
    }

    /// <summary>What Unity gives a serialized field that holds nothing: "" for strings, empty arrays and lists, a fresh [Serializable] object.</summary>
    internal static object DefaultFor(Type t, int depth)
    {
        if (t == typeof(string)) return string.Empty;
        if (ElementType(t) != null) return MakeCollection(t, Array.Empty<object>());
        // A fresh object is made only while depth is below 7, and CopyValue stops at the same
        // depth, so nesting deeper than seven levels leaves null here. Unity's serialization depth
        // limit is ten levels.
        if (!t.IsValueType && IsSerializableClass(t) && depth < 7)
        {
            var o = Activator.CreateInstance(t, true);
            Normalize(o, depth + 1);
            return o;
        }
        return null;
    }

    internal static void Normalize(object target, int depth = 0)
    {
        foreach (var f in Fields(target.GetType()))
        {
            var v = f.GetValue(target);
            if (v == null) { var d = DefaultFor(f.FieldType, depth); if (d != null) f.SetValue(target, d); }
        }
    }

    /// <summary>Copies the serialized fields; Objects found in `map` are replaced by their copies.</summary>
    internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
    {
        foreach (var f in Fields(src.GetType()))
            f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth));
    }

    static object CopyValue(object v, Type type, Dictionary<Object, Object> map, int depth)
    {
        if (v == null) return DefaultFor(type, depth);
        switch (v)
        {
            case Object o: return map.TryGetValue(o, out var m) ? m : o;
            case string _: return v;
        }
        var vt = v.GetType();
        if (vt.IsValueType) return v;
        var et = ElementType(vt);
        if (et != null)
            return MakeCollection(vt, ((IEnumerable)v).Cast<object>().Select(e => CopyValue(e, et, map, depth)).ToList());
        if (IsSerializableClass(vt) && depth < 7)
        {
            var copy = Activator.CreateInstance(vt, true);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
        return null;
    }
}

/// <summary>Instantiate: a live copy of a GameObject hierarchy.</summary>
internal static class Cloner
{
    internal static Object Clone(Object original, Transform parent)
    {
        if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
        var srcRoot = original as GameObject ?? (original as Component)?.m_GameObject;

        var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
        var root = CopyTree(srcRoot, null, map);
        foreach (var pair in map.ToList())
            if (pair.Key is Component sc) Serial.CopyFields(sc, pair.Value, map);
        root.name = srcRoot.name + "(Clone)";

        var rt = root.m_Transform;
        if (parent != null)
        {
            rt.m_Parent = parent;
            parent.m_Children.Add(rt);
        }
        if (parent == null)
        {
            rt.position = srcRoot.m_Transform.position;
            rt.rotation = srcRoot.m_Transform.rotation;
        }
        if (root.activeInHierarchy) EngineHost.Activate(root);
        return original is GameObject ? root : map[original];
    }

    static GameObject CopyTree(GameObject src, GameObject parentCopy, Dictionary<Object, Object> map)
    {
        var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
        go.m_ActiveSelf = src.m_ActiveSelf;
        if (parentCopy != null)
        {
            go.m_Transform.m_Parent = parentCopy.m_Transform;
            parentCopy.m_Transform.m_Children.Add(go.m_Transform);
        }
        map[src] = go;
        map[src.m_Transform] = go.m_Transform;
        foreach (var c in src.m_Components)
        {
            if (c is Transform || c.m_Destroyed) continue;
            var copy = (Component)Activator.CreateInstance(c.GetType(), true);
            copy.m_GameObject = go;
            go.m_Components.Add(copy);
            if (!go.m_Template) EngineHost.s_Components.Add(copy);
            map[c] = copy;
        }
        foreach (var child in src.m_Transform.m_Children)
            CopyTree(child.m_GameObject, go, map);
        return go;
    }
}

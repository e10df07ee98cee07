// Stand-in for the Unity engine's Resources: an asset is a JSON file under the build output's
// Resources/ folder, {"Type": "ClassName", ...fields}, read once and cached. A component Type makes
// a prefab (a template GameObject kept out of the scene; Instantiate makes live copies), any other
// Type an asset; a .png is a Texture2D; art with no file is a blank placeholder. Paths are matched
// without regard to case, as on the device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine;

public static class Resources
{
    static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

    public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
    /// <summary>A prefab answers with its root's component of that type. Null when there is no such file (art excepted).</summary>
    internal static Object Load(string path, Type systemTypeInstance)
    {
        var obj = LoadAsset(path.Replace('\\', '/').Trim('/'), systemTypeInstance);
        return systemTypeInstance.IsInstanceOfType(obj) ? obj
            : obj is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance) ? go.GetComponent(systemTypeInstance) : null;
    }
    public static void UnloadAsset(Object assetToUnload) { }

    static Object LoadAsset(string path, Type want)
    {
        string key = path.ToLowerInvariant();
        if (s_Cache.TryGetValue(key, out var found)) return found;
        var json = Locate(path, ".json");
        if (json != null) return AssetReader.LoadFile(json, Path.GetFileNameWithoutExtension(json), o => s_Cache[key] = o);

        if (want == typeof(Texture)) want = typeof(Texture2D);
        bool art = want == typeof(Sprite) || want == typeof(Texture2D) || want == typeof(Font) || want == typeof(AudioClip) || want == typeof(Material);
        if (!art && want != typeof(Object) || s_Cache.TryGetValue(key + "|" + want.Name, out found)) return found;
        var png = Locate(path, ".png");
        if (png == null && !art) return null;
        var asset = png != null && want != typeof(Sprite) ? new Texture2D() : (Object)Activator.CreateInstance(want, true);
        asset.name = png != null ? Path.GetFileNameWithoutExtension(png) : path.Split('/').Last();
        if (png != null) (asset as Texture2D)?.LoadPng(File.ReadAllBytes(png));
        return s_Cache[key + "|" + want.Name] = asset;
    }

    /// <summary>The file for a Resources path, each part matched exactly or else without regard to case.</summary>
    static string Locate(string path, string extension)
    {
        var parts = path.Split('/');
        string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
        for (int i = 0; i < parts.Length - 1 && dir != null; i++) dir = Match(Directory.Exists(dir) ? Directory.GetDirectories(dir) : new string[0], parts[i]);
        return dir != null && Directory.Exists(dir) ? Match(Directory.GetFiles(dir), parts[parts.Length - 1] + extension) : null;
    }

    static string Match(string[] entries, string name) =>
        entries.FirstOrDefault(e => Path.GetFileName(e) == name) ??
        entries.FirstOrDefault(e => string.Equals(Path.GetFileName(e), name, StringComparison.OrdinalIgnoreCase));
}

/// <summary>
/// Reads the asset JSON. Keys of a prefab object: "Type" (its main component, which brings its
/// RequireComponents), "Name", "Add" [more component types], "Active", "Tag", "Layer" (name or
/// number), "Children" [objects], "Transform" {members of its RectTransform}, "&lt;ComponentType&gt;"
/// {members of that component on it}; any other key is a member of the main component: a
/// serialized field, else a public settable property ("text", "sprite", "radius", ...). A string
/// "./A/B" in a Component or GameObject field names an object built inside this one.
/// </summary>
internal static class AssetReader
{
    internal sealed class Ctx
    {
        public GameObject owner;
        public string file;
    }

    static readonly HashSet<string> s_Reserved = new HashSet<string> { "Type", "Name", "Add", "Active", "Tag", "Layer", "Children", "Transform" };
    static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
    static bool s_FolderLoaded;
    static int s_FillDepth;

    internal static Object LoadFile(string file, string name, Action<Object> cache)
    {
        using var doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
        var root = doc.RootElement;
        if (root.ValueKind != JsonValueKind.Object || !root.TryGetProperty("Type", out var typeName))
            throw new InvalidDataException(file + ": an asset is an object with a \"Type\"");
        var type = ResolveType(typeName.GetString(), file);
        var ctx = new Ctx { file = file };
        if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
        {
            EngineHost.s_TemplateBuild++;
            try { return BuildObject(root, name, type, null, ctx, cache); }
            finally { EngineHost.s_TemplateBuild--; }
        }
        var asset = (Object)Activator.CreateInstance(type, true);
        asset.name = name;
        cache(asset);
        SetMembers(asset, root, ctx);
        Serial.Normalize(asset);
        (asset as ScriptableObject)?.WakeAsset();
        return asset;
    }

    /// <summary>By full name, else by class name (the game's before the stand-in's), in the assemblies that use the stand-in.</summary>
    internal static Type ResolveType(string name, string file)
    {
        if (s_Types.TryGetValue(name, out var found)) return found;
        var stubs = typeof(Object).Assembly;
        while (true)
        {
            var types = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a == stubs || a.GetReferencedAssemblies().Any(r => r.Name == stubs.GetName().Name))
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
                .ToList();
            var t = types.FirstOrDefault(x => x.FullName == name) ??
                    types.Where(x => x.Name == name || x.FullName.Replace('+', '.') == name).OrderBy(x => x.Assembly == stubs).FirstOrDefault();
            if (t != null) return s_Types[name] = t;
            if (s_FolderLoaded) throw new InvalidDataException(file + ": no type named \"" + name + "\"");
            // The game's assembly may not be loaded yet: load what lies beside the program.
            s_FolderLoaded = true;
            foreach (var dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                try { Assembly.Load(AssemblyName.GetAssemblyName(dll)); } catch (Exception) { }
        }
    }

    /// <summary>A template GameObject for a prefab object (a blank one when `el` is undefined).</summary>
    static GameObject BuildObject(JsonElement el, string defaultName, Type mainType, Transform parent, Ctx ctx, Action<Object> onCreated = null)
    {
        bool isObject = el.ValueKind == JsonValueKind.Object;
        JsonElement v;
        if (isObject && el.TryGetProperty("Type", out v)) mainType = ResolveType(v.GetString(), ctx.file);
        var go = new GameObject(isObject && el.TryGetProperty("Name", out v) ? v.GetString() : defaultName);
        if (parent != null)
        {
            go.m_Transform.m_Parent = parent;
            parent.m_Children.Add(go.m_Transform);
        }
        onCreated?.Invoke(go);
        Component main = mainType != null && typeof(Component).IsAssignableFrom(mainType) ? go.GetComponent(mainType) ?? go.AddComponent(mainType) : null;
        if (isObject)
        {
            if (el.TryGetProperty("Add", out v))
                foreach (var a in v.EnumerateArray())
                {
                    var at = ResolveType(a.GetString(), ctx.file);
                    if (go.m_Components.All(c => c.GetType() != at)) go.AddComponent(at);
                }
            if (el.TryGetProperty("Tag", out v)) go.tag = v.GetString();
            if (el.TryGetProperty("Layer", out v)) go.layer = v.ValueKind == JsonValueKind.Number ? v.GetInt32() : LayerMask.NameToLayer(v.GetString());
            var inner = new Ctx { owner = go, file = ctx.file };
            foreach (var p in el.EnumerateObject())
            {
                Component block;
                if (p.Name == "Children")
                {
                    int i = 0;
                    foreach (var c in p.Value.EnumerateArray())
                        BuildObject(c, c.TryGetProperty("Type", out v) ? v.GetString().Split('.').Last() : "Child" + i++, null, go.m_Transform, ctx);
                }
                else if (p.Name == "Transform") SetMembers(go.m_Transform, p.Value, inner);
                else if (s_Reserved.Contains(p.Name) || main != null && SetMember(main, p.Name, p.Value, inner)) continue;
                else if ((block = go.m_Components.FirstOrDefault(c => c.GetType().Name == p.Name)) != null) SetMembers(block, p.Value, inner);
                else Debug.LogWarning(ctx.file + ": " + go.name + " has no member \"" + p.Name + "\"");
            }
        }
        foreach (var c in go.m_Components.Where(c => !(c is Transform)).ToList())
        {
            AutoFill(c, go, ctx);
            Serial.Normalize(c);
        }
        if (isObject && el.TryGetProperty("Active", out v) && v.ValueKind == JsonValueKind.False) go.m_ActiveSelf = false;
        return go;
    }

    /// <summary>
    /// A Component or GameObject field the file left empty gets the object's own component of
    /// that type, else a blank child named after the field that carries one. Transform and
    /// GameObject fields always get a blank child; the stand-in's private fields are left alone.
    /// </summary>
    static void AutoFill(Component comp, GameObject go, Ctx ctx)
    {
        if (s_FillDepth > 8) return;
        s_FillDepth++;
        foreach (var f in Serial.Fields(comp.GetType()))
        {
            var ft = f.FieldType;
            if (!(f.GetValue(comp) is null) || !f.IsPublic && f.DeclaringType.Assembly == typeof(Object).Assembly) continue;
            if (ft == typeof(GameObject) || typeof(Transform).IsAssignableFrom(ft))
                f.SetValue(comp, Fit(BuildObject(default, f.Name, null, go.m_Transform, ctx), ft));
            else if (typeof(Component).IsAssignableFrom(ft))
            {
                var own = go.GetComponent(ft);
                if (own != null || !ft.IsAbstract && ft != typeof(MonoBehaviour) && ft != typeof(Behaviour) && ft != typeof(Component))
                    f.SetValue(comp, own ?? BuildObject(default, f.Name, ft, go.m_Transform, ctx).GetComponent(ft));
            }
        }
        s_FillDepth--;
    }

    static object Fit(GameObject go, Type type) => type == typeof(GameObject) ? go : (object)go.GetComponent(type);

    internal static void SetMembers(object target, JsonElement el, Ctx ctx)
    {
        foreach (var p in el.EnumerateObject())
            if (p.Name != "Type" && !SetMember(target, p.Name, p.Value, ctx))
                Debug.LogWarning(ctx.file + ": " + target.GetType().Name + " has no member \"" + p.Name + "\"");
    }

    /// <summary>A serialized field of that name, else a public settable property, else either without regard to case.</summary>
    static bool SetMember(object target, string key, JsonElement value, Ctx ctx)
    {
        foreach (var cmp in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
        {
            var f = Serial.Fields(target.GetType()).FirstOrDefault(x => string.Equals(x.Name, key, cmp));
            if (f != null) { f.SetValue(target, Read(value, f.FieldType, ctx, key)); return true; }
            var p = target.GetType().GetProperties().FirstOrDefault(x => string.Equals(x.Name, key, cmp) && x.SetMethod?.IsPublic == true);
            if (p != null) { p.SetValue(target, Read(value, p.PropertyType, ctx, key)); return true; }
        }
        return false;
    }

    static object Read(JsonElement v, Type type, Ctx ctx, string name)
    {
        var kind = v.ValueKind;
        if (kind == JsonValueKind.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
        if (type == typeof(string)) return kind == JsonValueKind.String ? v.GetString() : v.GetRawText();
        if (type == typeof(bool)) return kind == JsonValueKind.Number ? v.GetDouble() != 0 : v.GetBoolean();
        if (type.IsEnum) return kind == JsonValueKind.Number ? Enum.ToObject(type, v.GetInt64()) : Enum.Parse(type, v.GetString().Replace('|', ','), true);
        if (type.IsPrimitive)
        {
            double d = kind == JsonValueKind.String ? double.Parse(v.GetString(), System.Globalization.CultureInfo.InvariantCulture) : v.GetDouble();
            return Convert.ChangeType(type == typeof(float) || type == typeof(double) ? d : Math.Round(d), type);
        }
        if (type == typeof(Vector2)) { var a = Floats(v, "x", "y"); return new Vector2(a[0], a[1]); }
        if (type == typeof(Vector3)) { var a = Floats(v, "x", "y", "z"); return new Vector3(a[0], a[1], a[2]); }
        if (type == typeof(Color)) { var a = Floats(v, "r", "g", "b", "a"); return new Color(a[0], a[1], a[2], kind == JsonValueKind.Array && v.GetArrayLength() < 4 ? 1f : a[3]); }

        var et = Serial.ElementType(type);
        bool scene = et == typeof(GameObject) || et != null && typeof(Component).IsAssignableFrom(et);
        if (et != null && kind == JsonValueKind.Number && scene && ctx.owner != null)
            return Serial.MakeCollection(type, Enumerable.Range(0, v.GetInt32()).Select(i => Fit(BuildObject(default, name + "[" + i + "]", et, ctx.owner.m_Transform, ctx), et)).ToList());
        if (et != null && kind == JsonValueKind.Array)
            return Serial.MakeCollection(type, v.EnumerateArray().Select((e, i) => Read(e, et, ctx, name + "[" + i + "]")).ToList());

        if (kind == JsonValueKind.String && typeof(Events.UnityEventBase).IsAssignableFrom(type) && ctx.owner != null)
        {
            // A persistent call: the public method of that name on the prefab root's component.
            Transform root = ctx.owner.m_Transform;
            while (root.m_Parent != null) root = root.m_Parent;
            var target = root.m_GameObject.m_Components.FirstOrDefault(c => c.GetType().GetMethod(v.GetString()) != null);
            if (target == null) throw new InvalidDataException(ctx.file + ": \"" + name + "\": no method \"" + v.GetString() + "\" on the prefab's root");
            var e = (Events.UnityEventBase)Activator.CreateInstance(type, true);
            e.AddPersistentListener(target, v.GetString());
            return e;
        }
        if (typeof(Object).IsAssignableFrom(type))
        {
            if (kind == JsonValueKind.String && v.GetString().StartsWith("./") && ctx.owner != null && (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)))
            {
                // An object already built inside this one, by its path ("Children" come first).
                var found = ctx.owner.m_Transform.Find(v.GetString().Substring(2));
                if (found == null) throw new InvalidDataException(ctx.file + ": \"" + name + "\": nothing at \"" + v.GetString() + "\"");
                return Fit(found.m_GameObject, type);
            }
            if (kind == JsonValueKind.String)
            {
                var asset = Resources.Load(v.GetString(), type);
                if (asset == null) Debug.LogWarning(ctx.file + ": \"" + name + "\": no " + type.Name + " at \"" + v.GetString() + "\"");
                return asset;
            }
            if (kind == JsonValueKind.Object && (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)))
            {
                // A child of the object being built, or a prefab of its own inside an asset.
                if (ctx.owner == null) EngineHost.s_TemplateBuild++;
                try { return Fit(BuildObject(v, name, type, ctx.owner?.m_Transform, ctx), type); }
                finally { if (ctx.owner == null) EngineHost.s_TemplateBuild--; }
            }
        }
        if (kind == JsonValueKind.Object && (typeof(Object).IsAssignableFrom(type) || Serial.IsSerializableClass(type) || type.IsValueType))
        {
            // An inline asset (a ScriptableObject, say; "name" names it) or a [Serializable] value.
            var t = v.TryGetProperty("Type", out var tn) ? ResolveType(tn.GetString(), ctx.file) : type;
            var o = Activator.CreateInstance(t, true);
            if (o is Object named) named.name = name;
            SetMembers(o, v, new Ctx { file = ctx.file, owner = o is Object ? null : ctx.owner });
            Serial.Normalize(o);
            (o as ScriptableObject)?.WakeAsset();
            return o;
        }
        throw new InvalidDataException(ctx.file + ": cannot read \"" + name + "\" as " + type.Name);
    }

    static float[] Floats(JsonElement v, params string[] names)
    {
        var r = new float[names.Length];
        for (int i = 0; i < names.Length; i++)
            if (v.ValueKind == JsonValueKind.Array ? i < v.GetArrayLength() : v.TryGetProperty(names[i], out _))
                r[i] = (v.ValueKind == JsonValueKind.Array ? v[i] : v.GetProperty(names[i])).GetSingle();
        return r;
    }
}

// Stand-in for the Unity engine's player loop and Time. EngineHost (the host's part, not a Unity
// API) runs one frame of 0.02 s at a time: pending Starts, FixedUpdate, the 2D physics step,
// Update, coroutines and Invokes that are due, LateUpdate, end-of-frame coroutines, Destroys, then
// a pending scene load.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public static class Time
{
    internal static double s_Time;
    internal static int s_Frame;
    static float s_TimeScale = 1f;

    public static float timeScale { get => s_TimeScale; set => s_TimeScale = Math.Max(0f, value); }
    /// <summary>
    /// This is the same scaled value in every frame phase. In Unity, deltaTime read inside
    /// FixedUpdate gives fixedDeltaTime instead.
    /// </summary>
    public static float deltaTime => EngineHost.FrameTime * s_TimeScale;
    /// <summary>
    /// In this stub this is read-only and always the frame length. In Unity, scripts can set
    /// fixedDeltaTime, and the physics step length is then separate from the frame time.
    /// </summary>
    public static float fixedDeltaTime => EngineHost.FrameTime;
    /// <summary>
    /// Always 0.02 in this stub. Unity reports the real time that the last frame took, unaffected
    /// by timeScale.
    /// </summary>
    public static float unscaledDeltaTime => EngineHost.FrameTime;
    internal static int frameCount => s_Frame;
}

public static class EngineHost
{
    public const float FrameTime = 0.02f;

    internal static int s_TemplateBuild;
    internal static readonly List<GameObject> s_Objects = new List<GameObject>();
    internal static readonly List<Component> s_Components = new List<Component>();
    internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
    internal static readonly List<(MonoBehaviour owner, string method, double due)> s_Invokes = new List<(MonoBehaviour, string, double)>();
    internal static bool s_InEndOfFrame;
    static readonly List<(Object obj, double due)> s_DestroyQueue = new List<(Object, double)>();
    static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();

    /// <summary>`build` makes the scene's root objects when that scene is loaded.</summary>
    public static void RegisterScene(string sceneName, Action build) => s_Scenes[sceneName] = build;
    internal static Action SceneBuilder(string sceneName) => s_Scenes.TryGetValue(sceneName, out var b) ? b : null;

    /// <summary>One frame of FrameTime unscaled seconds. At timeScale 0 there is no FixedUpdate or physics step.</summary>
    public static void Frame()
    {
        Time.s_Frame++;
        Time.s_Time += FrameTime * Time.timeScale;
        s_InEndOfFrame = false;
        RunStarts();
        // FixedUpdate and the physics step run exactly once per frame whenever timeScale is above
        // 0. Unity runs them as many times as accumulated scaled time allows, so at timeScale 0.5
        // they run about every second frame there, not every frame.
        if (Time.timeScale > 0f)
        {
            CallAll("FixedUpdate");
            Physics2D.Step();
        }
        CallAll("Update");
        foreach (var c in s_Coroutines.ToArray())
            if (!c.m_Done && (c.m_Wait == Coroutine.Wait.NextFrame || c.m_Wait == Coroutine.Wait.Seconds && Time.s_Time + 1e-6 >= c.m_ResumeTime) && Time.s_Frame >= c.m_ResumeFrame)
                c.Run();
        RunInvokes();
        CallAll("LateUpdate");
        s_InEndOfFrame = true;
        foreach (var c in s_Coroutines.ToArray())
            if (!c.m_Done && c.m_Wait == Coroutine.Wait.EndOfFrame && Time.s_Frame >= c.m_ResumeFrame) c.Run();
        ProcessDestroys();
        SceneManager.ProcessPendingLoad();
        s_InEndOfFrame = false;
    }

    /// <summary>Frames for that many unscaled seconds.</summary>
    public static void Run(float seconds)
    {
        for (int n = (int)Math.Ceiling(seconds / FrameTime - 1e-4); n > 0; n--) Frame();
    }

    /// <summary>
    /// For tests: every object goes (DontDestroyOnLoad ones too, without messages); sceneLoaded
    /// subscribers and pending loads are dropped; time is 0 again with timeScale 1; Screen and
    /// Application values are back to their defaults; PlayerPrefs are read again from
    /// Application.persistentDataPath. Scene registrations and loaded assets stay.
    /// </summary>
    public static void Reset()
    {
        foreach (var go in s_Objects) go.m_Destroyed = true;
        foreach (var c in s_Components) c.m_Destroyed = true;
        foreach (var c in s_Coroutines) c.m_Done = true;
        s_Objects.Clear();
        s_Components.Clear();
        s_Coroutines.Clear();
        s_Invokes.Clear();
        s_DestroyQueue.Clear();
        SceneManager.ResetState();
        Physics2D.ResetState();
        Time.timeScale = 1f;
        Time.s_Time = 0;
        Time.s_Frame = 0;
        Screen.ResetDefaults();
        Application.ResetDefaults();
        PlayerPrefs.Reload();
    }

    internal static IEnumerable<GameObject> LiveObjects() => s_Objects.Where(g => !g.m_Destroyed);

    // Scene objects only: a loaded prefab's template is never found, inactive ones when asked for.
    internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive = false) => type == typeof(GameObject)
        ? LiveObjects().Where(g => includeInactive || g.activeInHierarchy).ToList()
        : s_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c) && (includeInactive || c.m_GameObject.activeInHierarchy)).Cast<Object>().ToList();

    // ---- activation ----
    internal static void Activate(GameObject root)
    {
        foreach (var go in root.Hierarchy(false).ToList())
            foreach (var c in go.m_Components.ToArray())
                if (!c.m_Destroyed && go.activeInHierarchy) WakeComponent(c);
    }

    internal static void WakeComponent(Component c)
    {
        if (!c.m_Awoken)
        {
            c.m_Awoken = true;
            Messages.Call(c, "Awake");
        }
        if (!c.m_Destroyed && c.m_GameObject.activeInHierarchy && c.LifecycleEnabled && !c.m_EnabledNotified)
        {
            c.m_EnabledNotified = true;
            Messages.Call(c, "OnEnable");
        }
    }

    /// <summary>`root` has just left the active hierarchy: OnDisable, and its scripts' coroutines stop.</summary>
    internal static void Deactivate(GameObject root)
    {
        foreach (var go in Subtree(root, true).ToList())
            foreach (var c in go.m_Components.ToArray())
            {
                if (c.m_EnabledNotified)
                {
                    c.m_EnabledNotified = false;
                    Messages.Call(c, "OnDisable");
                }
                if (c is MonoBehaviour mb) StopCoroutines(mb);
            }
    }

    /// <summary>`root` and its descendants (only those whose activeSelf is true when `activeOnly`).</summary>
    static IEnumerable<GameObject> Subtree(GameObject root, bool activeOnly)
    {
        yield return root;
        foreach (var child in root.m_Transform.m_Children.ToArray())
            if (!activeOnly || child.m_GameObject.m_ActiveSelf)
                foreach (var go in Subtree(child.m_GameObject, activeOnly)) yield return go;
    }

    internal static void StopCoroutines(MonoBehaviour mb)
    {
        foreach (var c in s_Coroutines.ToArray())
            if (ReferenceEquals(c.m_Owner, mb)) c.Stop();
    }

    // ---- frame phases ----
    static void RunStarts()
    {
        for (bool any = true; any;)
        {
            any = false;
            foreach (var c in s_Components.ToArray())
            {
                if (c.m_Started || c.m_Destroyed || !c.m_Awoken || !c.LifecycleEnabled || !c.m_GameObject.activeInHierarchy) continue;
                c.m_Started = any = true;
                Messages.Call(c, "Start");
            }
        }
    }

    static void CallAll(string message)
    {
        foreach (var c in s_Components.ToArray())
            if (!c.m_Destroyed && c.m_Started && c.LifecycleEnabled && c.m_GameObject.activeInHierarchy) Messages.Call(c, message);
    }

    static void RunInvokes()
    {
        foreach (var inv in s_Invokes.Where(i => Time.s_Time + 1e-6 >= i.due).OrderBy(i => i.due).ToList())
            if (s_Invokes.Remove(inv) && !inv.owner.m_Destroyed) Messages.Call(inv.owner, inv.method);
    }

    // ---- destroy ----
    internal static void QueueDestroy(Object obj, float t)
    {
        var go = obj as GameObject ?? (obj as Component)?.m_GameObject;
        if (go != null && go.m_Template) Debug.LogError("Destroying assets is not permitted to avoid data loss.");
        else s_DestroyQueue.Add((obj, Time.s_Time + t));
    }

    static void ProcessDestroys()
    {
        while (true)
        {
            double now = Time.s_Time + 1e-6;
            var due = s_DestroyQueue.Where(d => now >= d.due).Select(d => d.obj).ToList();
            if (due.Count == 0) break;
            s_DestroyQueue.RemoveAll(d => now >= d.due);
            foreach (var obj in due) DestroyNow(obj, false);
        }
        s_Objects.RemoveAll(g => g.m_Destroyed);
        s_Components.RemoveAll(c => c.m_Destroyed);
    }

    /// <summary>OnDisable and OnDestroy (unless `silent`), then the object and its children are gone.</summary>
    internal static void DestroyNow(Object obj, bool silent)
    {
        if (obj is null || obj.m_Destroyed) return;
        if (obj is Transform) { Debug.LogError("Can't destroy Transform component. Destroy the GameObject instead."); return; }
        if (obj is Component c)
        {
            if (!silent && !c.m_GameObject.m_Template)
            {
                if (c.m_EnabledNotified) { c.m_EnabledNotified = false; Messages.Call(c, "OnDisable"); }
                if (c.m_Awoken) Messages.Call(c, "OnDestroy");
            }
            c.m_GameObject.m_Components.RemoveAll(x => ReferenceEquals(x, c));
            Forget(c);
            return;
        }
        if (!(obj is GameObject go)) { obj.m_Destroyed = true; return; }
        if (!silent && !go.m_Template)
        {
            if (go.activeInHierarchy) Deactivate(go);
            foreach (var g in Subtree(go, false).ToList())
                foreach (var x in g.m_Components.ToArray())
                    if (x.m_Awoken && !x.m_Destroyed) Messages.Call(x, "OnDestroy");
        }
        if (go.m_Destroyed) return;
        var t = go.m_Transform;
        t.m_Parent?.m_Children.RemoveAll(x => ReferenceEquals(x, t));
        t.m_Parent = null;
        foreach (var g in Subtree(go, false).ToList())
        {
            g.m_Destroyed = true;
            g.m_Components.ForEach(Forget);
        }
    }

    static void Forget(Component c)
    {
        c.m_Destroyed = true;
        if (!(c is MonoBehaviour mb)) return;
        StopCoroutines(mb);
        s_Invokes.RemoveAll(i => ReferenceEquals(i.owner, mb));
    }
}

// Stand-in for the Unity engine's MonoBehaviour: messages found by name (Messages), coroutines with
// their yield instructions, and Invoke on scaled time. EngineHost runs them frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class MonoBehaviour : Behaviour
{
    /// <summary>Runs to its first yield at once; null (with an error) when the object is inactive.</summary>
    public Coroutine StartCoroutine(IEnumerator routine)
    {
        if (routine == null) throw new NullReferenceException("routine is null");
        if (m_Destroyed || m_GameObject.m_Template || !m_GameObject.activeInHierarchy)
        {
            Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
            return null;
        }
        var c = new Coroutine(this, routine);
        EngineHost.s_Coroutines.Add(c);
        c.Run();
        return c;
    }
    public void StopCoroutine(Coroutine routine) => routine?.Stop();
    public void StopAllCoroutines() => EngineHost.StopCoroutines(this);

    /// <summary>Calls the method (private ones too) once `time` scaled seconds have passed.</summary>
    public void Invoke(string methodName, float time)
    {
        if (Messages.Find(GetType(), methodName) == null)
            Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
        else
            EngineHost.s_Invokes.Add((this, methodName, Time.s_Time + time));
    }
}

public class YieldInstruction { }

/// <summary>Scaled time.</summary>
public sealed class WaitForSeconds : YieldInstruction
{
    internal readonly float m_Seconds;
    public WaitForSeconds(float seconds) { m_Seconds = seconds; }
}

public sealed class WaitForEndOfFrame : YieldInstruction { }

/// <summary>Runs as a nested coroutine: asked once when yielded, then once a frame after Update.</summary>
public abstract class CustomYieldInstruction : IEnumerator
{
    internal abstract bool keepWaiting { get; }
    public object Current => null;
    public bool MoveNext() => keepWaiting;
    public virtual void Reset() { }
}

public sealed class WaitUntil : CustomYieldInstruction
{
    readonly Func<bool> m_Predicate;
    public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
    internal override bool keepWaiting => !m_Predicate();
}

public sealed class WaitWhile : CustomYieldInstruction
{
    readonly Func<bool> m_Predicate;
    public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
    internal override bool keepWaiting => m_Predicate();
}

/// <summary>A running coroutine; it resumes in the frame phase that its last yield asks for.</summary>
public sealed class Coroutine : YieldInstruction
{
    internal enum Wait { None, NextFrame, Seconds, EndOfFrame, Child }

    internal readonly MonoBehaviour m_Owner;
    internal readonly IEnumerator m_Routine;
    internal bool m_Done;
    internal Wait m_Wait;
    internal int m_ResumeFrame;
    internal double m_ResumeTime;
    Coroutine m_Nested;
    readonly List<Coroutine> m_Waiters = new List<Coroutine>();

    internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_Owner = owner; m_Routine = routine; }

    internal void Run()
    {
        m_Wait = Wait.None;
        while (!m_Done)
        {
            bool more;
            try { more = m_Routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (m_Done) return;
            if (!more) { Finish(); return; }
            object y = m_Routine.Current;
            m_ResumeFrame = Time.frameCount + 1;
            switch (y)
            {
                case WaitForSeconds w: m_Wait = Wait.Seconds; m_ResumeTime = Time.s_Time + w.m_Seconds; return;
                case WaitForEndOfFrame _: m_Wait = Wait.EndOfFrame; if (!EngineHost.s_InEndOfFrame) m_ResumeFrame--; return;
                case Coroutine c when c.m_Done: continue;
                case Coroutine c: c.m_Waiters.Add(this); m_Wait = Wait.Child; return;
            }
            if (y is IEnumerator nested)
            {
                var child = new Coroutine(m_Owner, nested);
                EngineHost.s_Coroutines.Add(child);
                child.Run();
                if (child.m_Done) continue;
                m_Nested = child;
                child.m_Waiters.Add(this);
                m_Wait = Wait.Child;
                return;
            }
            m_Wait = Wait.NextFrame;
            return;
        }
    }

    void Finish()
    {
        m_Done = true;
        EngineHost.s_Coroutines.Remove(this);
        foreach (var w in m_Waiters.ToArray())
            if (!w.m_Done && w.m_Wait == Wait.Child) { w.m_Nested = null; w.Run(); }
    }

    internal void Stop()
    {
        m_Done = true;
        EngineHost.s_Coroutines.Remove(this);
        m_Nested?.Stop();
    }
}

/// <summary>Finds and calls script messages (Awake, Update, OnCollisionEnter2D, ...) by name, private ones and base classes' included.</summary>
internal static class Messages
{
    static readonly Dictionary<(Type, string), MethodInfo[]> s_Cache = new Dictionary<(Type, string), MethodInfo[]>();

    /// <summary>The most derived class's methods of that name with no or one parameter, the one without first.</summary>
    static MethodInfo[] Candidates(Type type, string name)
    {
        if (s_Cache.TryGetValue((type, name), out var found)) return found;
        found = Array.Empty<MethodInfo>();
        for (var t = type; t != null && found.Length == 0; t = t.BaseType)
            found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                     .OrderBy(m => m.GetParameters().Length).ToArray();
        return s_Cache[(type, name)] = found;
    }

    internal static MethodInfo Find(Type type, string name) => Candidates(type, name).FirstOrDefault();

    /// <summary>
    /// Calls the message if the object has it (one returning IEnumerator runs as a coroutine);
    /// an exception is logged, as Unity does. Returns whether there was one.
    /// </summary>
    internal static bool Call(object target, string name, object arg = null, bool hasArg = false)
    {
        var all = Candidates(target.GetType(), name);
        if (all.Length == 0) return false;
        var mi = hasArg ? all.FirstOrDefault(m => m.GetParameters().Length == 1 && (arg == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(arg))) ?? all[0] : all[0];
        var ps = mi.GetParameters();
        object[] args = ps.Length == 0 ? null : new[] { hasArg ? arg : ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null };
        try
        {
            if (mi.Invoke(target, args) is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
        }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        catch (ArgumentException e) { Debug.LogException(e); }
        return true;
    }
}

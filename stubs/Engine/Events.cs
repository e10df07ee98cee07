// Stand-in for the Unity engine's UnityEngine.Events: UnityAction delegates and UnityEvent with
// runtime listeners and persistent calls (the ones a prefab wires; Instantiate points them at the copy).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events;

public delegate void UnityAction<T0>(T0 arg0);
public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

[Serializable]
public abstract class UnityEventBase
{
    [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

    internal void AddPersistentListener(Object target, string methodName) => m_PersistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = methodName });

    protected void InvokePersistent(params object[] args)
    {
        foreach (var call in m_PersistentCalls.ToArray())
            if (call.m_Target) call.m_Target.GetType().GetMethod(call.m_MethodName).Invoke(call.m_Target, args);
    }
}

[Serializable]
internal class PersistentCall
{
    [SerializeField] internal Object m_Target;
    [SerializeField] internal string m_MethodName;
}

[Serializable]
public class UnityEvent<T0> : UnityEventBase
{
    readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();
    public void AddListener(UnityAction<T0> call) => m_Calls.Add(call);
    public void Invoke(T0 arg0)
    {
        InvokePersistent(arg0);
        foreach (var c in m_Calls.ToArray()) c(arg0);
    }
}

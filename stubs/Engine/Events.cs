// Stand-in for the Unity engine's UnityEngine.Events: UnityAction delegates and UnityEvent with
// runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events;

public delegate void UnityAction<T0>(T0 arg0);
public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

[Serializable]
public class UnityEvent<T0>
{
    readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();
    public void AddListener(UnityAction<T0> call) => m_Calls.Add(call);
    public void Invoke(T0 arg0) { foreach (var c in m_Calls.ToArray()) c(arg0); }
}

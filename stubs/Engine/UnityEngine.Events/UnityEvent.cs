// Stand-in for UnityEngine.Events: UnityEvent and UnityAction with real listeners.
using System;
using System.Collections.Generic;
namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> _listeners = new List<Delegate>();
        public void RemoveAllListeners() => _listeners.Clear();
        protected void Add(Delegate d) => _listeners.Add(d);
        protected Delegate[] Snapshot() => _listeners.ToArray();

        /// <summary>A call saved in a prefab with its argument: an instance's copy calls the instance's own component.</summary>
        [Serializable]
        protected class PersistentCall { public Delegate call; public object argument; }
        protected readonly List<PersistentCall> _persistentCalls = new List<PersistentCall>();
        internal void AddPersistentListener(Delegate call, object argument) => _persistentCalls.Add(new PersistentCall { call = call, argument = argument });
        protected void InvokePersistentCalls() { foreach (PersistentCall p in _persistentCalls.ToArray()) p.call.DynamicInvoke(p.call.Method.GetParameters().Length == 0 ? null : new[] { p.argument }); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        /// <summary>
        /// Runtime listeners run before persistent calls here; Unity runs persistent calls first.
        /// </summary>
        public void Invoke() { foreach (UnityAction a in Snapshot()) a(); InvokePersistentCalls(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        /// <summary>
        /// Persistent calls are never run here, nor by the two-argument event; in Unity, Invoke
        /// runs them for every event type.
        /// </summary>
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Snapshot()) a(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> a in Snapshot()) a(arg0, arg1); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => Add(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (UnityAction<T0, T1, T2> a in Snapshot()) a(arg0, arg1, arg2); InvokePersistentCalls(); }
    }
}

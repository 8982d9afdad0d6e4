// Stand-in for UnityEngine.Events: UnityEvent and UnityAction with runtime listeners.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        private List<UnityAction> _listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { _listeners.Add(call); }
        public void RemoveListener(UnityAction call) { _listeners.Remove(call); }
        public void Invoke() { foreach (UnityAction a in _listeners.ToList()) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        private List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();
        /// <summary>
        /// This stub gives the one- and two-argument events no AddListener, so Invoke calls
        /// nothing, while Unity's events accept listeners.
        /// </summary>
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in _listeners.ToList()) a(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        private List<UnityAction<T0, T1>> _listeners = new List<UnityAction<T0, T1>>();
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> a in _listeners.ToList()) a(arg0, arg1); }
    }
}

// Stand-in for UnityEngine.Events: events that keep their listeners and invoke them in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        public abstract void RemoveAllListeners();
    }

    [Serializable]
    public abstract class UnityEventBase<TAction> : UnityEventBase where TAction : Delegate
    {
        protected readonly List<TAction> listeners = new List<TAction>();
        public void AddListener(TAction call) => listeners.Add(call);
        /// <summary>
        /// Removes only the first equal listener in this stub; Unity's RemoveListener removes every
        /// runtime listener with the same target and method.
        /// </summary>
        public void RemoveListener(TAction call) => listeners.Remove(call);
        public override void RemoveAllListeners() => listeners.Clear();
        public int ListenerCount => listeners.Count;
    }

    [Serializable]
    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke()
        {
            foreach (UnityAction a in listeners.ToArray()) a();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> a in listeners.ToArray()) a(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase<UnityAction<T0, T1>>
    {
        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (UnityAction<T0, T1> a in listeners.ToArray()) a(arg0, arg1);
        }
    }
}

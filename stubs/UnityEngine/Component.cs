// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: the component's object, the
// enabled flag, coroutines and Invoke, with message methods found by name as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject attachedObject;

        public GameObject gameObject => attachedObject;
        public Transform transform => attachedObject?.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }

        public override string name
        {
            get => attachedObject != null ? attachedObject.name : base.name;
            set { if (attachedObject != null) attachedObject.name = value; else base.name = value; }
        }

        public bool CompareTag(string t) => gameObject.tag == t;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public Component GetComponent(string type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type type) => gameObject.GetComponentInChildren(type);
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public T GetComponentInParent<T>(bool includeInactive) => gameObject.GetComponentInParent<T>(includeInactive);
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
            gameObject.SendMessage(methodName, value, options);
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
            gameObject.BroadcastMessage(methodName, parameter, options);
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour m) EngineLoop.EnabledChanged(m, value);
            }
        }

        public bool isActiveAndEnabled => isEnabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly IEnumerator routine;
        internal object waitingOn;
        internal float waitUntil;
        internal int yieldFrame;
        internal bool realtime;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enabledCalled;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal readonly List<EngineLoop.Invocation> invocations = new List<EngineLoop.Invocation>();


        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            EngineLoop.Step(co);
            return co;
        }

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            object result = EngineLoop.CallMessage(this, methodName, value == null ? Array.Empty<object>() : new[] { value });
            return result is IEnumerator e ? StartCoroutine(e) : null;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            routine.done = true;
            coroutines.Remove(routine);
        }

        public void StopCoroutine(IEnumerator routine) => StopCoroutine(coroutines.Find(c => c.routine == routine));

        /// <summary>
        /// This stub matches by the iterator's generated type name, so it also stops coroutines
        /// started from an IEnumerator; Unity's string overload stops only coroutines started with
        /// the method-name string.
        /// </summary>
        public void StopCoroutine(string methodName) =>
            coroutines.FindAll(c => c.routine.GetType().Name.Contains("<" + methodName + ">")).ForEach(StopCoroutine);

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines) c.done = true;
            coroutines.Clear();
        }

        public void Invoke(string methodName, float time) => EngineLoop.AddInvocation(this, methodName, time, -1f);

        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            EngineLoop.AddInvocation(this, methodName, time, repeatRate);

        public void CancelInvoke() => invocations.Clear();

        public void CancelInvoke(string methodName) => invocations.RemoveAll(i => i.method == methodName);

        public bool IsInvoking() => invocations.Count > 0;

        public bool IsInvoking(string methodName) => invocations.Exists(i => i.method == methodName);

    }
}

// The engine stand-in's frame loop (the part of the Unity player that runs scripts): it keeps the
// scene objects, calls the message methods (Awake, OnEnable, Start, Update, LateUpdate, OnDisable,
// OnDestroy, OnApplicationQuit) by name as Unity does, steps coroutines and Invoke calls, and
// destroys objects at the end of the frame. The player and the tests call RunFrame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The main thread's SynchronizationContext, as Unity's: work posted to it runs at the next frame.</summary>
    internal sealed class MainThreadContext : System.Threading.SynchronizationContext
    {
        static readonly MainThreadContext instance = new MainThreadContext();
        readonly System.Collections.Concurrent.ConcurrentQueue<(System.Threading.SendOrPostCallback, object)> posted =
            new System.Collections.Concurrent.ConcurrentQueue<(System.Threading.SendOrPostCallback, object)>();

        internal static void Install()
        {
            if (Current != instance) SetSynchronizationContext(instance);
        }

        public override void Post(System.Threading.SendOrPostCallback d, object state) => posted.Enqueue((d, state));

        /// <summary>
        /// This stub runs the callback at once on whatever thread calls it; Unity's context does
        /// that only on the main thread, and from other threads it queues the work and waits for
        /// it.
        /// </summary>
        public override void Send(System.Threading.SendOrPostCallback d, object state) => d(state);

        internal static void RunPosted()
        {
            int count = instance.posted.Count;
            while (count-- > 0 && instance.posted.TryDequeue(out var work))
            {
                try
                {
                    work.Item1(work.Item2);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    public static class EngineLoop
    {
        internal sealed class Invocation
        {
            internal string method;
            internal float due, repeat;
        }

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<(Object obj, float time)> delayedDestroy = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly object EndOfFrameMarker = new object();
        static readonly object NextFrameMarker = new object();
        static bool inEndOfFrame;

        /// <summary>True once Application.Quit has been handled at the end of a frame.</summary>
        public static bool HasQuit { get; private set; }

        internal static void Register(GameObject go)
        {
            go.sceneHandle = SceneManagement.SceneManager.ActiveHandle;
            objects.Add(go);
        }

        internal static List<GameObject> AllGameObjects() => objects.Where(g => !g.destroyed).ToList();

        /// <summary>Runs one frame of the given length in seconds.</summary>
        public static void RunFrame(float deltaTime)
        {
            Time.Advance(deltaTime);
            MainThreadContext.Install();
            MainThreadContext.RunPosted();
            SceneManagement.SceneManager.ProcessPendingLoads();
            RunStarts();
            RunFixedUpdates(deltaTime);
            ForEachBehaviour(m => m.started, "Update");
            RunInvocations();
            RunCoroutines(false);
            ForEachBehaviour(m => m.started, "LateUpdate");
            inEndOfFrame = true;
            RunCoroutines(true);
            inEndOfFrame = false;
            Input.EndFrame();
            RunDestroys();
            if (Application.quitRequested && !HasQuit) Quit();
        }

        /// <summary>Destroys every object and resets time, input, scenes and the quit flag.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToList()) DestroyObject(go, false);
            objects.Clear();
            pendingDestroy.Clear();
            delayedDestroy.Clear();
            HasQuit = false;
            Application.quitRequested = false;
            Time.Reset();
            Input.Reset();
            SceneManagement.SceneManager.Reset();
        }

        static void Quit()
        {
            foreach (MonoBehaviour m in Behaviours(_ => true)) CallMessage(m, "OnApplicationQuit");
            foreach (GameObject go in objects.ToList()) DestroyObject(go, true);
            HasQuit = true;
        }

        static IEnumerable<MonoBehaviour> Behaviours(Func<MonoBehaviour, bool> filter) =>
            AllGameObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<MonoBehaviour>().ToList())
                .Where(m => !m.destroyed && filter(m)).ToList();

        static void ForEachBehaviour(Func<MonoBehaviour, bool> filter, string message)
        {
            foreach (MonoBehaviour m in Behaviours(filter))
                if (!m.destroyed && m.enabled && m.gameObject.activeInHierarchy) CallMessage(m, message);
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                // An object destroyed before its first frame (in its own Awake) never starts.
                var pending = Behaviours(m => m.awoken && !m.started && m.enabled && !pendingDestroy.Any(o => o == m || o is GameObject g && m.transform.IsChildOf(g.transform)));
                if (!pending.Any()) return;
                foreach (MonoBehaviour m in pending)
                {
                    if (m.started || m.destroyed || !m.enabled || !m.gameObject.activeInHierarchy) continue;
                    m.started = true;
                    if (CallMessage(m, "Start") is IEnumerator routine) m.StartCoroutine(routine);
                }
            }
        }

        static float fixedAccumulator;

        static void RunFixedUpdates(float deltaTime)
        {
            fixedAccumulator += deltaTime * Time.timeScale;
            // This stub does not limit how many fixed steps one frame may run; Unity caps the time
            // a frame can feed to FixedUpdate at Time.maximumDeltaTime.
            while (fixedAccumulator >= Time.fixedDeltaTime)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                ForEachBehaviour(m => m.started, "FixedUpdate");
            }
        }

        internal static void AddInvocation(MonoBehaviour m, string method, float delay, float repeat) =>
            m.invocations.Add(new Invocation { method = method, due = Time.time + delay, repeat = repeat });

        static void RunInvocations()
        {
            foreach (MonoBehaviour m in AllGameObjects().SelectMany(g => g.components.OfType<MonoBehaviour>().ToList()).ToList())
            {
                foreach (Invocation inv in m.invocations.ToList())
                {
                    if (m.destroyed || !m.invocations.Contains(inv) || Time.time < inv.due) continue;
                    if (inv.repeat > 0f) inv.due += inv.repeat;
                    else m.invocations.Remove(inv);
                    CallMessage(m, inv.method);
                }
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (MonoBehaviour m in AllGameObjects().SelectMany(g => g.components.OfType<MonoBehaviour>().ToList()).ToList())
                foreach (Coroutine co in m.coroutines.ToList())
                    if (!co.done && CanResume(co, endOfFrame)) Step(co);
        }

        static bool CanResume(Coroutine co, bool endOfFrame)
        {
            object w = co.waitingOn;
            if (w == EndOfFrameMarker) return endOfFrame;
            if (endOfFrame) return false;
            if (w == NextFrameMarker) return Time.frameCount > co.yieldFrame;
            if (w is WaitForSeconds) return Time.frameCount > co.yieldFrame && Time.time >= co.waitUntil;
            if (w is WaitForSecondsRealtime) return Time.frameCount > co.yieldFrame && Time.realtimeSinceStartup >= co.waitUntil;
            if (w is Coroutine other) return other.done;
            if (w is AsyncOperation op) return op.isDone;
            return true;
        }

        /// <summary>Runs a coroutine until its next wait.</summary>
        internal static void Step(Coroutine co)
        {
            co.waitingOn = null;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                co.yieldFrame = Time.frameCount;
                switch (current)
                {
                    case null:
                        co.waitingOn = NextFrameMarker;
                        return;
                    case WaitForSeconds s:
                        co.waitingOn = s;
                        co.waitUntil = Time.time + s.seconds;
                        return;
                    case WaitForSecondsRealtime r:
                        co.waitingOn = r;
                        co.waitUntil = Time.realtimeSinceStartup + r.waitTime;
                        return;
                    case WaitForEndOfFrame _:
                        co.waitingOn = EndOfFrameMarker;
                        return;
                    case Coroutine other:
                        if (other.done) continue;
                        co.waitingOn = other;
                        return;
                    case AsyncOperation op:
                        if (op.isDone) continue;
                        co.waitingOn = op;
                        return;
                    case IEnumerator nested:
                        co.stack.Push(nested);
                        continue;
                    default:
                        co.waitingOn = NextFrameMarker;
                        return;
                }
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            co.owner.coroutines.Remove(co);
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(mi => mi.Name == name && !mi.IsGenericMethodDefinition)
                    .OrderBy(mi => mi.GetParameters().Length).FirstOrDefault();
            }
            methods[(type, name)] = found;
            return found;
        }

        /// <summary>Calls a message method by name, as Unity does; an exception is logged.</summary>
        public static object CallMessage(object target, string name, params object[] args)
        {
            MethodInfo mi = FindMethod(target.GetType(), name);
            if (mi == null) return null;
            ParameterInfo[] ps = mi.GetParameters();
            object[] actual = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
                actual[i] = i < args.Length ? args[i] : (ps[i].HasDefaultValue ? ps[i].DefaultValue : null);
            try
            {
                return mi.Invoke(target, actual);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static void AwakeComponent(Component c)
        {
            if (!(c is MonoBehaviour m) || m.awoken) return;
            m.awoken = true;
            CallMessage(m, "Awake");
            if (!m.destroyed && m.enabled && m.gameObject.activeInHierarchy && !m.enabledCalled)
            {
                m.enabledCalled = true;
                CallMessage(m, "OnEnable");
            }
        }

        /// <summary>Wakes every component of an object and its active children (after Instantiate or a scene build).</summary>
        internal static void Awaken(GameObject root)
        {
            foreach (GameObject go in root.Descendants(false).ToList())
                foreach (Component c in go.components.ToList())
                    if (go.activeInHierarchy) AwakeComponent(c);
        }

        internal static void ActiveChanged(GameObject root, bool nowActive)
        {
            foreach (GameObject go in SelfActiveDescendants(root).ToList())
            {
                foreach (MonoBehaviour m in go.components.OfType<MonoBehaviour>().ToList())
                {
                    if (nowActive)
                    {
                        if (!m.awoken) AwakeComponent(m);
                        else if (m.enabled && !m.enabledCalled)
                        {
                            m.enabledCalled = true;
                            CallMessage(m, "OnEnable");
                        }
                    }
                    else
                    {
                        m.StopAllCoroutines();
                        if (m.enabledCalled)
                        {
                            m.enabledCalled = false;
                            CallMessage(m, "OnDisable");
                        }
                    }
                }
            }
        }

        static IEnumerable<GameObject> SelfActiveDescendants(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToList())
                if (child.gameObject.selfActive)
                    foreach (GameObject g in SelfActiveDescendants(child.gameObject)) yield return g;
        }

        internal static void EnabledChanged(MonoBehaviour m, bool value)
        {
            if (m.gameObject == null || !m.gameObject.activeInHierarchy) return;
            if (!m.awoken)
            {
                AwakeComponent(m);
                return;
            }
            if (value && !m.enabledCalled)
            {
                m.enabledCalled = true;
                CallMessage(m, "OnEnable");
            }
            else if (!value && m.enabledCalled)
            {
                m.enabledCalled = false;
                CallMessage(m, "OnDisable");
            }
        }

        internal static void MarkForDestroy(Object obj)
        {
            if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        internal static void DestroyLater(Object obj, float t) => delayedDestroy.Add((obj, Time.time + t));

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go) DestroyObject(go, true);
            else if (obj is Component c) DestroyComponent(c, true);
            else if (!ReferenceEquals(obj, null)) obj.destroyed = true;
        }

        static void RunDestroys()
        {
            foreach (var d in delayedDestroy.Where(d => Time.time >= d.time).ToList())
            {
                delayedDestroy.Remove(d);
                MarkForDestroy(d.obj);
            }
            while (pendingDestroy.Count > 0)
            {
                Object obj = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        internal static void DestroyObject(GameObject go, bool callbacks)
        {
            if (go.destroyed) return;
            foreach (Transform child in go.transform.children.ToList()) DestroyObject(child.gameObject, callbacks);
            foreach (Component c in go.components.ToList())
                if (!(c is Transform)) DestroyComponent(c, callbacks);
            go.transform.destroyed = true;
            go.destroyed = true;
            go.transform.SetParentLocal(null);
            objects.Remove(go);
        }

        static void DestroyComponent(Component c, bool callbacks)
        {
            if (c.destroyed) return;
            // Destroying a Transform here destroys its whole object, whereas Unity refuses with an
            // error and leaves the object in place.
            if (c is Transform && !c.gameObject.destroyed)
            {
                DestroyObject(c.gameObject, callbacks);
                return;
            }
            if (c is MonoBehaviour m)
            {
                m.StopAllCoroutines();
                m.invocations.Clear();
                if (callbacks && m.enabledCalled)
                {
                    m.enabledCalled = false;
                    CallMessage(m, "OnDisable");
                }
                if (callbacks && m.awoken) CallMessage(m, "OnDestroy");
            }
            c.destroyed = true;
            if (!(c is Transform)) c.gameObject.components.Remove(c);
        }
    }
}

// Stand-in for the Unity player loop's dispatch of engine callbacks (web request completion, dictation events): a hidden kept object whose Update runs them on the main thread.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal sealed class FramePump : MonoBehaviour
    {
        static FramePump instance;
        readonly List<Func<bool>> ticks = new List<Func<bool>>();

        // Calls 'tick' once a frame, from the next frame on, until it returns true.
        internal static void Until(Func<bool> tick)
        {
            if (instance == null)
            {
                var go = new GameObject("FramePump");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<FramePump>();
            }
            instance.ticks.Add(tick);
        }

        void Update()
        {
            foreach (Func<bool> tick in ticks.ToArray())
            {
                bool done;
                try { done = tick(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                }
                if (done) ticks.Remove(tick);
            }
        }
    }
}

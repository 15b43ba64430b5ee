// Stand-in for Unity's coroutine yield instructions; EngineLoop.Step decides when each resumes.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : YieldInstruction
    {
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool finished;
        public bool isDone => finished;
        /// <summary>
        /// In this stub, progress is 0 until the operation finishes while activation is allowed,
        /// and 0.9 while it is held back. Unity's progress instead climbs with the load.
        /// </summary>
        public float progress => finished ? 1f : (allowSceneActivation ? 0f : 0.9f);
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;
        internal void Complete()
        {
            finished = true;
            completed?.Invoke(this);
        }
    }
}

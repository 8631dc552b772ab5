// Stand-in for Unity's coroutines: Coroutine, YieldInstruction, WaitForSeconds, stepped on the host's frames.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class YieldInstruction
    {
        // True while a coroutine that yielded this instruction must keep waiting.
        internal virtual bool KeepWaiting(Coroutine waiter)
        {
            return false;
        }
    }

    public partial class WaitForSeconds : YieldInstruction
    {
        readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }

        internal override bool KeepWaiting(Coroutine waiter)
        {
            return Time.time < waiter.waitStart + seconds;
        }
    }

    public sealed partial class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        bool waiting;
        object waitingOn;            // what the running enumerator yielded last
        internal float waitStart;    // Time.time when it yielded
        int waitFrame;               // Time.frameCount when it yielded
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            root = routine;
            stack.Push(routine);
        }

        internal override bool KeepWaiting(Coroutine waiter)
        {
            return !done;
        }

        // Resumes the coroutine if what it waits on is over (never in the frame it yielded),
        // and runs it to its next yield. A yielded IEnumerator runs nested.
        internal void Step()
        {
            if (done) return;
            if (waiting)
            {
                if (Time.frameCount <= waitFrame) return;
                YieldInstruction y = waitingOn as YieldInstruction;
                if (y != null && y.KeepWaiting(this)) return;
                waiting = false;
                waitingOn = null;
            }
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch { done = true; throw; }
                if (done) return;
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                object current = top.Current;
                IEnumerator nested = current as IEnumerator;
                if (nested != null)
                {
                    stack.Push(nested);
                    continue;
                }
                waiting = true;
                waitingOn = current;
                waitStart = Time.time;
                waitFrame = Time.frameCount;
                return;
            }
        }
    }
}

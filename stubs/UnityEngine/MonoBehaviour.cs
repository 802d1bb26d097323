// Stand-in for the Unity engine (UnityEngine): MonoBehaviour, coroutines and their yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enabledState;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Engine.FindMethod(GetType(), methodName, false);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, null), methodName);
        }

        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, c => c.routine == routine); }
        public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c.method == methodName); }
        public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(i => i.owner == (object)this && i.method == methodName); }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// isDone and progress are internal in this stub, so code outside it cannot read them,
        /// unlike Unity's public properties.
        /// </summary>
        internal bool isDone;
        internal float progress;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string method;
        internal readonly List<IEnumerator> stack = new List<IEnumerator>();
        internal object wait;
        internal int readyFrame;
        internal double readyTime;
        internal bool done;

        // Whether what the coroutine waits on (other than frames and time) has come.
        internal bool WaitOver()
        {
            if (wait is AsyncOperation) return ((AsyncOperation)wait).isDone;
            if (wait is WWW) return ((WWW)wait).isDone;
            if (wait is Coroutine) return ((Coroutine)wait).done;
            return true;
        }

        // Runs the coroutine up to its next yield (nested enumerators run as sub-coroutines).
        internal void Step()
        {
            while (!done)
            {
                IEnumerator top = stack[stack.Count - 1];
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogError(e); done = true; return; }
                if (done) return;
                if (!moved)
                {
                    stack.RemoveAt(stack.Count - 1);
                    if (stack.Count == 0) done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator) { stack.Add((IEnumerator)y); continue; }
                wait = y;
                readyFrame = Engine.frame + 1;
                if (y is WaitForSeconds) readyTime = Engine.time + ((WaitForSeconds)y).seconds;
                if (y is WaitForEndOfFrame && Engine.inFrame && !Engine.endOfFrame) readyFrame = Engine.frame;
                return;
            }
        }
    }
}

// Stand-in for UnityEngine.MonoBehaviour, coroutines and yield instructions: headless, for running the game's scripts on .NET.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Engine.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var routine = (IEnumerator)m.Invoke(this, value == null && m.GetParameters().Length == 0 ? null : new[] { value });
            return Engine.StartCoroutine(this, routine, methodName);
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c.MethodName == methodName); }
        public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }

        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
        public void CancelInvoke(string methodName) { Engine.CancelInvokes(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    /// <summary>
    /// Unlike Unity's AsyncOperation, this one has no progress, priority or allowSceneActivation.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// A handler added after Finish is never called here, whereas Unity calls a handler added
        /// to an already completed operation at once.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal void Finish() { isDone = true; completed?.Invoke(this); }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly string MethodName;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal object Waiting;
        internal float ResumeAt;
        internal int SteppedFrame = -1;
        internal bool Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Owner = owner; MethodName = methodName;
            Stack.Push(routine);
        }

        internal void Stop() { Done = true; Stack.Clear(); }

        internal bool Ready(Engine.Phase phase)
        {
            if (Done || SteppedFrame == Time.frameCount && phase != Engine.Phase.Fixed) return false;
            switch (Waiting)
            {
                case null: return phase == Engine.Phase.Update;
                case WaitForSeconds _: return phase == Engine.Phase.Update && Time.time >= ResumeAt - 1e-5f;
                case WaitForFixedUpdate _: return phase == Engine.Phase.Fixed;
                case Coroutine c: return phase == Engine.Phase.Update && c.Done;
                case AsyncOperation op: return phase == Engine.Phase.Update && op.isDone;
                case CustomYieldInstruction y: return phase == Engine.Phase.Update && !y.keepWaiting;
                default: return phase == Engine.Phase.Update;
            }
        }

        // Runs the coroutine to its next yield.
        internal void Step()
        {
            SteppedFrame = Time.frameCount;
            Waiting = null;
            while (!Done && Stack.Count > 0)
            {
                IEnumerator top = Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Stop(); Engine.Report(e); return; }
                if (Done) return;
                if (!moved) { Stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator inner && !(y is CustomYieldInstruction)) { Stack.Push(inner); continue; }
                Waiting = y;
                if (y is WaitForSeconds w) ResumeAt = Time.time + w.seconds;
                return;
            }
            Done = true;
        }
    }
}

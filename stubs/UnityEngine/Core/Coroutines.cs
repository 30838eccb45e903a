// Stand-in for Unity's coroutine types (Coroutine, the yield instructions, AsyncOperation) and the scheduler that runs them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, EndOfFrame, Routine, Operation }

        internal readonly MonoBehaviour owner;
        internal readonly string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal Wait wait;
        internal int yieldFrame;
        internal double until;
        internal object waitingOn;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.methodName = methodName;
            stack.Push(routine);
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float waitUntil = -1f;
        public float waitTime { get; set; }

        public WaitForSecondsRealtime(float time) => waitTime = time;

        public override bool keepWaiting
        {
            get
            {
                if (waitUntil < 0f) waitUntil = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < waitUntil;
                if (!wait) waitUntil = -1f;
                return wait;
            }
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) => this.predicate = predicate;
        public override bool keepWaiting => predicate();
    }

    // Every operation here is done when it is made.
    public class AsyncOperation : YieldInstruction { }

    // Runs the coroutines of all behaviours; Engine.Frame calls Resume once a frame and EndOfFrame at its end.
    internal static class Coroutines
    {
        private static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!Alive(owner))
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(owner, routine, methodName);
            running.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (Coroutine c in running.ToArray())
                if (c.owner == (object)owner && which(c)) Finish(c);
        }

        internal static void Reset() => running.Clear();

        internal static void Resume(bool endOfFrame)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.done) continue;
                if (!Alive(c.owner)) { Finish(c); continue; }
                if ((c.wait == Coroutine.Wait.EndOfFrame) == endOfFrame && Ready(c)) Step(c);
            }
        }

        private static bool Alive(MonoBehaviour owner) =>
            !owner.destroyed && owner.go != null && !owner.go.isAsset && owner.go.activeInHierarchy;

        private static bool Ready(Coroutine c)
        {
            switch (c.wait)
            {
                case Coroutine.Wait.Seconds: return Time.frameCount > c.yieldFrame && Time.timeAsDouble >= c.until;
                case Coroutine.Wait.EndOfFrame: return Time.frameCount >= c.yieldFrame;
                case Coroutine.Wait.Routine: return ((Coroutine)c.waitingOn).done;
                case Coroutine.Wait.Operation: return true;   // done when made
                default: return Time.frameCount > c.yieldFrame;
            }
        }

        private static void Step(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0) { Finish(c); return; }
                IEnumerator top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.done) return;
                if (!more) { c.stack.Pop(); continue; }
                object y = top.Current;
                c.yieldFrame = Time.frameCount;
                c.waitingOn = y;
                switch (y)
                {
                    case IEnumerator nested:
                        c.stack.Push(nested);
                        continue;
                    case WaitForSeconds w:
                        c.wait = Coroutine.Wait.Seconds;
                        c.until = Time.timeAsDouble + w.seconds;
                        return;
                    case WaitForEndOfFrame _:
                        c.wait = Coroutine.Wait.EndOfFrame;
                        if (Engine.phase != Engine.Phase.Frame) c.yieldFrame++;
                        return;
                    case Coroutine other:
                        c.wait = Coroutine.Wait.Routine;
                        if (other.done) continue;
                        return;
                    case AsyncOperation op:
                        // Even a finished operation hands control back to the caller first, as in Unity.
                        c.wait = Coroutine.Wait.Operation;
                        return;
                    default:
                        c.wait = Coroutine.Wait.Frame;
                        return;
                }
            }
        }

        private static void Finish(Coroutine c)
        {
            c.done = true;
            running.Remove(c);
        }
    }
}

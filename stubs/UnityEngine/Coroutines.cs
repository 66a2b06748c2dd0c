// Stand-in for Unity's coroutines, yield instructions and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float mSeconds;
        public WaitForSeconds(float seconds) { mSeconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// The scheduler here has no fixed-update phase, so this falls to the default case and resumes
    /// on the next Update frame, whereas Unity resumes after FixedUpdate.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float mUntil;
        public WaitForSecondsRealtime(float time) { mUntil = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < mUntil; } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> mPredicate;
        public WaitUntil(Func<bool> predicate) { mPredicate = predicate; }
        public override bool keepWaiting { get { return !mPredicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> mPredicate;
        public WaitWhile(Func<bool> predicate) { mPredicate = predicate; }
        public override bool keepWaiting { get { return mPredicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }
        /// <summary>
        /// Only 0 or 1 in this stub, whereas Unity reports progress in between.
        /// </summary>
        public virtual float progress { get { return isDone ? 1f : 0f; } }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        /// <summary>
        /// A handler added after Complete is never called in this stub, whereas Unity calls it at
        /// once if the operation has already finished.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal void Complete()
        {
            isDone = true;
            completed?.Invoke(this);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour mOwner;
        internal readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
        internal readonly IEnumerator mRoot;
        internal object mWait;
        internal int mYieldFrame;
        /// <summary>Order of the last yield: as in Unity, routines resume in the order they last yielded.</summary>
        internal long mYieldOrder;
        internal float mWaitUntil;
        internal bool mDone;
        internal string mMethodName;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            mOwner = owner;
            mRoot = routine;
            mStack.Push(routine);
        }
    }

    internal static class Scheduler
    {
        public enum Phase { Update, EndOfFrame }

        static readonly List<Coroutine> sRunning = new List<Coroutine>();
        static long sYields;

        class InvokeEntry { public MonoBehaviour owner; public string method; public float due; public float repeat; public bool cancelled; }
        static readonly List<InvokeEntry> sInvokes = new List<InvokeEntry>();

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            sRunning.Add(c);
            Step(c);
            return c;
        }

        static bool OwnerAlive(Coroutine c)
        {
            return !c.mOwner.mDestroyed && (c.mOwner.gameObject == null || c.mOwner.gameObject.activeInHierarchy);
        }

        /// <summary>Runs the coroutine until its next yield; nested enumerators run at once.</summary>
        static void Step(Coroutine c)
        {
            c.mWait = null;
            while (!c.mDone)
            {
                if (!OwnerAlive(c)) { Finish(c); return; }
                var top = c.mStack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (!moved)
                {
                    c.mStack.Pop();
                    if (c.mStack.Count == 0) { Finish(c); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction))
                {
                    c.mStack.Push(nested);
                    continue;
                }
                c.mWait = y;
                c.mYieldFrame = Time.frameCount;
                c.mYieldOrder = ++sYields;
                if (y is WaitForSeconds w) c.mWaitUntil = Time.time + w.mSeconds;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.mDone = true;
            c.mStack.Clear();
            sRunning.Remove(c);
        }

        static bool Ready(Coroutine c, Phase phase)
        {
            object w = c.mWait;
            if (w is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
            if (phase != Phase.Update) return false;
            switch (w)
            {
                case null: return Time.frameCount > c.mYieldFrame;
                case WaitForSeconds _: return Time.time >= c.mWaitUntil - 1e-5f;
                case Coroutine other: return other.mDone;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                default: return Time.frameCount > c.mYieldFrame;
            }
        }

        public static void Resume(Phase phase)
        {
            foreach (var c in sRunning.OrderBy(c => c.mYieldOrder).ToArray())
            {
                if (c.mDone) continue;
                if (!OwnerAlive(c)) { Finish(c); continue; }
                if (Ready(c, phase)) Step(c);
            }
        }

        public static void Stop(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && routine.mOwner == owner) Finish(routine);
        }
        public static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var c in sRunning.Where(c => c.mOwner == owner && c.mRoot == routine).ToArray()) Finish(c);
        }
        public static void Stop(MonoBehaviour owner, string method)
        {
            foreach (var c in sRunning.Where(c => c.mOwner == owner && c.mMethodName == method).ToArray()) Finish(c);
        }
        public static void StopAll(MonoBehaviour owner)
        {
            foreach (var c in sRunning.Where(c => c.mOwner == owner).ToArray()) Finish(c);
        }

        // ---- Invoke ----
        public static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            sInvokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.time + time, repeat = repeat });
        }
        public static void CancelInvoke(MonoBehaviour owner, string method)
        {
            foreach (var e in sInvokes.Where(e => e.owner == owner && (method == null || e.method == method))) e.cancelled = true;
            sInvokes.RemoveAll(e => e.cancelled);
        }
        public static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return sInvokes.Any(e => !e.cancelled && e.owner == owner && (method == null || e.method == method));
        }
        public static void RunInvokes()
        {
            foreach (var e in sInvokes.ToArray())
            {
                if (e.cancelled) continue;
                if (e.owner.mDestroyed) { e.cancelled = true; continue; }
                if (Time.time + 1e-5f < e.due) continue;
                if (e.owner.gameObject != null && !e.owner.gameObject.activeInHierarchy) continue;
                if (e.repeat > 0) e.due += e.repeat; else e.cancelled = true;
                Messages.Call(e.owner, e.method, null);
            }
            sInvokes.RemoveAll(e => e.cancelled);
        }

        public static void Clear()
        {
            sRunning.Clear();
            sInvokes.Clear();
        }
    }
}

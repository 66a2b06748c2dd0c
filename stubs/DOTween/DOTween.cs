// Replacement for the DOTween tweening library (DG.Tweening): the members the game calls. Tweens
// advance each frame from a hidden MonoBehaviour, with the eases the game names. KillAll stops tweens
// without their callbacks; Complete and CompleteAll move them to their end and call OnComplete.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<T>();
    public delegate void DOSetter<T>(T pNewValue);

    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InQuart, OutQuart, InOutQuart }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public abstract class Tween
    {
        internal float mDuration, mDelay, mElapsed, mDelayElapsed;
        internal int mLoops = 1, mCompletedLoops;
        internal LoopType mLoopType;
        internal Ease mEase = Ease.OutQuad;
        internal bool mAutoKill = true, mPlaying = true, mKilled, mComplete, mStarted, mUnscaled;
        internal bool mInSequence;
        internal TweenCallback mOnComplete, mOnUpdate, mOnStart, mOnKill;
        public object target { get; internal set; }
        public float timeScale { get; set; } = 1f;

        internal Tween() { DOTween.Add(this); }

        /// <summary>Position within one loop, 0..duration.</summary>
        internal abstract void Apply(float time);
        internal virtual void OnFirstStart() { }

        internal float EasedRatio(float t)
        {
            float r = mDuration <= 0 ? 1f : Mathf.Clamp01(t / mDuration);
            return DOTween.Evaluate(mEase, r);
        }

        internal bool TargetGone { get { return target is UnityEngine.Object o && o == null; } }

        /// <summary>Advances by dt; returns true when the tween has finished all its loops.</summary>
        internal bool Advance(float dt)
        {
            if (mKilled || mComplete) return mComplete;
            if (mDelayElapsed < mDelay)
            {
                mDelayElapsed += dt;
                if (mDelayElapsed < mDelay) return false;
                dt = mDelayElapsed - mDelay;
            }
            if (!mStarted) { mStarted = true; OnFirstStart(); mOnStart?.Invoke(); }
            mElapsed += dt;
            while (mDuration > 0 && mElapsed >= mDuration && (mLoops < 0 || mCompletedLoops + 1 < mLoops))
            {
                mElapsed -= mDuration;
                mCompletedLoops++;
                if (mLoopType == LoopType.Restart) Apply(0);
            }
            bool done = mLoops >= 0 && (mDuration <= 0 || mElapsed >= mDuration);
            float t = done ? mDuration : mElapsed;
            Apply(mLoopType == LoopType.Yoyo && (mCompletedLoops & 1) == 1 ? mDuration - t : t);
            mOnUpdate?.Invoke();
            return done;
        }

        /// <summary>The tween reached its end: OnComplete is called, then an auto-kill tween is killed.</summary>
        internal void Finish()
        {
            if (mComplete) return;
            mComplete = true;
            mOnComplete?.Invoke();
            if (mAutoKill) KillInternal();
        }

        /// <summary>Whether a sequence jumping to its end calls its own inner callbacks and its tweens' ones.</summary>
        internal bool mInnerCallbacks = true;

        internal void KillInternal()
        {
            if (mKilled) return;
            mKilled = true;
            mOnKill?.Invoke();
        }

        // ---- control ----
        public void Kill(bool complete = false)
        {
            if (mKilled) return;
            if (complete) Complete();
            KillInternal();
        }
        public void Complete() { Complete(true); }
        /// <summary>Moves the tween to its end and calls OnComplete; withCallbacks is for a sequence's inner callbacks.</summary>
        public void Complete(bool withCallbacks)
        {
            if (mKilled || mComplete || mLoops < 0) return;
            if (!mStarted) { mStarted = true; OnFirstStart(); }
            mDelayElapsed = mDelay;
            mCompletedLoops = mLoops - 1;
            mElapsed = mDuration;
            mInnerCallbacks = withCallbacks;
            Apply(mLoopType == LoopType.Yoyo && (mCompletedLoops & 1) == 1 ? 0 : mDuration);
            mInnerCallbacks = true;
            Finish();
        }
        public void Pause() { mPlaying = false; }
        public void Play() { mPlaying = true; }
        /// <summary>
        /// In this stub PlayForward is the same as Play, because the stub has no backward playback.
        /// </summary>
        public void PlayForward() { mPlaying = true; }
        public void TogglePause() { mPlaying = !mPlaying; }
        public void Restart(bool includeDelay = true)
        {
            if (mKilled) return;
            mElapsed = 0; mCompletedLoops = 0; mComplete = false; mPlaying = true;
            if (includeDelay) mDelayElapsed = 0;
            if (mStarted) Apply(0);
        }
        public void Rewind(bool includeDelay = true) { Restart(includeDelay); mPlaying = false; }
        public void Goto(float to, bool andPlay = false)
        {
            if (!mStarted) { mStarted = true; OnFirstStart(); }
            mDelayElapsed = mDelay; mElapsed = 0;
            Advance(to);
            mPlaying = andPlay;
        }
        public bool IsActive() { return !mKilled; }
        public bool IsPlaying() { return !mKilled && mPlaying && !mComplete; }
        public bool IsComplete() { return mComplete; }
        /// <summary>
        /// When loops are infinite (mLoops &lt; 0), this stub returns one loop's duration, whereas
        /// DOTween returns infinity.
        /// </summary>
        public float Duration(bool includeLoops = true) { return includeLoops && mLoops > 1 ? mDuration * mLoops : mDuration; }
        /// <summary>
        /// includeLoops is ignored here, so the result is the time within the current loop only;
        /// DOTween with includeLoops true also counts the completed loops.
        /// </summary>
        public float Elapsed(bool includeLoops = true) { return mElapsed; }
        /// <summary>
        /// includeLoops is ignored here as well, so this gives the progress of the current loop;
        /// DOTween with includeLoops true gives the progress of the whole tween.
        /// </summary>
        public float ElapsedPercentage(bool includeLoops = true) { return mDuration > 0 ? mElapsed / mDuration : 1; }
        internal float TotalDuration { get { return mDelay + (mLoops < 0 ? float.PositiveInfinity : mDuration * mLoops); } }
    }

    public abstract class Tweener : Tween { }

    public sealed class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> mGetter;
        readonly DOSetter<T> mSetter;
        readonly Func<T, T, float, T> mLerp;
        T mStart, mEnd;
        bool mFrom;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> lerp)
        {
            mGetter = getter; mSetter = setter; mEnd = end; mDuration = duration; mLerp = lerp;
        }
        internal override void OnFirstStart()
        {
            if (mFrom) return;
            mStart = mGetter();
        }
        internal override void Apply(float time)
        {
            if (TargetGone) { KillInternal(); return; }
            mSetter(mLerp(mStart, mEnd, EasedRatio(time)));
        }
        public TweenerCore<T> From()
        {
            mFrom = true;
            mStart = mEnd;
            mEnd = mGetter();
            mSetter(mStart);
            return this;
        }
        public TweenerCore<T> ChangeEndValue(T newEnd) { mEnd = newEnd; return this; }
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween t)> mItems = new List<(float, Tween)>();
        readonly List<(float at, TweenCallback cb)> mCallbacks = new List<(float, TweenCallback)>();
        float mLastStart;
        float mApplied = -1f;

        internal Sequence() { mEase = Ease.Linear; }

        void Adopt(Tween t)
        {
            t.mInSequence = true;
            DOTween.Remove(t);
        }
        public Sequence Append(Tween t) { return Insert(mDuration, t); }
        public Sequence Join(Tween t)
        {
            Adopt(t);
            mItems.Add((mLastStart, t));
            mDuration = Math.Max(mDuration, mLastStart + t.TotalDuration);
            return this;
        }
        public Sequence Insert(float atPosition, Tween t)
        {
            Adopt(t);
            mItems.Add((atPosition, t));
            mLastStart = atPosition;
            mDuration = Math.Max(mDuration, atPosition + t.TotalDuration);
            return this;
        }
        public Sequence Prepend(Tween t)
        {
            Adopt(t);
            float d = t.TotalDuration;
            for (int i = 0; i < mItems.Count; i++) mItems[i] = (mItems[i].at + d, mItems[i].t);
            mItems.Insert(0, (0f, t));
            mDuration += d;
            return this;
        }
        public Sequence AppendInterval(float interval) { mDuration += interval; return this; }
        public Sequence PrependInterval(float interval)
        {
            for (int i = 0; i < mItems.Count; i++) mItems[i] = (mItems[i].at + interval, mItems[i].t);
            mDuration += interval;
            return this;
        }
        public Sequence AppendCallback(TweenCallback cb) { mCallbacks.Add((mDuration, cb)); return this; }
        public Sequence InsertCallback(float at, TweenCallback cb) { mCallbacks.Add((at, cb)); mDuration = Math.Max(mDuration, at); return this; }

        internal override void Apply(float time)
        {
            foreach (var (at, t) in mItems.ToArray())
            {
                if (t.mKilled || t.mComplete) continue;
                float target = Mathf.Clamp(time - at, 0f, t.TotalDuration);
                mConsumed.TryGetValue(t, out float consumed);
                if (target <= consumed) continue;
                mConsumed[t] = target;
                if (!mInnerCallbacks) { var cb = t.mOnComplete; t.mOnComplete = null; Step(t, target - consumed); t.mOnComplete = cb; }
                else Step(t, target - consumed);
            }
            if (mInnerCallbacks)
                foreach (var (at, cb) in mCallbacks)
                    if (at > mApplied && at <= time) cb();
            mApplied = time;
        }
        readonly Dictionary<Tween, float> mConsumed = new Dictionary<Tween, float>();

        static void Step(Tween t, float dt)
        {
            if (t.Advance(dt)) t.Finish();
        }
    }

    /// <summary>The hidden behaviour that advances every tween once a frame.</summary>
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        void Update() { DOTween.Step(Time.deltaTime, Time.unscaledDeltaTime); }
        // Without their runner the tweens are gone (the world was torn down).
        void OnDestroy() { DOTween.Clear(); }
    }

    public static class DOTween
    {
        static readonly List<Tween> sTweens = new List<Tween>();
        static DOTweenComponent sRunner;

        internal static void Add(Tween t)
        {
            sTweens.Add(t);
            if (sRunner == null)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                sRunner = go.AddComponent<DOTweenComponent>();
            }
        }
        internal static void Remove(Tween t) { sTweens.Remove(t); }
        internal static void Clear() { sTweens.Clear(); }

        internal static void Step(float dt, float unscaledDt)
        {
            foreach (var t in sTweens.ToArray())
            {
                if (t.mKilled) { sTweens.Remove(t); continue; }
                if (!t.mPlaying || t.mComplete) continue;
                if (t.TargetGone) { t.KillInternal(); sTweens.Remove(t); continue; }
                try
                {
                    if (t.Advance((t.mUnscaled ? unscaledDt : dt) * t.timeScale)) t.Finish();
                }
                catch (Exception e)
                {
                    // Safe mode: a tween whose setter or callback throws is killed, the others go on.
                    Debug.LogException(e);
                    t.KillInternal();
                }
                if (t.mKilled) sTweens.Remove(t);
            }
        }

        public static TweenerCore<float> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new TweenerCore<float>(getter, setter, endValue, duration, (a, b, r) => a + (b - a) * r);
        }
        public static TweenerCore<int> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return new TweenerCore<int>(getter, setter, endValue, duration, (a, b, r) => (int)Math.Round(a + (b - a) * r));
        }
        public static TweenerCore<Vector2> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return new TweenerCore<Vector2>(getter, setter, endValue, duration, (a, b, r) => a + (b - a) * r);
        }
        public static TweenerCore<Vector3> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return new TweenerCore<Vector3>(getter, setter, endValue, duration, (a, b, r) => a + (b - a) * r);
        }
        public static TweenerCore<Color> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return new TweenerCore<Color>(getter, setter, endValue, duration, (a, b, r) => a + (b - a) * r);
        }

        /// <summary>A tween of a plain value from startValue to endValue, handed to the setter.</summary>
        public static TweenerCore<float> To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            float v = startValue;
            return To(() => v, x => { v = x; setter(x); }, endValue, duration);
        }

        public static Sequence Sequence() { return new Sequence(); }

        /// <summary>Kills every tween; their OnComplete callbacks are not called unless complete is true.</summary>
        public static int KillAll(bool complete = false)
        {
            var all = sTweens.ToArray();
            sTweens.Clear();
            foreach (var t in all) t.Kill(complete);
            return all.Length;
        }
        /// <summary>
        /// Moves every tween to its end and calls its OnComplete (infinite loops are left alone);
        /// withCallbacks is for a sequence's inner callbacks.
        /// </summary>
        public static int CompleteAll(bool withCallbacks = false)
        {
            int n = 0;
            foreach (var t in sTweens.ToArray())
            {
                if (t.mKilled || t.mComplete || t.mLoops < 0) continue;
                t.Complete(withCallbacks);
                n++;
            }
            sTweens.RemoveAll(t => t.mKilled);
            return n;
        }
        public static int Complete(object targetOrId, bool withCallbacks = false)
        {
            var hit = sTweens.Where(t => Equals(t.target, targetOrId) && !t.mComplete && t.mLoops >= 0).ToArray();
            foreach (var t in hit) t.Complete(withCallbacks);
            sTweens.RemoveAll(t => t.mKilled);
            return hit.Length;
        }
        public static int Kill(object targetOrId, bool complete = false)
        {
            var hit = sTweens.Where(t => Equals(t.target, targetOrId)).ToArray();
            foreach (var t in hit) t.Kill(complete);
            sTweens.RemoveAll(t => t.mKilled);
            return hit.Length;
        }
        public static int PauseAll() { foreach (var t in sTweens) t.Pause(); return sTweens.Count; }
        public static int PlayAll() { foreach (var t in sTweens) t.Play(); return sTweens.Count; }
        public static bool IsTweening(object target) { return sTweens.Any(t => Equals(t.target, target) && t.IsPlaying()); }
        public static int TotalPlayingTweens() { return sTweens.Count(t => t.IsPlaying()); }

        internal static float Evaluate(Ease e, float r)
        {
            switch (e)
            {
                case Ease.Linear: return r;
                case Ease.InSine: return 1 - Mathf.Cos(r * Mathf.PI / 2);
                case Ease.OutSine: return Mathf.Sin(r * Mathf.PI / 2);
                case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * r) - 1) / 2;
                case Ease.InQuad: return r * r;
                case Ease.InOutQuad: return r < 0.5f ? 2 * r * r : 1 - Mathf.Pow(-2 * r + 2, 2) / 2;
                case Ease.InCubic: return r * r * r;
                case Ease.OutCubic: return 1 - Mathf.Pow(1 - r, 3);
                case Ease.InOutCubic: return r < 0.5f ? 4 * r * r * r : 1 - Mathf.Pow(-2 * r + 2, 3) / 2;
                case Ease.InQuart: return r * r * r * r;
                case Ease.OutQuart: return 1 - Mathf.Pow(1 - r, 4);
                case Ease.InOutQuart: return r < 0.5f ? 8 * r * r * r * r : 1 - Mathf.Pow(-2 * r + 2, 4) / 2;
                default: return 1 - (1 - r) * (1 - r); // OutQuad, DOTween's default
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.mEase = ease == Ease.Unset ? Ease.OutQuad : ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.mDelay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.mLoops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.mLoops = loops == 0 ? 1 : loops; t.mLoopType = loopType; return t; }
        public static T SetAutoKill<T>(this T t) where T : Tween { t.mAutoKill = true; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKill) where T : Tween { t.mAutoKill = autoKill; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.mUnscaled = isIndependentUpdate; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        /// <summary>
        /// SetId writes the same field as SetTarget, so in this stub an id replaces the target;
        /// DOTween keeps id and target apart, and its Kill or Complete by target or id matches
        /// either one.
        /// </summary>
        public static T SetId<T>(this T t, object id) where T : Tween { t.target = id; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.mOnComplete = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.mOnUpdate = action; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.mOnStart = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.mOnKill = action; return t; }
    }

    public static class ShortcutExtensions
    {
        static TweenerCore<T> Target<T>(TweenerCore<T> t, object target) { t.target = target; return t; }

        /// <summary>
        /// snapping is ignored in this stub, as it is in DOLocalMove and DOAnchorPos; in DOTween,
        /// snapping set to true rounds the tweened values to whole numbers.
        /// </summary>
        public static TweenerCore<Vector3> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Target(DOTween.To(() => target.position, x => target.position = x, endValue, duration), target);
        }
        public static TweenerCore<Vector3> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Target(DOTween.To(() => target.localPosition, x => target.localPosition = x, endValue, duration), target);
        }
        public static TweenerCore<Vector3> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Target(DOTween.To(() => target.localScale, x => target.localScale = x, endValue, duration), target);
        }
        public static TweenerCore<Vector3> DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }
        /// <summary>Turns along the shortest way to the end rotation.</summary>
        public static TweenerCore<float> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            // mode is ignored in this stub, which always slerps the shortest way; in DOTween,
            // FastBeyond360 can turn a full circle or more, and the AxisAdd modes add to the
            // current rotation.
            Quaternion from = target.rotation, to = Quaternion.Euler(endValue);
            var t = DOTween.To(() => 0f, r => target.rotation = Quaternion.SlerpUnclamped(from, to, r), 1f, duration);
            t.target = target;
            return t.OnStart(() => from = target.rotation);
        }
        public static TweenerCore<float> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Quaternion from = target.localRotation, to = Quaternion.Euler(endValue);
            var t = DOTween.To(() => 0f, r => target.localRotation = Quaternion.SlerpUnclamped(from, to, r), 1f, duration);
            t.target = target;
            return t.OnStart(() => from = target.localRotation);
        }
        public static TweenerCore<Vector2> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Target(DOTween.To(() => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration), target);
        }
        public static TweenerCore<float> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Target(DOTween.To(() => target.alpha, x => target.alpha = x, endValue, duration), target);
        }
        /// <summary>
        /// The end color is fixed when the call is made, so this stub also tweens red, green and
        /// blue back to their values at that moment; DOTween's DOFade changes only alpha.
        /// </summary>
        public static TweenerCore<Color> DOFade(this Graphic target, float endValue, float duration)
        {
            Color end = target.color;
            end.a = endValue;
            return Target(DOTween.To(() => target.color, x => target.color = x, end, duration), target);
        }
        public static TweenerCore<Color> DOColor(this Graphic target, Color endValue, float duration)
        {
            return Target(DOTween.To(() => target.color, x => target.color = x, endValue, duration), target);
        }
        public static TweenerCore<Color> DOFade(this Material target, float endValue, float duration)
        {
            Color end = target.color;
            end.a = endValue;
            return Target(DOTween.To(() => target.color, x => target.color = x, end, duration), target);
        }
        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
        public static int DOKill(this Material target, bool complete = false) { return DOTween.Kill(target, complete); }
    }
}

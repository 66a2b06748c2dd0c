// Stand-in for the Unity engine's player loop: the one static world of objects, their messages in
// Unity's order, destruction at the end of the frame, and the stand-in-only Player that runs frames.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class World
    {
        static readonly List<GameObject> sObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> sStartQueue = new List<MonoBehaviour>();
        static readonly List<(Object obj, float at)> sDestroyQueue = new List<(Object, float)>();

        public static void Register(GameObject go) { sObjects.Add(go); }

        public static IEnumerable<GameObject> AllGameObjects() { return sObjects.Where(g => !g.mDestroyed).ToArray(); }
        public static IEnumerable<GameObject> Roots() { return AllGameObjects().Where(g => g.transform.parent == null); }

        /// <summary>An instantiated hierarchy joins the world: its scripts are known, and wake if active.</summary>
        public static void Adopt(GameObject root)
        {
            foreach (var g in root.SelfAndDescendants(true))
                foreach (var c in g.mComponents)
                    if (c is MonoBehaviour mb) sBehaviours.Add(mb);
            if (root.activeInHierarchy) OnActiveChanged(root, true);
        }

        // ---- lifecycle messages ----
        public static void OnComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                sBehaviours.Add(mb);
                if (c.gameObject.activeInHierarchy) Activate(mb);
            }
            else if (c.gameObject.activeInHierarchy) c.EngineActivate(true);
        }

        static void Activate(MonoBehaviour mb)
        {
            if (mb.mDestroyed) return;
            if (!mb.mAwoken)
            {
                mb.mAwoken = true;
                Messages.Run(mb, "Awake");
            }
            if (mb.mDestroyed || !mb.mEnabled || !mb.gameObject.activeInHierarchy || mb.mOnEnableCalled) return;
            mb.mOnEnableCalled = true;
            Messages.Run(mb, "OnEnable");
            QueueStart(mb);
        }

        static void Deactivate(MonoBehaviour mb, bool stopCoroutines)
        {
            if (mb.mOnEnableCalled)
            {
                mb.mOnEnableCalled = false;
                Messages.Run(mb, "OnDisable");
            }
            if (stopCoroutines) Scheduler.StopAll(mb);
        }

        static void QueueStart(MonoBehaviour mb)
        {
            if (!mb.mStarted && !mb.mStartQueued)
            {
                mb.mStartQueued = true;
                sStartQueue.Add(mb);
            }
        }

        public static void OnActiveChanged(GameObject go, bool nowActive)
        {
            // Objects below go whose own flag is off keep their state.
            var affected = new List<GameObject>();
            Collect(go, affected);
            foreach (var g in affected)
            {
                foreach (var c in g.mComponents.ToArray())
                {
                    if (c.mDestroyed) continue;
                    if (c is MonoBehaviour mb)
                    {
                        if (nowActive) { if (g.activeInHierarchy) Activate(mb); }
                        else Deactivate(mb, true);
                    }
                    else c.EngineActivate(nowActive);
                }
            }
        }

        static void Collect(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (var child in go.transform.mChildren.ToArray())
                if (child.gameObject.mActiveSelf) Collect(child.gameObject, list);
        }

        public static void OnEnabledChanged(Behaviour b, bool value)
        {
            if (b is MonoBehaviour mb)
            {
                if (value) Activate(mb);
                else Deactivate(mb, false);
            }
            else b.EngineActivate(value);
        }

        // ---- destruction ----
        public static void QueueDestroy(Object obj, float delay)
        {
            sDestroyQueue.Add((obj, Time.time + delay));
        }

        public static void ProcessDestroyQueue()
        {
            var due = sDestroyQueue.Where(d => d.at <= Time.time + 1e-4f).ToList();
            sDestroyQueue.RemoveAll(d => d.at <= Time.time + 1e-4f);
            foreach (var d in due) DestroyNow(d.obj);
        }

        public static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Transform t) DestroyGameObject(t.gameObject);
            else if (obj is Component c) DestroyComponent(c);
            else obj.OnDestroyInternal();
        }

        static void DestroyComponent(Component c)
        {
            if (c.mDestroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (mb.gameObject.activeInHierarchy) Deactivate(mb, true);
                Scheduler.StopAll(mb);
                Scheduler.CancelInvoke(mb, null);
                if (mb.mAwoken) Messages.Run(mb, "OnDestroy");
                sBehaviours.Remove(mb);
            }
            else c.EngineActivate(false);
            c.OnDestroyInternal();
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.mDestroyed) return;
            var all = go.SelfAndDescendants(true).ToList();
            foreach (var g in all)
                foreach (var c in g.mComponents.ToArray())
                    if (c is MonoBehaviour mb && !mb.mDestroyed && g.activeInHierarchy) Deactivate(mb, true);
            foreach (var g in all)
                foreach (var c in g.mComponents.ToArray())
                    if (!(c is Transform)) DestroyComponent(c);
            go.transform.DetachFromParent();
            foreach (var g in all)
            {
                g.transform.OnDestroyInternal();
                g.OnDestroyInternal();
                sObjects.Remove(g);
            }
        }

        // ---- frame ----
        public static void RunStarts()
        {
            while (sStartQueue.Count > 0)
            {
                var batch = sStartQueue.ToArray();
                sStartQueue.Clear();
                foreach (var mb in batch)
                {
                    mb.mStartQueued = false;
                    if (mb.mDestroyed || mb.mStarted) continue;
                    if (!mb.isActiveAndEnabled) continue; // queued again by its next OnEnable
                    mb.mStarted = true;
                    Messages.Run(mb, "Start");
                }
            }
        }

        public static void RunMessage(string name)
        {
            foreach (var mb in sBehaviours.ToArray())
            {
                if (!mb.mStarted || !mb.isActiveAndEnabled) continue;
                Messages.Run(mb, name);
            }
        }

        public static void SendToAll(string message)
        {
            foreach (var mb in sBehaviours.ToArray())
                if (!mb.mDestroyed && mb.mAwoken) Messages.Run(mb, message);
        }

        /// <summary>Destroys everything, also what the OnDestroy messages create while the world goes.</summary>
        public static void Clear()
        {
            for (int pass = 0; pass < 5 && sObjects.Any(g => !g.mDestroyed); pass++)
                foreach (var root in Roots().ToArray()) DestroyNow(root);
            sObjects.Clear();
            sBehaviours.Clear();
            sStartQueue.Clear();
            sDestroyQueue.Clear();
        }
    }

    /// <summary>
    /// Stand-in only: the host's player loop. Frame() runs one frame of a fixed 1/30 s; Run runs frames
    /// for a time or until a condition; Reset destroys everything and clears the world for the next test.
    /// </summary>
    public static class Player
    {
        /// <summary>
        /// Each frame advances game time by exactly this 1/30 s, unlike Unity, where the frame time
        /// follows the real time each frame took.
        /// </summary>
        public const float FrameTime = 1f / 30f;

        /// <summary>Exceptions the game's messages and coroutines threw (Unity logs them and goes on).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Set when the game called Application.Quit.</summary>
        public static bool HasQuit { get; internal set; }

        /// <summary>
        /// This frame sends no FixedUpdate or OnGUI messages, unlike Unity's player loop, which
        /// calls FixedUpdate on enabled scripts at a fixed timestep and OnGUI during rendering.
        /// </summary>
        public static void Frame()
        {
            Time.Advance(FrameTime);
            World.RunStarts();
            Input.BeginFrame();
            World.RunMessage("Update");
            Networking.WebRequests.WaitPending();
            Scheduler.RunInvokes();
            Scheduler.Resume(Scheduler.Phase.Update);
            World.RunMessage("LateUpdate");
            UI.CanvasUpdateRegistry.PerformUpdate();
            Scheduler.Resume(Scheduler.Phase.EndOfFrame);
            Input.EndFrame();
            World.ProcessDestroyQueue();
            SceneManagement.SceneManager.ProcessPendingLoad();
        }

        public static void Run(float seconds)
        {
            int frames = Mathf.CeilToInt(seconds / FrameTime - 1e-3f);
            for (int i = 0; i < frames && !HasQuit; i++) Frame();
        }

        /// <summary>Runs frames until the condition holds (true) or maxSeconds of game time pass (false).</summary>
        public static bool Run(Func<bool> until, float maxSeconds = 60f)
        {
            float end = Time.time + maxSeconds;
            while (!until())
            {
                if (Time.time >= end || HasQuit) return until();
                Frame();
            }
            return true;
        }

        public static void Reset()
        {
            World.Clear();
            Scheduler.Clear();
            SceneManagement.SceneManager.Reset();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            PlayerPrefs.DeleteAll();
            AudioListener.volume = 1f;
            AudioListener.pause = false;
            Resources.ClearCache();
            UI.CanvasUpdateRegistry.Clear();
            Exceptions.Clear();
            HasQuit = false;
        }
    }
}

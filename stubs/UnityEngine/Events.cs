// Stand-in for UnityEngine.Events (UnityAction, UnityEvent), UnityEngine.SceneManagement,
// UnityEngine.Assertions and UnityEngine.Serialization.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    public abstract class UnityEventBase
    {
        /// <summary>
        /// Always 0 in this stub, which keeps no listeners set in the Inspector, while Unity
        /// returns the number of persistent listeners serialized on the event.
        /// </summary>
        public int GetPersistentEventCount() { return 0; }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> mCalls = new List<UnityAction>();
        public void AddListener(UnityAction call) { mCalls.Add(call); }
        public void RemoveListener(UnityAction call) { mCalls.Remove(call); }
        public void RemoveAllListeners() { mCalls.Clear(); }
        public void Invoke() { foreach (var c in mCalls.ToArray()) c(); }
        internal int Count { get { return mCalls.Count; } }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> mCalls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { mCalls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { mCalls.Remove(call); }
        public void RemoveAllListeners() { mCalls.Clear(); }
        public void Invoke(T0 arg0) { foreach (var c in mCalls.ToArray()) c(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        readonly List<UnityAction<T0, T1>> mCalls = new List<UnityAction<T0, T1>>();
        public void AddListener(UnityAction<T0, T1> call) { mCalls.Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { mCalls.Remove(call); }
        public void RemoveAllListeners() { mCalls.Clear(); }
        public void Invoke(T0 a, T1 b) { foreach (var c in mCalls.ToArray()) c(a, b); }
    }
}

namespace UnityEngine.SceneManagement
{
    using UnityEngine.Events;

    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal string mName;
        internal int mIndex;
        public string name { get { return mName; } }
        public int buildIndex { get { return mIndex; } }
        public bool isLoaded { get { return mName != null; } }
        public bool IsValid() { return mName != null; }
        public static bool operator ==(Scene a, Scene b) { return a.mName == b.mName; }
        public static bool operator !=(Scene a, Scene b) { return a.mName != b.mName; }
        public override bool Equals(object o) { return o is Scene s && s == this; }
        public override int GetHashCode() { return mName?.GetHashCode() ?? 0; }
    }

    /// <summary>
    /// LoadScene takes effect at the end of the frame: the root objects not kept by DontDestroyOnLoad
    /// are destroyed, sceneUnloaded is raised, the new scene becomes active and sceneLoaded is raised.
    /// What a scene holds is the host's part (it listens to sceneLoaded).
    /// </summary>
    public static class SceneManager
    {
        static Scene sActive = new Scene { mName = "Main", mIndex = 0 };
        static string sPending;
        static readonly List<string> sBuildScenes = new List<string> { "Main" };

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        /// <summary>
        /// This stub gives a fixed 1, while Unity returns the number of scenes loaded at that
        /// moment, which grows with additive loads.
        /// </summary>
        public static int sceneCount { get { return 1; } }
        public static int sceneCountInBuildSettings { get { return sBuildScenes.Count; } }
        public static Scene GetActiveScene() { return sActive; }
        /// <summary>
        /// This stub ignores the index and returns the active scene for any value, while Unity
        /// returns the loaded scene at that index and throws for an invalid one.
        /// </summary>
        public static Scene GetSceneAt(int i) { return sActive; }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        /// <summary>
        /// This stub drops the mode, so an additive load behaves as a single one:
        /// ProcessPendingLoad destroys every root not kept by DontDestroyOnLoad and raises
        /// sceneLoaded with Single. Unity keeps the scenes already open on an additive load.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Debug.Log("[stand-in] LoadScene " + sceneName);
            sPending = sceneName;
        }
        public static void LoadScene(int index) { LoadScene(sBuildScenes[index]); }
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            LoadScene(sceneName);
            var op = new AsyncOperation();
            sPendingOps.Add(op);
            return op;
        }
        static readonly List<AsyncOperation> sPendingOps = new List<AsyncOperation>();

        /// <summary>Stand-in only: the scene a LoadScene call is waiting to load at the end of this frame.</summary>
        public static string PendingScene { get { return sPending; } }

        internal static void ProcessPendingLoad()
        {
            if (sPending == null) return;
            string name = sPending;
            sPending = null;
            var old = sActive;
            foreach (var root in World.Roots())
                if (!root.mKeepOnLoad) World.DestroyNow(root);
            sceneUnloaded?.Invoke(old);
            if (!sBuildScenes.Contains(name)) sBuildScenes.Add(name);
            sActive = new Scene { mName = name, mIndex = sBuildScenes.IndexOf(name) };
            Time.LevelLoaded();
            activeSceneChanged?.Invoke(old, sActive);
            sceneLoaded?.Invoke(sActive, LoadSceneMode.Single);
            foreach (var op in sPendingOps.ToArray()) op.Complete();
            sPendingOps.Clear();
        }

        internal static void Reset()
        {
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
            sPending = null;
            sPendingOps.Clear();
            sActive = new Scene { mName = "Main", mIndex = 0 };
        }
    }
}

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception { public AssertionException(string m) : base(m) { } }

    public static class Assert
    {
        public static void IsTrue(bool c) { if (!c) throw new AssertionException("Assertion failed: value is false"); }
        public static void IsTrue(bool c, string m) { if (!c) throw new AssertionException(m); }
        public static void IsFalse(bool c) { if (c) throw new AssertionException("Assertion failed: value is true"); }
        public static void IsFalse(bool c, string m) { if (c) throw new AssertionException(m); }
        public static void IsNotNull(object o) { if (o == null || (o is Object u && u == null)) throw new AssertionException("Assertion failed: value is null"); }
        public static void IsNotNull(object o, string m) { if (o == null || (o is Object u && u == null)) throw new AssertionException(m); }
        public static void IsNull(object o) { if (!(o == null || (o is Object u && u == null))) throw new AssertionException("Assertion failed: value is not null"); }
        public static void AreEqual<T>(T a, T b) { if (!Equals(a, b)) throw new AssertionException("Assertion failed: " + a + " != " + b); }
        public static void AreEqual<T>(T a, T b, string m) { if (!Equals(a, b)) throw new AssertionException(m); }
        public static void AreNotEqual<T>(T a, T b) { if (Equals(a, b)) throw new AssertionException("Assertion failed: " + a + " == " + b); }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        /// <summary>
        /// This stub discards the old name, while Unity's attribute keeps it in its oldName
        /// property.
        /// </summary>
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}

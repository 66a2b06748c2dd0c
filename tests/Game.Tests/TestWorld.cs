using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using zenvino.sd.com.zenvino;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test starts from a fresh world: the engine stand-in's objects, the native stand-in, the
/// game's static state and the persistent-data folder are reset.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected GameTest() { TestWorld.Reset(); }
    public virtual void Dispose() { TestWorld.Reset(); }
}

public static class TestWorld
{
    public static readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
    static readonly List<(FieldInfo field, object value)> sStatics = new List<(FieldInfo, object)>();
    static GameServer.Server sServer;

    static TestWorld()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataDir);
        Directory.CreateDirectory(DataDir);
        UnityEngine.Debug.Echo = Environment.GetEnvironmentVariable("TEST_LOG") != null;
        SnapshotStatics();
    }

    /// <summary>The game server stand-in, started once on a free port; GAME_SERVER points at it.</summary>
    public static GameServer.Server Server
    {
        get
        {
            if (sServer == null)
            {
                sServer = GameServer.Server.Start();
                Environment.SetEnvironmentVariable("GAME_SERVER", sServer.BaseUrl);
            }
            return sServer;
        }
    }

    public static void Reset()
    {
        Player.Reset();
        AndroidMessageCenter.Reset();
        RestoreStatics();
        foreach (var d in Directory.GetDirectories(DataDir)) Directory.Delete(d, true);
        foreach (var f in Directory.GetFiles(DataDir)) File.Delete(f);
    }

    /// <summary>A run of the game ends and the next begins: objects go, saved files stay.</summary>
    public static void Restart()
    {
        Player.Reset();
        AndroidMessageCenter.Reset();
        RestoreStatics();
    }

    static IEnumerable<Type> GameTypes()
    {
        var asm = typeof(GameMain).Assembly;
        var types = new HashSet<Type>(asm.GetTypes().Where(t => !t.ContainsGenericParameters));
        foreach (var t in asm.GetTypes())
            for (var b = t.BaseType; b != null; b = b.BaseType)
                if (b.IsGenericType && !b.ContainsGenericParameters && b.Assembly == asm) types.Add(b);
        return types;
    }

    static void SnapshotStatics()
    {
        foreach (var t in GameTypes())
        {
            RuntimeHelpers.RunClassConstructor(t.TypeHandle);
            foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsLiteral || f.IsInitOnly) continue;
                object v = f.GetValue(null);
                if (v is IList list && !(v is Array)) v = list.Cast<object>().ToList();
                else if (v is IDictionary dict) v = dict.Cast<DictionaryEntry>().ToList();
                sStatics.Add((f, v));
            }
        }
    }

    /// <summary>Puts the game's static fields back as they were when the tests began.</summary>
    static void RestoreStatics()
    {
        foreach (var (f, v) in sStatics)
        {
            object cur = f.GetValue(null);
            if (cur is IList list && !(cur is Array) && v is List<object> items)
            {
                list.Clear();
                foreach (var i in items) list.Add(i);
            }
            else if (cur is IDictionary dict && v is List<DictionaryEntry> entries)
            {
                dict.Clear();
                foreach (var e in entries) dict[e.Key] = e.Value;
            }
            else f.SetValue(null, v);
        }
    }

    // ---------------- building a scene, driving the game as a user ----------------

    /// <summary>A new object with the given components, placed under parent.</summary>
    public static GameObject Go(string name, Transform parent, params Type[] types)
    {
        var go = new GameObject(name, types);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>Text id in the language now in use.</summary>
    public static string Text(int id) { return dorlaTor.LangManager.GetTextItem(id); }
    public static string Saved(string dir, string file) { return File.ReadAllText(Path.Combine(Application.persistentDataPath, dir, file)); }
    public static void Press(GameObject button) { button.GetComponent<UnityEngine.UI.Button>().onClick.Invoke(); }
    public static dorlaTor.msgBox Box() { return UnityEngine.Object.FindObjectOfType<dorlaTor.msgBox>(); }

    public static T Find<T>(string path) where T : Component
    {
        var go = GameObject.Find(path);
        Assert.True(go != null, "no active object " + path);
        return go.GetComponent<T>();
    }

    /// <summary>Runs a under the device culture name (e.g. de-DE, with a decimal comma).</summary>
    public static void InCulture(string name, Action a)
    {
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo(name);
        try { a(); }
        finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
    }

    /// <summary>Runs a with no game server: every web request fails as a network error.</summary>
    public static void Offline(Action a)
    {
        string address = Environment.GetEnvironmentVariable("GAME_SERVER");
        Environment.SetEnvironmentVariable("GAME_SERVER", null);
        try { a(); }
        finally { Environment.SetEnvironmentVariable("GAME_SERVER", address); }
    }

    public static bool RunUntil(Func<bool> condition, float maxSeconds = 30f) { return Player.Run(condition, maxSeconds); }

    /// <summary>A short press and release at one point (a tap).</summary>
    public static void Tap(Vector2 at)
    {
        Input.SetTouches(new Touch { fingerId = 0, position = at, phase = TouchPhase.Began });
        Player.Frame();
        Input.SetTouches(new Touch { fingerId = 0, position = at, phase = TouchPhase.Ended });
        Player.Frame();
    }

    /// <summary>One finger from a to b in steps frames, resting there rest seconds, then released.</summary>
    public static void Drag(Vector2 from, Vector2 to, int steps = 10, float rest = 0)
    {
        Input.SetTouches(new Touch { fingerId = 0, position = from, phase = TouchPhase.Began });
        Player.Frame();
        Vector2 last = from;
        for (int i = 1; i <= steps; i++)
        {
            Vector2 p = Vector2.Lerp(from, to, (float)i / steps);
            Input.SetTouches(new Touch { fingerId = 0, position = p, deltaPosition = p - last, phase = TouchPhase.Moved });
            Player.Frame();
            last = p;
        }
        if (rest > 0)
        {
            Input.SetTouches(new Touch { fingerId = 0, position = to, phase = TouchPhase.Stationary });
            Player.Run(rest);
        }
        Input.SetTouches(new Touch { fingerId = 0, position = to, phase = TouchPhase.Ended });
        Player.Frame();
    }

    /// <summary>Two fingers about a centre, their distance going from d0 to d1.</summary>
    public static void Pinch(Vector2 centre, float d0, float d1, int steps = 5)
    {
        Touch Finger(int id, float d, TouchPhase phase) { return new Touch { fingerId = id, position = centre + new Vector2(id == 0 ? -d / 2 : d / 2, 0), phase = phase }; }
        Input.SetTouches(Finger(0, d0, TouchPhase.Began), Finger(1, d0, TouchPhase.Began));
        Player.Frame();
        for (int i = 1; i <= steps; i++)
        {
            float d = d0 + (d1 - d0) * i / steps;
            Input.SetTouches(Finger(0, d, TouchPhase.Moved), Finger(1, d, TouchPhase.Moved));
            Player.Frame();
        }
        Input.SetTouches(Finger(0, d1, TouchPhase.Ended), Finger(1, d1, TouchPhase.Ended));
        Player.Frame();
    }

    /// <summary>Messages the game sent to the native side, by event name.</summary>
    public static List<(string msg, string p1, string p2)> Sent(string msg)
    {
        return AndroidMessageCenter.Sent.Where(m => m.msg == msg).ToList();
    }
}

using System;
using qhInput;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Parts that scenes hold: the tool mini-games, the model viewers and the UI parts.</summary>
public class PartsTests : GameTest
{
    const float Px = 192f; // screen pixels per world unit: orthographic size 5 over 1920 px
    static readonly Vector2 Mid = new Vector2(540, 960);

    static Camera Scene()
    {
        new GameObject("input").AddComponent<InputMgr>();
        var go = new GameObject("Main Camera") { tag = "MainCamera" };
        go.transform.position = new Vector3(0, 0, -10);
        var cam = go.AddComponent<Camera>();
        cam.orthographic = true;
        return cam;
    }

    /// <summary>A part on a new object, wired before it wakes, as a scene holds it.</summary>
    static T Part<T>(Action<T> wire = null, Vector3 at = default) where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        go.transform.position = at;
        var c = go.AddComponent<T>();
        wire?.Invoke(c);
        go.SetActive(true);
        return c;
    }

    static void Finger(TouchPhase phase, Vector2 at, Vector2 delta = default)
    {
        Input.SetTouches(new Touch { position = at, deltaPosition = delta, phase = phase });
        Player.Frame();
    }

    static void Hold(float seconds)
    {
        Finger(TouchPhase.Began, Mid);
        Player.Run(seconds);
        Finger(TouchPhase.Ended, Mid);
    }

    static void Near(Vector3 expected, Vector3 actual) { Assert.True(Vector3.Distance(expected, actual) < 1e-3f, expected + " != " + actual); }

    static AudioSource Audio(string name) { var a = new GameObject(name).AddComponent<AudioSource>(); a.clip = AudioClip.Create(name, 44100, 1, 44100, false); return a; }

    static ParticleSystem Particles(string name) { var p = new GameObject(name).AddComponent<ParticleSystem>(); p.Stop(); return p; }

    [Fact]
    public void J33_ToolMiniGames_ReachTheirFinishFromTouches()
    {
        Scene();
        // free move: a target passed clearTimes times goes; with all gone the tool turns off
        var judge = new GameObject("judge").transform;
        foreach (float x in new[] { -1f, 1f }) { var t = new GameObject("target", typeof(BoxCollider)).transform; t.SetParent(judge); t.position = new Vector3(x, 0, 0); }
        var brush = new GameObject("brush").transform;
        brush.position = new Vector3(-3, 0, 0);
        var free = Part<ToolFreeMoveCtrl>(c => { c.movTrans = brush; c.judgeObj = judge.gameObject; c.mask = 1; c.focusTrans = brush; c.clearTimes = 2; });
        TestWorld.Drag(Mid, Mid + new Vector2(6 * Px, 0));
        Assert.True(judge.GetChild(0).gameObject.activeSelf && free.enabled);
        TestWorld.Drag(Mid, Mid - new Vector2(6 * Px, 0));
        Assert.False(judge.GetChild(0).gameObject.activeSelf || judge.GetChild(1).gameObject.activeSelf);
        Assert.False(free.enabled);

        // free move 2D: follows the finger, kept inside the view
        var sticker = Part<ToolFreeMove2DCtrl>();
        TestWorld.Drag(Mid, Mid + new Vector2(2000, Px));
        Near(new Vector3(5f * 1080 / 1920, 1, 0), sticker.transform.position);
        sticker.enabled = false;

        // limited move: distance rubbed up and down drives the blend to 1
        var stone = new GameObject("stone", typeof(MeshRenderer)).transform;
        var rub = Part<ToolLimitedMoveCtrl>(c => { c.movTrans = c.transform; c.animTrans = stone; c.minPos = 0; c.maxPos = 2; c.finishDisMultiple = 1.5f; });
        var mat = stone.GetComponent<MeshRenderer>().material;
        TestWorld.Drag(Mid, Mid - new Vector2(0, 2 * Px));
        Assert.Equal(2f / 3, mat.GetFloat("_MixValue"), 3);
        TestWorld.Drag(Mid, Mid + new Vector2(0, 3 * Px));
        Assert.Equal(1f, mat.GetFloat("_MixValue"));
        Assert.False(rub.enabled);

        // limited XY move: rubbing inside its rectangle, with a rub sound and side particles
        var sound = Audio("rub");
        var stone2 = new GameObject("stone2", typeof(MeshRenderer)).transform;
        var xy = Part<ToolLimitedXYMoveCtrl>(c =>
        {
            c.movTrans = c.transform; c.animTrans = stone2; c.minPos = new Vector2(-1, -1); c.maxPos = new Vector2(1, 1); c.finishDisMultiple = 1;
            c.audios = new System.Collections.Generic.List<AudioSource> { sound };
            c.leftParticle = Particles("left"); c.rightParticle = Particles("right");
        });
        var mat2 = stone2.GetComponent<MeshRenderer>().material;
        Finger(TouchPhase.Began, Mid);
        Finger(TouchPhase.Moved, Mid + new Vector2(2 * Px, 0), new Vector2(2 * Px, 0));
        Assert.True(sound.isPlaying && xy.rightParticle.isPlaying && !xy.leftParticle.isPlaying);
        Assert.Equal(1f / Mathf.Sqrt(8), mat2.GetFloat("_MixValue"), 3);
        Finger(TouchPhase.Ended, Mid + new Vector2(2 * Px, 0));
        Assert.False(sound.isPlaying);
        Finger(TouchPhase.Began, Mid);
        Finger(TouchPhase.Moved, Mid - new Vector2(3 * Px, 0), new Vector2(-3 * Px, 0));
        Assert.True(xy.leftParticle.isPlaying);
        Assert.Equal(1f, mat2.GetFloat("_MixValue"));
        Assert.False(xy.enabled);
        Finger(TouchPhase.Ended, Mid);

        // limited reach: each press stabs to the bottom; finishTimes stabs finish
        var needle = new GameObject("needle").transform;
        new GameObject("tip").transform.SetParent(needle);
        needle.position = new Vector3(0, 10, 0);
        var fade = new GameObject("fade").AddComponent<SpriteRenderer>();
        var stab = Part<ToolLimitedReachMoveCtrl>(c => { c.movTrans = needle; c.minPos = 0; c.maxPos = 10; c.finishTimes = 2; c.fadeSprite = fade; c.bottomRot = new Vector3(30, 0, 0); });
        Hold(0.5f);
        Assert.Equal(0.5f, fade.color.a, 3);
        Assert.Equal(30f, needle.GetChild(0).localEulerAngles.x, 1);
        Player.Run(0.5f);
        Assert.Equal(10f, needle.position.y);
        Hold(0.5f);
        Assert.Equal(0f, fade.color.a, 3);
        Assert.False(stab.enabled);

        // limited reach time: time held at the bottom fills the bar; the model changes there
        var needle2 = new GameObject("needle2").transform;
        needle2.position = new Vector3(0, 10, 0);
        var bar = new GameObject("bar").AddComponent<Slider>();
        var before = new GameObject("before");
        var after = new GameObject("after");
        var done = Audio("done");
        var pierce = Part<ToolLimitedReachTimeMoveCtrl>(c => { c.movTrans = needle2; c.minPos = 0; c.maxPos = 10; c.finishTime = 1; c.progressBar = bar; c.lastModel = before; c.nextModel = after; c.doneVoice = done; });
        Assert.False(after.activeSelf);
        Hold(0.6f);
        float held = bar.value;
        Assert.InRange(held, 0.1f, 0.5f);
        Assert.True(after.activeSelf && !before.activeSelf);
        Player.Run(0.5f);
        Assert.Equal(held, bar.value);
        Assert.Equal(10f, needle2.position.y);
        Hold(1.5f);
        Assert.False(pierce.enabled);
        Assert.True(done.isPlaying);

        // touch keep: holding at the top fills the bar; a drag sideways cancels, a long hold finishes
        var keepBar = new GameObject("keepBar").AddComponent<Slider>();
        var tool = new GameObject("tool").transform;
        var keep = Part<ToolTouchKeepCtrl>(c => { c.movTrans = tool; c.aimPos = new Vector3(0, 1, 0); c.cMoveSpeed = 6; c.cFinishTime = 1; c.progressBar = keepBar; });
        Finger(TouchPhase.Began, Mid);
        Player.Run(0.5f);
        Assert.True(keepBar.value > 0);
        Finger(TouchPhase.Moved, Mid + new Vector2(50, 0), new Vector2(50, 0));
        Player.Run(1.5f);
        Assert.True(keep.enabled);
        Assert.Equal(0f, keepBar.value);
        Near(Vector3.zero, tool.position);
        Finger(TouchPhase.Ended, Mid);
        Hold(1.5f);
        Assert.False(keep.enabled);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void J34_Viewers_MoveTurnOrScaleTheirObject()
    {
        var cam = Scene();
        Vector2 right = Mid + new Vector2(300, 0);
        // stone rot: a sideways drag turns it about the view's up axis; the release throws it spinning
        var rot = Part<StoneRotCtrl>(c => c.gameObject.AddComponent<Rigidbody>());
        TestWorld.Drag(Mid, right, 3);
        Assert.True(rot.transform.forward.x > 0);
        var body = rot.GetComponent<Rigidbody>();
        Assert.True(!body.isKinematic && body.angularVelocity.y > 0 && body.angularVelocity.x == 0);
        rot.enabled = false;
        // stone rotate: the same drag turns it the other way
        var rotate = Part<StoneRotateCtrl>();
        TestWorld.Drag(Mid, right, 3);
        Assert.True(rotate.transform.forward.x < 0);
        rotate.enabled = false;
        // stone Y rot: 0.15 degree per pixel about Y, with a turning sound until release
        var turn = Audio("turn");
        var yrot = Part<StoneYRotCtrl>(c => { c.turnAudio = turn; c.gameObject.AddComponent<Rigidbody>(); });
        Finger(TouchPhase.Began, Mid);
        Finger(TouchPhase.Moved, right, new Vector2(300, 0));
        Assert.Equal(315f, yrot.transform.eulerAngles.y, 2);
        Assert.True(turn.isPlaying);
        Finger(TouchPhase.Ended, right);
        Assert.False(turn.isPlaying);
        Assert.True(yrot.GetComponent<Rigidbody>().angularVelocity.y < 0);
        yrot.enabled = false;
        // stone zoom: pinches scale it within its limits
        var zoom = Part<StoneZoomCtrl>();
        TestWorld.Pinch(Mid, 100, 150);
        Assert.Equal(1.5f, zoom.transform.localScale.x, 3);
        TestWorld.Pinch(Mid, 200, 50);
        Assert.Equal(Vector3.one * 0.5f, zoom.transform.localScale);
        TestWorld.Pinch(Mid, 100, 1000);
        Assert.Equal(Vector3.one * 2f, zoom.transform.localScale);
        zoom.enabled = false;

        // display rotate: spins by itself; a touch in the middle band stops the spin and turns it by hand
        var display = Part<DisplayRotateController>();
        Player.Run(0.1f);
        Assert.True(display.transform.eulerAngles.y > 20);
        Finger(TouchPhase.Began, Mid);
        float held = display.transform.eulerAngles.y;
        Finger(TouchPhase.Moved, Mid + new Vector2(40, 0), new Vector2(40, 0));
        Player.Run(0.2f);
        Assert.Equal(held - 20f, display.transform.eulerAngles.y, 2);
        Finger(TouchPhase.Ended, right);
        Finger(TouchPhase.Began, new Vector2(540, 100));
        held = display.transform.eulerAngles.y;
        Player.Run(0.1f);
        Assert.NotEqual(held, display.transform.eulerAngles.y, 2);
        Finger(TouchPhase.Ended, right);
        display.enabled = false;

        // rotate Y axis: turns at its speed, slows to a stop when told, and resets to its pose
        var spin = Part<RotateYAxis>();
        Player.Run(1f);
        Assert.Equal(30f, spin.transform.eulerAngles.y, 0);
        spin.EnableRotate(false);
        Player.Run(2f);
        float stopped = spin.transform.eulerAngles.y;
        Assert.InRange(stopped, 50f, 54f);
        Player.Run(0.5f);
        Assert.Equal(stopped, spin.transform.eulerAngles.y);
        spin.Reset();
        Assert.Equal(285f, spin.transform.eulerAngles.y, 2);

        // reset Y rotation: turns back to its target within a second, then stops
        var back = Part<ResetYRotation>(c => c.transform.eulerAngles = new Vector3(0, 90, 0));
        Player.Run(0.5f);
        Assert.InRange(back.transform.eulerAngles.y, 35f, 55f);
        Player.Run(0.6f);
        Assert.Equal(Quaternion.identity, back.transform.rotation);
        Assert.False(back.enabled);

        // set camera: one adjustment, then a one-second move to the offset that ends facing the focus
        var focus = new GameObject("focus").transform;
        focus.position = new Vector3(2, 0, 0);
        var move = cam.gameObject.AddComponent<SetCamera>();
        move.enabled = false;
        move.SetParams(focus, new Vector3(0, 5, -10), new Vector3(0, 1, 0), 3);
        move.AdjustOnce();
        Near(new Vector3(2, 5, -10), cam.transform.position);
        Near((new Vector3(2, 1, 0) - cam.transform.position).normalized, cam.transform.forward);
        cam.orthographicSize = 5;
        move.enabled = true;
        Player.Run(0.5f);
        Near(new Vector3(1, 5, -10), cam.transform.position);
        Assert.Equal(4f, cam.orthographicSize, 1);
        Player.Run(0.6f);
        Assert.False(move.enabled);
        Near(new Vector3(0, 5, -10), cam.transform.position);
        Near((new Vector3(2, 1, 0) - cam.transform.position).normalized, cam.transform.forward);
        Assert.Equal(3f, cam.orthographicSize, 1);
        Assert.Empty(Player.Exceptions);
    }
}

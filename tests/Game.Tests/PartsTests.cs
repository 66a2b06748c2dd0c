/*
 * Checks single game components outside any scene: touch-driven tool mini-games, model viewers,
 * and the UI's popups, timed toggles, text and input parts. Part creates each component on an
 * inactive object that first gets the components it needs, lets the wire callback set its fields,
 * and then activates it. The component's start-up code therefore sees the wired values. Touches
 * are fed through Input.SetTouches followed by Player.Frame, or through TestWorld's Drag and
 * Pinch. They act against the orthographic camera that Scene creates, with distances converted
 * through Px. Once checked, each part is disabled so that it ignores the touches meant for the
 * next one. Each test ends by requiring Player.Exceptions to be empty.
 */
using System;
using System.Linq;
using dorlaTor;
using qhInput;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Parts that scenes hold: the tool mini-games, the model viewers and the UI parts.</summary>
public class PartsTests : GameTest
{
    /// <summary>
    /// An orthographic size is half the view's height, so 10 world units span 1920 px: 1920 / 10 =
    /// 192.
    /// </summary>
    const float Px = 192f; // screen pixels per world unit: orthographic size 5 over 1920 px
    /// <summary>
    /// The centre of a 1080 by 1920 screen.
    /// </summary>
    static readonly Vector2 Mid = new Vector2(540, 960);

    static Camera Scene()
    {
        // InputMgr sits on its own object. The camera keeps Unity's default orthographic size of
        // 5.
        new GameObject("input").AddComponent<InputMgr>();
        var go = new GameObject("Main Camera") { tag = "MainCamera" };
        go.transform.position = new Vector3(0, 0, -10);
        var cam = go.AddComponent<Camera>();
        cam.orthographic = true;
        return cam;
    }

    /// <summary>A part on a new object (after the components it needs), wired before it wakes, as a scene holds it.</summary>
    static T Part<T>(Action<T> wire = null, params Type[] with) where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        // Components added to an inactive object do not run Awake or OnEnable until it is
        // activated. That lets wire run first.
        go.SetActive(false);
        foreach (var t in with) go.AddComponent(t);
        var c = go.AddComponent<T>();
        wire?.Invoke(c);
        go.SetActive(true);
        return c;
    }

    static void Finger(TouchPhase phase, Vector2 at, Vector2 delta = default)
    {
        // A single touch with fingerId 0, replacing any touches set before.
        Input.SetTouches(new Touch { position = at, deltaPosition = delta, phase = phase });
        Player.Frame();
    }

    static void Hold(float seconds)
    {
        Finger(TouchPhase.Began, Mid);
        Player.Run(seconds);
        Finger(TouchPhase.Ended, Mid);
    }

    /// <summary>
    /// Vectors within 0.001 of each other count as equal, which absorbs float error from the
    /// conversions.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) { Assert.True(Vector3.Distance(expected, actual) < 1e-3f, expected + " != " + actual); }

    /// <summary>
    /// 44100 samples at 44100 Hz in one channel makes the clip the given number of seconds long.
    /// </summary>
    static AudioClip Clip(string name, int seconds = 1) { return AudioClip.Create(name, 44100 * seconds, 1, 44100, false); }

    static AudioSource Audio(string name) { var a = new GameObject(name).AddComponent<AudioSource>(); a.clip = Clip(name); return a; }

    /// <summary>
    /// Stopped right away, so isPlaying starts false and only the part under test can start it.
    /// </summary>
    static ParticleSystem Particles(string name) { var p = new GameObject(name).AddComponent<ParticleSystem>(); p.Stop(); return p; }

    [Fact]
    public void J33_ToolMiniGames_ReachTheirFinishFromTouches()
    {
        Scene();
        // free move: a target passed clearTimes times goes; with all gone the tool turns off
        var judge = new GameObject("judge").transform;
        // Two targets at x -1 and 1, each with a BoxCollider. Mask 1 selects layer 0, the layer
        // new objects start on.
        foreach (float x in new[] { -1f, 1f }) { var t = new GameObject("target", typeof(BoxCollider)).transform; t.SetParent(judge); t.position = new Vector3(x, 0, 0); }
        var brush = new GameObject("brush").transform;
        brush.position = new Vector3(-3, 0, 0);
        var free = Part<ToolFreeMoveCtrl>(c => { c.movTrans = brush; c.judgeObj = judge.gameObject; c.mask = 1; c.focusTrans = brush; c.clearTimes = 2; });
        // The brush starts at x -3 and the drag is 6 world units right, so each target is passed
        // once. With clearTimes 2, both targets remain.
        TestWorld.Drag(Mid, Mid + new Vector2(6 * Px, 0));
        Assert.True(judge.GetChild(0).gameObject.activeSelf && free.enabled);
        // Dragging back passes each target a second time, so both go and the tool switches itself
        // off.
        TestWorld.Drag(Mid, Mid - new Vector2(6 * Px, 0));
        Assert.False(judge.GetChild(0).gameObject.activeSelf || judge.GetChild(1).gameObject.activeSelf);
        Assert.False(free.enabled);

        // free move 2D: follows the finger, kept inside the view
        var sticker = Part<ToolFreeMove2DCtrl>();
        // The drag of 2000 px would carry the sticker far past the right edge.
        TestWorld.Drag(Mid, Mid + new Vector2(2000, Px));
        // x is held at the view's half width, 5 x 1080 / 1920 = 2.8125. y is one world unit, since
        // Px pixels were dragged up.
        Near(new Vector3(5f * 1080 / 1920, 1, 0), sticker.transform.position);
        sticker.enabled = false;

        // limited move: distance rubbed up and down (in its raised parent's space) drives the blend to 1
        var stone = new GameObject("stone", typeof(MeshRenderer)).transform;
        // The part is raised to y 5 and the rubber child sits at its local origin. minPos 0 and
        // maxPos 2 are in that parent's space.
        var rub = Part<ToolLimitedMoveCtrl>(c => { c.transform.position = Vector3.up * 5; c.movTrans = new GameObject("rubber").transform; c.movTrans.SetParent(c.transform, false); c.animTrans = stone; c.minPos = 0; c.maxPos = 2; c.finishDisMultiple = 1.5f; });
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
        // The expected 1/√8 is one unit over √8, the diagonal of the 2 by 2 rectangle.
        Assert.Equal(1f / Mathf.Sqrt(8), mat2.GetFloat("_MixValue"), 3);
        Finger(TouchPhase.Ended, Mid + new Vector2(2 * Px, 0));
        Assert.False(sound.isPlaying);
        Finger(TouchPhase.Began, Mid);
        // Three units left end the rub: the blend reaches 1 and the part disables itself.
        Finger(TouchPhase.Moved, Mid - new Vector2(3 * Px, 0), new Vector2(-3 * Px, 0));
        Assert.True(xy.leftParticle.isPlaying);
        Assert.Equal(1f, mat2.GetFloat("_MixValue"));
        Assert.False(xy.enabled);
        Finger(TouchPhase.Ended, Mid);

        // limited reach: each press stabs to the bottom, tilting on the way (in its raised parent's space); finishTimes stabs finish
        var needle = new GameObject("needle").transform;
        new GameObject("tip").transform.SetParent(needle);
        needle.SetParent(new GameObject("holder").transform);
        needle.parent.position = Vector3.up * 5;
        // Both the needle's local y of 10 and maxPos are 10, so the needle starts at the top of
        // its range.
        needle.localPosition = new Vector3(0, 10, 0);
        var fade = new GameObject("fade").AddComponent<SpriteRenderer>();
        var stab = Part<ToolLimitedReachMoveCtrl>(c => { c.movTrans = needle; c.minPos = 0; c.maxPos = 10; c.finishTimes = 2; c.fadeSprite = fade; c.bottomRot = new Vector3(30, 0, 0); });
        Finger(TouchPhase.Began, Mid);
        Player.Run(0.15f);
        // Partway down, the tip's tilt is expected to be about 3 degrees per unit travelled. That
        // is bottomRot's 30 degrees spread over the 10-unit range.
        Assert.InRange(needle.GetChild(0).localEulerAngles.x - 3 * (10 - needle.localPosition.y), -1f, 1f);
        Player.Run(0.35f);
        Finger(TouchPhase.Ended, Mid);
        // After one of two stabs, the fade alpha is 0.5. The tip is fully tilted to 30 at the
        // bottom.
        Assert.Equal(0.5f, fade.color.a, 3);
        Assert.Equal(30f, needle.GetChild(0).localEulerAngles.x, 1);
        Player.Run(0.5f);
        Assert.Equal(10f, needle.localPosition.y);
        // The second stab, which equals finishTimes, brings alpha to 0 and disables the part.
        Hold(0.5f);
        Assert.Equal(0f, fade.color.a, 3);
        Assert.False(stab.enabled);
        // enabled again, it waits for a press
        stab.enabled = true;
        // Once re-enabled, the part changes nothing without a press: alpha stays 0.
        Player.Run(0.2f);
        Assert.Equal(0f, fade.color.a, 3);
        stab.enabled = false;

        // limited reach time: time held at the bottom fills the bar; the model changes there
        var needle2 = new GameObject("needle2").transform;
        needle2.position = new Vector3(0, 10, 0);
        var bar = new GameObject("bar").AddComponent<Slider>();
        var before = new GameObject("before");
        var after = new GameObject("after");
        var done = Audio("done");
        // finishTime 1 means one second held at the bottom fills the bar. lastModel and nextModel
        // are swapped there.
        var pierce = Part<ToolLimitedReachTimeMoveCtrl>(c => { c.movTrans = needle2; c.minPos = 0; c.maxPos = 10; c.finishTime = 1; c.progressBar = bar; c.lastModel = before; c.nextModel = after; c.doneVoice = done; });
        Assert.False(after.activeSelf);
        Hold(0.6f);
        float held = bar.value;
        // Part of the 0.6-second hold is spent travelling down, so the bar only partly fills.
        Assert.InRange(held, 0.1f, 0.5f);
        Assert.True(after.activeSelf && !before.activeSelf);
        // After release, the bar keeps its value while the needle returns to y 10.
        Player.Run(0.5f);
        Assert.Equal(held, bar.value);
        Assert.Equal(10f, needle2.position.y);
        // A 1.5-second hold gives enough time at the bottom to finish, disable the part and play
        // doneVoice.
        Hold(1.5f);
        Assert.False(pierce.enabled);
        Assert.True(done.isPlaying);

        // touch keep: holding at the top fills the bar; a drag sideways cancels, a long hold finishes
        var keepBar = new GameObject("keepBar").AddComponent<Slider>();
        var tool = new GameObject("tool").transform;
        // aimPos is (0, 1, 0), cMoveSpeed is 6 and cFinishTime is 1 second.
        var keep = Part<ToolTouchKeepCtrl>(c => { c.movTrans = tool; c.aimPos = new Vector3(0, 1, 0); c.cMoveSpeed = 6; c.cFinishTime = 1; c.progressBar = keepBar; });
        Finger(TouchPhase.Began, Mid);
        Player.Run(0.5f);
        Assert.True(keepBar.value > 0);
        // A sideways move of 50 px during the hold cancels it. The bar goes back to 0, the tool
        // returns to the origin, and the part stays enabled.
        Finger(TouchPhase.Moved, Mid + new Vector2(50, 0), new Vector2(50, 0));
        Player.Run(1.5f);
        Assert.True(keep.enabled);
        Assert.Equal(0f, keepBar.value);
        Near(Vector3.zero, tool.position);
        Finger(TouchPhase.Ended, Mid);
        // A fresh 1.5-second hold with no movement exceeds cFinishTime and disables the part.
        Hold(1.5f);
        Assert.False(keep.enabled);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void J34_Viewers_MoveTurnOrScaleTheirObject()
    {
        var cam = Scene();
        // A point 300 px to the right of the screen centre, used as the end of each drag.
        Vector2 right = Mid + new Vector2(300, 0);
        // stone rot: a sideways drag turns it about the view's up axis; the release throws it spinning
        var rot = Part<StoneRotCtrl>(c => c.gameObject.AddComponent<Rigidbody>());
        // After the drag, forward.x above 0 shows the stone was turned by it.
        TestWorld.Drag(Mid, right, 3);
        Assert.True(rot.transform.forward.x > 0);
        var body = rot.GetComponent<Rigidbody>();
        // On release, the body is expected to be non-kinematic and spinning about y only, with
        // zero x spin.
        Assert.True(!body.isKinematic && body.angularVelocity.y > 0 && body.angularVelocity.x == 0);
        rot.enabled = false;
        // with its negative-Y flag both the drag and the release spin go the other way
        var flip = Part<StoneRotCtrl>(c => { c.mNegtiveY = true; c.gameObject.AddComponent<Rigidbody>(); });
        TestWorld.Drag(Mid, right, 3);
        Assert.True(flip.transform.forward.x < 0 && flip.GetComponent<Rigidbody>().angularVelocity.y < 0);
        flip.enabled = false;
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
        // 300 px at 0.15 degrees per pixel is 45 degrees. The expected 315 is -45, so a rightward
        // drag turns it negatively about Y.
        Assert.Equal(315f, yrot.transform.eulerAngles.y, 2);
        Assert.True(turn.isPlaying);
        Finger(TouchPhase.Ended, right);
        Assert.False(turn.isPlaying);
        // On release the sound stops, and the body keeps a negative y spin in the same direction
        // as the drag.
        Assert.True(yrot.GetComponent<Rigidbody>().angularVelocity.y < 0);
        yrot.enabled = false;
        // stone zoom: pinches scale it within its limits
        var zoom = Part<StoneZoomCtrl>();
        // The pinch ratio sets the scale: 100 to 150 gives 1.5.
        TestWorld.Pinch(Mid, 100, 150);
        Assert.Equal(1.5f, zoom.transform.localScale.x, 3);
        // A ratio of 0.25 would go below the limit, so the scale stops at 0.5.
        TestWorld.Pinch(Mid, 200, 50);
        Assert.Equal(Vector3.one * 0.5f, zoom.transform.localScale);
        // A ratio of 10 stops at the upper limit of 2.
        TestWorld.Pinch(Mid, 100, 1000);
        Assert.Equal(Vector3.one * 2f, zoom.transform.localScale);
        zoom.enabled = false;

        // display rotate: spins by itself; a touch in the middle band stops the spin and turns it by hand
        var display = Part<DisplayRotateController>();
        // More than 20 degrees in 0.1 seconds means it spins faster than 200 degrees per second on
        // its own.
        Player.Run(0.1f);
        Assert.True(display.transform.eulerAngles.y > 20);
        Finger(TouchPhase.Began, Mid);
        float held = display.transform.eulerAngles.y;
        Finger(TouchPhase.Moved, Mid + new Vector2(40, 0), new Vector2(40, 0));
        Player.Run(0.2f);
        // A 40 px move is expected to turn it back 20 degrees, or 0.5 degree per pixel.
        Assert.Equal(held - 20f, display.transform.eulerAngles.y, 2);
        Finger(TouchPhase.Ended, right);
        // At y 100 the touch is outside the middle band, so the spin keeps going.
        Finger(TouchPhase.Began, new Vector2(540, 100));
        held = display.transform.eulerAngles.y;
        Player.Run(0.1f);
        Assert.NotEqual(held, display.transform.eulerAngles.y, 2);
        Finger(TouchPhase.Ended, right);
        display.enabled = false;

        // rotate Y axis: turns at its speed, slows to a stop when told, and resets to its pose
        var spin = Part<RotateYAxis>();
        Player.Run(1f);
        // One second at its default speed gives 30 degrees.
        Assert.Equal(30f, spin.transform.eulerAngles.y, 0);
        spin.EnableRotate(false);
        Player.Run(2f);
        float stopped = spin.transform.eulerAngles.y;
        // After EnableRotate(false), two more seconds add only 20 to 24 degrees, as it slows
        // rather than stopping at once.
        Assert.InRange(stopped, 50f, 54f);
        Player.Run(0.5f);
        Assert.Equal(stopped, spin.transform.eulerAngles.y);
        spin.Reset();
        // Reset is expected to give a y angle of 285.
        Assert.Equal(285f, spin.transform.eulerAngles.y, 2);

        // reset Y rotation: turns back to its target within a second, then stops
        var back = Part<ResetYRotation>(c => c.transform.eulerAngles = new Vector3(0, 90, 0));
        // Starting at 90, it is between 35 and 55 halfway. By 1.1 seconds it is back at identity
        // and disabled.
        Player.Run(0.5f);
        Assert.InRange(back.transform.eulerAngles.y, 35f, 55f);
        Player.Run(0.6f);
        Assert.Equal(Quaternion.identity, back.transform.rotation);
        Assert.False(back.enabled);

        // set camera: one adjustment, then a one-second move to the focus plus the offset that ends facing the focus
        var focus = new GameObject("focus").transform;
        focus.position = new Vector3(2, 0, 0);
        var move = cam.gameObject.AddComponent<SetCamera>();
        move.enabled = false;
        // The arguments are the focus, an offset of (0, 5, -10) from it, a look point (0, 1, 0)
        // above the focus, and an orthographic size of 3.
        move.SetParams(focus, new Vector3(0, 5, -10), new Vector3(0, 1, 0), 3);
        // One adjustment puts the camera at focus plus offset, (2, 5, -10), facing focus plus (0,
        // 1, 0), which is (2, 1, 0).
        move.AdjustOnce();
        Near(new Vector3(2, 5, -10), cam.transform.position);
        Near((new Vector3(2, 1, 0) - cam.transform.position).normalized, cam.transform.forward);
        cam.orthographicSize = 5;
        cam.transform.position = new Vector3(0, 5, -10);
        move.enabled = true;
        Player.Run(0.5f);
        // Moving from (0, 5, -10) with size 5, halfway through the second it is at (1, 5, -10)
        // with size 4. Position and size both change linearly.
        Near(new Vector3(1, 5, -10), cam.transform.position);
        Assert.Equal(4f, cam.orthographicSize, 1);
        Player.Run(0.6f);
        Assert.False(move.enabled);
        Near(new Vector3(2, 5, -10), cam.transform.position);
        Near((new Vector3(2, 1, 0) - cam.transform.position).normalized, cam.transform.forward);
        // At the end it holds the adjusted pose and size 3, and has disabled itself.
        Assert.Equal(3f, cam.orthographicSize, 1);
        Assert.Empty(Player.Exceptions);
    }

    /// <summary>
    /// Packs from, to and seconds into v3d's x, y and z. For example, Arg(0, 1, 0.5f) is a
    /// half-second change from 0 to 1.
    /// </summary>
    static ToggleArg Arg(float from, float to, float seconds) { return new ToggleArg { v3d = new Vector3(from, to, seconds) }; }

    [Fact]
    public void J35_UiParts_DoWhatTheirCodeSays()
    {
        GamePlayer.FirstScene.Build(); // the boot scene's GameMain (native bridge, click sound) stays in every scene
        // Waits up to 10 seconds for the boot to leave the Main scene. The parts below then run
        // beside the boot scene's GameMain.
        Assert.True(TestWorld.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Main", 10f));
        new GameObject("config").AddComponent<ConfigManager>();
        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas)).transform;
        Player.Frame();
        // popups: toast shows a second, fades for two, goes and calls back; loading spins until dismissed;
        // msgBox lays out its buttons, a click runs the action and closes it
        bool toasted = false, yes = false;
        // At 0.9 seconds the toast is still fully opaque and sits under Canvas.
        var toast = Toast.Show("saved", () => toasted = true);
        Player.Run(0.9f);
        Assert.True(toast.content.text == "saved" && toast.canvasGrop.alpha == 1 && toast.transform.parent == canvas);
        Player.Run(2.2f);
        // By 3.1 seconds it is destroyed, so the Unity null check on it passes, and its callback
        // has run.
        Assert.True(toast == null && toasted);
        var loading = Loading.Show();
        Player.Frame();
        Assert.True(loading.IsShow());
        // One frame after showing, the star's z angle is expected to be 360 - 500/30, about
        // 343.33.
        Assert.Equal(360f - 500f / 30, loading.starImg.rectTransform.eulerAngles.z, 2);
        loading.Dismiss();
        Player.Frame();
        Assert.True(loading == null);
        var box = msgBox.Show("title", "sure?", msgBox.ButtonArg.Yes(() => yes = true), msgBox.ButtonArg.No());
        Player.Frame();
        // Yes and No take the first two of three buttons. The third stays hidden.
        Assert.Equal(new[] { true, true, false }, box.btnList.Select(b => b.gameObject.activeSelf));
        Assert.Equal(LangManager.GetTextItem(180), box.btnTextList[1].text);
        // With two buttons, the second one's right anchor sits at 0.7 of the width.
        Assert.Equal(0.7f, box.btnList[1].GetComponent<RectTransform>().anchorMax.x);
        box.btnList[0].onClick.Invoke();
        // A click runs the Yes action and leaves the other buttons non-interactable.
        Assert.True(yes && !box.btnList[1].interactable);
        Player.Run(0.6f);
        Assert.True(box == null);

        // timed parts, started together
        var music = Part<MusicControl>(null, typeof(AudioSource));
        // A ten-second clip, so the music is still playing when its volume is checked several
        // seconds later.
        music.clip = Clip("bgm", 10);
        music.PlayFadeIn();
        var target = new GameObject("target");
        // The ActiveToggle starts with a target that is active, which toggleOn is expected to keep
        // off until its half second has passed.
        var active = Part<ActiveToggle>(c => c.mTargets = new[] { target });
        var alpha = Part<AlphaFadeToggle>(c => c.mbDeactivateAfterFadeOut = true, typeof(MeshRenderer));
        var volume = Part<AudioFadeToggle>(null, typeof(AudioSource));
        var blend = Part<BlendShapeToggle>(null, typeof(SkinnedMeshRenderer));
        // With mbUseCurrent set, the zoom starts from its current scale of 0.5 rather than Arg's
        // start of 0.
        var zoom = Part<ZoomToggle>(c => { c.mbUseCurrent = true; c.transform.localScale = Vector3.one * 0.5f; });
        var anim = Part<AnimationToggle>(c => c.bShutdownAfterToggleOn = true);
        var pop = Part<Scale0To1>();
        var fade = Part<UIFade>(null, typeof(RectTransform), typeof(Image));
        var title = Part<UITitle>(null, typeof(RectTransform), typeof(Text));
        // Duration is the fade-in, hold and fade-out times: 0.5, 1 and 0.5 seconds.
        var fifo = Part<ImageFiFo>(c => c.Duration = new Vector3(0.5f, 1, 0.5f), typeof(RectTransform), typeof(Image));
        var hint = Part<UITutorialHint>(c => c.GetComponent<RectTransform>().anchoredPosition = new Vector2(5, 0), typeof(RectTransform));
        var sideways = Part<UITutorialHint>(c => { var r = c.GetComponent<RectTransform>(); r.anchoredPosition = new Vector2(5, 0); r.localEulerAngles = new Vector3(0, 0, 90); }, typeof(RectTransform));
        var turned = Part<UITutorialHint>(c => { var r = c.GetComponent<RectTransform>(); r.anchoredPosition = new Vector2(5, 0); r.Rotate(0, 0, 30); r.Rotate(0, 0, 60); }, typeof(RectTransform));
        var star = Part<UIStarAnimation>(null, typeof(RectTransform));
        Assert.Equal(new Vector3(2, 2, 0), star.transform.localScale);
        var typer = Part<Typewriter>(c => { c.autoWrite = true; c.GetComponent<Text>().text = "abc"; }, typeof(RectTransform), typeof(Text));
        int typed = 0;
        typer.AddCompleteListener(() => typed++);
        // mMaxTime is 2 seconds, after which the coin object is expected to be destroyed.
        var gold = Part<IncGoldControl>(c => c.mMaxTime = 2, typeof(RectTransform), typeof(Image));
        gold.StartIncMoney(1);
        var team1 = new GameObject("team1", typeof(RectTransform)).GetComponent<RectTransform>();
        var team2 = new GameObject("team2", typeof(RectTransform)).GetComponent<RectTransform>();
        team2.anchoredPosition = new Vector2(0, -100);
        Part<UIAbout>(c => { c.rectTeam1 = team1; c.rectTeam2 = team2; c.speed = 100; });
        Player.Frame();
        // All toggles start in the same frame, each running for 0.5 seconds.
        active.toggleOn(null, Arg(0, 1, 0.5f));
        alpha.toggleOff(null, Arg(0, 1, 0.5f));
        volume.toggleInv(null, Arg(0, 0.8f, 0.5f));
        blend.toggleOn(null, Arg(0, 100, 0.5f));
        zoom.toggleOn(null, Arg(0, 2, 0.5f));
        // A zero-second animation toggle is finished at once. With bShutdownAfterToggleOn set, it
        // is no longer alive.
        anim.toggleOn(null, Arg(1, 1, 0));
        Assert.True(anim.isOn && anim.isFinished && !anim.isAlive);
        Assert.False(target.activeSelf || active.isFinished);
        // Still 0.5 in the frame the zoom started.
        Assert.Equal(0.5f, zoom.transform.localScale.x);
        // Scale0To1 and the fade-in both start close to zero.
        Assert.True(pop.transform.localScale.x < 0.2f && fifo.GetComponent<Image>().color.a < 0.2f);
        // After the first frame, the typewriter shows one letter of three.
        Assert.Equal("a", typer.GetComponent<Text>().text);
        Player.Run(0.5f);
        // The hint starts at (5, 0) and bobs along y, so it is expected strictly between 0.5 and
        // 9.5.
        Assert.InRange(hint.GetComponent<RectTransform>().anchoredPosition.y, 0.5f, 9.5f);
        // a hint turned 90 degrees bobs sideways, towards (-5, 0)
        Assert.Equal(0f, sideways.GetComponent<RectTransform>().anchoredPosition.y);
        Assert.InRange(sideways.GetComponent<RectTransform>().anchoredPosition.x, -4.5f, -0.5f);
        // turned in two steps, its angle reads 90.00001: it bobs sideways all the same
        Assert.Equal(0f, turned.GetComponent<RectTransform>().anchoredPosition.y);
        Assert.InRange(turned.GetComponent<RectTransform>().anchoredPosition.x, -4.5f, -0.5f);
        // Once deactivated, the hint keeps the position it had and stops moving.
        hint.gameObject.SetActive(false);
        Vector2 hintAt = hint.GetComponent<RectTransform>().anchoredPosition;
        Player.Run(0.5f);
        Assert.Equal(hintAt, hint.GetComponent<RectTransform>().anchoredPosition);
        // Half a second into the fade-in, the volume is near half of its final 0.7.
        Assert.InRange(music.volume, 0.3f, 0.4f);
        Assert.True(target.activeSelf && active.isFinished && active.isOn);
        Assert.True(!alpha.gameObject.activeSelf && alpha.GetComponent<MeshRenderer>().material.color.a == 0);
        Assert.Equal(0.8f, volume.GetComponent<AudioSource>().volume);
        Assert.Equal(100f, blend.GetComponent<SkinnedMeshRenderer>().GetBlendShapeWeight(0));
        Assert.Equal(Vector3.one * 2, zoom.transform.localScale);
        Assert.True(pop.transform.localScale == Vector3.one && !pop.enabled);
        Assert.Equal(1f, fifo.GetComponent<Image>().color.a);
        Assert.Equal(new Vector3(1, 1, 0), star.transform.localScale);
        Assert.True(typer.GetComponent<Text>().text == "abc" && typed == 1);
        // At 0.5 of its 2 seconds, the coin is half transparent and about a fifth of the screen
        // height up.
        Assert.Equal(0.5f, gold.GetComponent<Image>().color.a, 1);
        // The coin's y is expected within 19 to 21 percent of the screen height.
        Assert.InRange(gold.transform.localPosition.y, Screen.height * 0.19f, Screen.height * 0.21f);
        Assert.Equal(1f, fade.GetComponent<Image>().color.a);
        Player.Run(1.5f);
        Assert.InRange(fade.GetComponent<Image>().color.a, 0.05f, 0.95f);
        Assert.InRange(title.GetComponent<Text>().color.a, 0.05f, 0.95f);
        // The fade-in, hold and fade-out total 2 seconds, so by now the object has switched itself
        // off.
        Assert.False(fifo.gameObject.activeSelf);
        Assert.True(gold == null);
        Assert.Equal(0.7f, music.volume);
        Assert.InRange(team1.anchoredPosition.y, 40, 60);
        Assert.InRange(team2.anchoredPosition.y, -60, -40);
        // Pause is given 0.5 and 0.2. The volume is expected to settle at 0.2 while still playing.
        music.Pause(0.5f, 0.2f);
        Player.Run(0.7f);
        Assert.False(fade.gameObject.activeSelf || title.gameObject.activeSelf);
        // After 0.7 seconds, both fade and title have switched themselves off.
        Assert.True(music.volume == 0.2f && music.isPlaying);
        // unpaused during a fade-out, the fade-in alone sets the volume
        music.Pause();
        Player.Run(0.5f);
        music.UnPause();
        Player.Run(3f);
        // Unpausing partway through the fade-out ends at 0.7, the fade-in's own level.
        Assert.Equal(0.7f, music.volume);

        // at once: opaque pages hide the 3D scene while any is open
        var cam = new GameObject("cam").AddComponent<Camera>();
        // Both pages start open, so the camera and world object are expected to be hidden already.
        var world = new GameObject("world");
        Part<UIOpaquePageResponse>(c => { c.CameraList = new[] { cam }; c.ObjectList = new[] { world }; });
        var page1 = Part<UIOpaquePage>();
        var page2 = Part<UIOpaquePage>();
        // Closing one page is not enough: the other still hides the camera and world object.
        page1.gameObject.SetActive(false);
        Assert.False(cam.enabled || world.activeSelf);
        page2.gameObject.SetActive(false);
        Assert.True(cam.enabled && world.activeSelf);
        // text parts, the next frame: letter spacing, best fit, byte limit, phone characters
        var safe = Part<Resize>(c => c.transform.SetParent(canvas), typeof(RectTransform));
        // Vertex 0 is the first corner of a, 4 of b, 12 of c and 16 of d, since the line break
        // takes vertices 8 to 11.
        var spaced = Part<TextSpacing>(c => { c._textSpacing = 10; c.GetComponent<Text>().text = "ab\ncd"; }, typeof(RectTransform), typeof(Text));
        // The best-fit text gets a 100 by 20 box for its ten letters.
        var shrink = Part<ShrinkText>(c => { c.font = new Font("f"); c.resizeTextForBestFit = true; c.rectTransform.sizeDelta = new Vector2(100, 20); c.text = "abcdefghij"; }, typeof(RectTransform));
        // MaxLimit is 5 bytes.
        var limit = Part<InputLimitByte>(c => c.MaxLimit = 5, typeof(RectTransform), typeof(InputField));
        var phone = Part<PhoneInputField>(null, typeof(RectTransform));
        var content = new GameObject("content", typeof(RectTransform)).transform;
        var about = Part<AboutPage>(c => c.contentRec = (RectTransform)content);
        var money = Part<MoneyTextControl>(c => c.money = c.gameObject.AddComponent<Text>(), typeof(RectTransform));
        var click = GameObject.Find("GameMain/UICommonClick").GetComponent<AudioSource>();
        var button = Part<ButtonClickAudio>(c => c.Clip = Clip("click"), typeof(RectTransform), typeof(Button)).GetComponent<Button>();
        button.onClick.Invoke();
        Assert.False(click.isPlaying);
        Player.Frame();
        var rt = (RectTransform)safe.transform;
        Assert.True(rt.anchorMin == Vector2.zero && rt.anchorMax == Vector2.one);
        // c and d start at the same x as a and b, so the spacing starts over on each line.
        Assert.Equal(new[] { 0f, 17f, 0f, 17f }, new[] { 0, 4, 12, 16 }.Select(i => spaced.GetComponent<Text>().LastMesh[i].position.x));
        // Ten letters in a width of 100 are 10 apart.
        Assert.Equal(10f, shrink.LastMesh[1].position.x - shrink.LastMesh[0].position.x);
        shrink.text = new string('x', 20);
        Player.Frame();
        // Twenty letters in the same 100 are 5 apart.
        Assert.Equal(5f, shrink.LastMesh[1].position.x - shrink.LastMesh[0].position.x);
        var field = limit.GetComponent<InputField>();
        // a and b take 2 bytes. 中 is expected to take at least 3, since c no longer fits within
        // the 5.
        field.Type("ab中cd");
        Assert.Equal("ab中", field.text);
        // The letter a is removed, while +, digits, spaces and - are kept.
        phone.text = "+86 138-0a99";
        Assert.Equal("+86 138-099", phone.text);
        // about page comes back to its top; the coin label follows gold; a click sounds after half a second
        content.position += Vector3.up * 300;
        about.gameObject.SetActive(false);
        // Disabling the about page puts its content back at the origin.
        Assert.Equal(Vector3.zero, content.position);
        int coins = Singleton<CharInfo>.Instance.Gold;
        Assert.Equal(coins.ToString(), money.money.text);
        Singleton<CharInfo>.Instance.IncGold(-300);
        // The label shows the new gold right after IncGold, with no frame in between.
        Assert.Equal((coins - 300).ToString(), money.money.text);
        Player.Run(0.5f);
        button.onClick.Invoke();
        Assert.True(click.isPlaying);
        // interact test: M held is a microphone level falling from 40, B makes it rise, only while recording
        var mic = new GameObject("mic").AddComponent<RecordingController>();
        Part<InteractTest>();
        Input.PressKey(KeyCode.M);
        Player.Frame();
        // No calls are made while isRecording is false, even with M held.
        Assert.Empty(mic.Calls);
        InteractTest.isRecording = true;
        Input.ReleaseKey(KeyCode.M);
        Player.Frame();
        Input.PressKey(KeyCode.M);
        Player.Frame();
        // Once recording, holding M gives 39, one below 40.
        Assert.Equal(39f, mic.Microphone.mVolume);
        Input.PressKey(KeyCode.B);
        Player.Frame();
        Player.Frame();
        // After B and two frames, the level is 41.
        Assert.Equal(41f, mic.Microphone.mVolume);
        Input.ReleaseKey(KeyCode.M);
        Player.Frame();
        // Three calls reach the recording controller in total.
        Assert.Equal(3, mic.Calls.Count);
        Assert.Empty(Player.Exceptions);
    }
}

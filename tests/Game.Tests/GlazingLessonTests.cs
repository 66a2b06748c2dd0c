/*
 * Runs the glazing lesson scene from its first page to the finish panel and checks what each step
 * leaves behind. Boot passes through the game's first scene and loads MakeProcess2, and Build then
 * creates every object the scene needs under an inactive root, so all fields are wired before any
 * component wakes. The input helpers call the components' pointer handlers directly and advance
 * one frame. Until polls through TestWorld.RunUntil so fades and camera flights can finish.
 * RunLesson walks the steps in their fixed order, and Snapshot turns transforms, renderers and the
 * controllers' static flags into text so a restart can be compared with the untouched start.
 */
using System.Linq;
using System.Text;
using dorlaTor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using zenvino.sd.com.zenvino;
using static TestWorld;

/// <summary>The glazing lesson (MakeProcess2 scene): InitProcessScene and its step controllers.</summary>
public class GlazingLessonTests : GameTest
{
    /// <summary>
    /// References to everything Build creates, so the tests reach each object without searching the
    /// hierarchy.
    /// </summary>
    class Lesson
    {
        public Transform root, canvas, cam;
        /// <summary>
        /// Ten camera poses; index i is the pose that AtPose(l, i) waits for.
        /// </summary>
        public Transform[] poses;
        public InitProcessScene scene;
        public GoodPots pot;
        public BadPots[] badPots;
        /// <summary>
        /// Both tools are BrushMoistureControll instances; only isMositure tells them apart.
        /// </summary>
        public BrushMoistureControll brush, moisture;
        public mometerControll meter;
        public NetControll net;
        public AddColorControll dip;
        public ColorBrushControll glazeBrush;
        public unbreallaControll umbrella;
        public cleanFeetControll feet;
        public FireControll fire;
        public MusicControl music;
    }

    // ---------------- the scene's objects ----------------

    static GameObject Go(string name, Transform parent, float x = 0, float y = 0, float z = 0)
    {
        var g = new GameObject(name);
        // Passing false keeps the given coordinates local to the parent; the root stays at the
        // origin, so for its direct children local and world positions coincide.
        g.transform.SetParent(parent, false);
        g.transform.localPosition = new Vector3(x, y, z);
        return g;
    }
    static T Add<T>(string name, Transform parent, float x = 0, float y = 0, float z = 0) where T : Component { return Go(name, parent, x, y, z).AddComponent<T>(); }
    static Transform Pt(Transform root, float x, float y, float z = 0) { return Go("pt", root, x, y, z).transform; }
    /// <summary>
    /// A silent mono clip at 44100 samples per second: for example, 600 seconds gives 26,460,000
    /// samples.
    /// </summary>
    static AudioClip Clip(string name, float seconds = 1) { return AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false); }
    /// <summary>
    /// Materials have no shader; the name alone is what Snapshot and the asserts compare.
    /// </summary>
    static Material Mat(string name) { return new Material((Shader)null) { name = name }; }
    static MeshRenderer Mesh(GameObject g, Material m) { var r = g.AddComponent<MeshRenderer>(); r.sharedMaterial = m; return r; }
    /// <summary>
    /// Every page starts invisible and lets raycasts through; the steps are expected to fade them
    /// in themselves.
    /// </summary>
    static CanvasGroup Page(GameObject g) { var c = g.AddComponent<CanvasGroup>(); c.alpha = 0; c.blocksRaycasts = false; return c; }
    /// <summary>
    /// Shown reads the Text that sits beside the MultiLangText, so both go on the same object.
    /// </summary>
    static MultiLangText Label(Transform parent) { var g = Go("text", parent); g.AddComponent<Text>(); return g.AddComponent<MultiLangText>(); }
    /// <summary>
    /// A 1×1 sprite named so asserts can compare sprites by name.
    /// </summary>
    static Sprite Pic(string name) { var s = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero); s.name = name; return s; }

    /// <summary>Creates what the scene holds, inactive while its fields are wired, then wakes it.</summary>
    static Lesson Build()
    {
        var l = new Lesson();
        var root = l.root = new GameObject("MakeProcess2").transform;
        // The root stays inactive while components are added, so Awake and OnEnable run only when
        // it is activated at the end of Build, after every field below is set.
        root.gameObject.SetActive(false);
        // Poses are spaced 0.1 apart along x from -0.5 and turned 2° more each: pose 3 is at
        // (-0.2, 1, -3) with a yaw of 6°. No two poses coincide, so AtPose can tell them apart.
        l.poses = Enumerable.Range(0, 10).Select(i => { var p = Pt(root, 0.1f * i - 0.5f, 1, -3); p.rotation = Quaternion.Euler(0, 2 * i, 0); return p; }).ToArray();
        var cam = Go("Main Camera", root);
        // The tag makes this Camera.main, which Hand and the fire step use.
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        // The distortion starts off; the fire step expects it switched on, and switched off again
        // at the finish.
        cam.AddComponent<DistortionScript>().enabled = false;
        l.cam = cam.transform;
        l.cam.SetPositionAndRotation(l.poses[0].position, l.poses[0].rotation);
        Go("ConfigManager", root).AddComponent<ConfigManager>();
        var bgm = Add<AudioSource>("music", root);
        // A ten-minute clip lasts longer than a whole lesson.
        bgm.clip = Clip("bgm", 600);
        l.music = bgm.gameObject.AddComponent<MusicControl>();
        Go("main", root).AddComponent<MakeProcess2Main>();
        var fx = Go("fx", root).transform;
        // This slider sits under root, outside the canvas where Bar and Snapshot look for sliders.
        var bar = Add<Slider>("progressBar", root).gameObject;
        var canvas = l.canvas = Add<Canvas>("Canvas", root).transform;

        var s = l.scene = Go("InitProcessScene", root).AddComponent<InitProcessScene>();
        s.stepCameraPosArr = l.poses;
        s.handStartTrans = Pt(root, 0, 0.5f);
        var front = Go("front", canvas);
        s.panelStepTitle = front.AddComponent<StepFrontPage>();
        s.panelStepTitle._canvasGrop = Page(front);
        s.panelStepTitle.txtTitle = Label(front.transform);
        // textTitle is the same Text that txtTitle wraps, so Front can read the title straight
        // from it.
        s.panelStepTitle.textTitle = s.panelStepTitle.txtTitle.GetComponent<Text>();
        s.panelStepTitle.backBtn = Add<Button>("back", front.transform);
        var tip = Go("tip", canvas);
        s.panelStepTip = tip.AddComponent<MsgInfo>();
        s.panelStepTip._canvasGrop = Page(tip);
        s.panelStepTip.txtContent = Label(tip.transform);
        s.panelStepTip.txtTitle = Label(tip.transform);
        var hand = Go("hand", canvas);
        s.HandTip = hand.AddComponent<HandRemind>();
        s.HandTip._canvasGrop = Page(hand);
        s.HandTip.pic = hand.AddComponent<Image>();
        // Five hand pictures; Hand checks overrideSprite against indices 0, 1 and 3.
        s.HandTip.handPicArr = Enumerable.Range(0, 5).Select(i => Pic("hand" + i)).ToArray();
        var potMsg = Go("potMsg", canvas);
        s.potMsg = potMsg.AddComponent<PotMsg>();
        s.potMsg._canvasGrop = Page(potMsg);
        s.potMsg.msg = Label(potMsg.transform);
        var finish = Go("finish", canvas);
        s.panelFinish = finish.AddComponent<FirePotSuccess>();
        s.panelFinish._canvasGrop = Page(finish);
        s.panelFinish.btnFinish = Add<Button>("finish", finish.transform);
        s.panelFinish.btnAgain = Add<Button>("again", finish.transform);
        s.panelFinish.particleFirework = Go("firework", finish.transform);

        var pot = Go("goodPot", root, -0.5f, 0.5f);
        Mesh(pot, Mat("origMat"));
        l.pot = pot.AddComponent<GoodPots>();
        l.pot._aduio = pot.AddComponent<AudioSource>();
        // origMat is the same material the renderer was given above.
        l.pot.origMat = pot.GetComponent<MeshRenderer>().sharedMaterial;
        // Its single entry is the material the pot is expected to show once dusting is done.
        l.pot.StepMaterialArr = new[] { Mat("potClean") };
        // desTra is where the chosen pot is expected to stand; brushPos is where the first hand
        // hint points.
        l.pot.desTra = Pt(root, 0, 0.5f);
        l.pot.brushPos = Pt(root, 0, 0.8f);
        // Three bad pots at x 0.5, 1.0 and 1.5, each carrying one of the numbers 63 to 65;
        // RunLesson taps the middle one (64) and expects text item 64 in the defect message.
        l.badPots = new[] { 63, 64, 65 }.Select((id, i) =>
        {
            var b = Add<BadPots>("badPot" + i, root, 0.5f + 0.5f * i, 0.5f);
            b._aduio = b.gameObject.AddComponent<AudioSource>();
            b.mentionLine = id;
            return b;
        }).ToArray();

        // Builds one of the two rubbing tools; brushStartPos and origin are one shared point.
        BrushMoistureControll Tool(string name, bool moist, float x)
        {
            var t = Add<BrushMoistureControll>(name, root, x, 0.5f);
            t.isMositure = moist;
            t.brushStartPos = t.origin = Pt(root, 0, 0.8f);
            t.leftParticle = Add<ParticleSystem>("left", fx);
            t.rightParticle = Add<ParticleSystem>("right", fx);
            t._aduio = t.gameObject.AddComponent<AudioSource>();
            t._aduio.clip = Clip("rub");
            return t;
        }
        l.brush = Tool("brush", false, -1);
        l.moisture = Tool("moisture", true, -1.2f);
        // Each tool holds references to both tool transforms.
        l.brush.brushTrans = l.moisture.brushTrans = l.brush.transform;
        l.brush.moistrueTrans = l.moisture.moistrueTrans = l.moisture.transform;

        // The meter travels from y 1.2 down to 0.6; a large downward drag is expected to stop it
        // at endTrans.
        var meter = l.meter = Add<mometerControll>("meter", root, 1, 1);
        meter.waterRipple = Add<ParticleSystem>("meterRipple", fx);
        meter.sliderObject = bar;
        meter.startTrans = Pt(root, 0, 1.2f);
        meter.endTrans = Pt(root, 0, 0.6f);
        meter._audioSource = meter.gameObject.AddComponent<AudioSource>();

        var net = l.net = Add<NetControll>("net", root, 1.2f, 1);
        net.waterRipple = Add<ParticleSystem>("netRipple", fx);
        net.dirty = Go("dirt", root, 0, 0.5f);
        net.dirtOnNET = Go("dirtOnNet", net.transform);
        net.startTrans = Pt(root, 0, 1);
        net.endTrans = Pt(root, 0, 0.3f);
        net._audioSource = net.gameObject.AddComponent<AudioSource>();
        // Two clips, used for going into the glaze and lifting out of it.
        net._clipArr = new[] { Clip("dipIn"), Clip("liftOut") };

        var dip = l.dip = Add<AddColorControll>("dipPot", root, -0.3f, 0.8f);
        dip.originalMat = Mat("originalMat");
        // The dip pot's mesh renderer is shared with the foot brush, so glazing and foot cleaning
        // change the same renderer.
        dip.meshRender = Mesh(Go("mesh", dip.transform), dip.originalMat);
        dip.shiYouMat = Mat("glazeMat");
        dip.waterRipple = Add<ParticleSystem>("dipRipple", fx);
        dip.sliderObject = bar;
        dip.startTrans = Pt(root, 0.5f, 0.6f);
        dip.endTrans = Pt(root, 0.5f, 0.1f);
        dip._audioSouce = dip.gameObject.AddComponent<AudioSource>();
        dip.clipArr = new[] { Clip("in"), Clip("out"), Clip("done") };

        var glaze = l.glazeBrush = Add<ColorBrushControll>("glazeBrush", root, 0.8f, 0.5f);
        // The glaze brush starts above the dip pot; dryPos is where the glazed pot is expected to
        // end up.
        glaze.brushStartPos = glaze.potCenten = Pt(root, -0.3f, 0.9f);
        glaze.dryPos = Pt(root, 2, 0.8f);
        glaze._audioSource = glaze.gameObject.AddComponent<AudioSource>();
        glaze._audioSource.clip = Clip("paint");

        var u = l.umbrella = Add<unbreallaControll>("umbrella", root, 2, 1.5f);
        u._render = Mesh(u.gameObject, Mat("closedUmbrella"));
        u._collider = u.gameObject.AddComponent<BoxCollider>();
        u.openUnbrella = Go("open", u.transform);
        u.skinMesh = u.openUnbrella.AddComponent<SkinnedMeshRenderer>();
        u.rainEffect = Add<ParticleSystem>("rain", u.transform);
        u.thunder = Go("thunder", u.transform);
        // Thunder and the open umbrella start hidden; the storm step is expected to reveal them.
        u.thunder.SetActive(false);
        u.openUnbrella.SetActive(false);
        u.cleanFeetPotPos = Pt(root, 2.5f, 0.8f);
        // Clip order matters: the test waits for index 0 (thunder) in audioSource0.
        u.audioClipsArr = new[] { Clip("thunder"), Clip("rainFade", 10), Clip("rainOnUmbrella", 10), Clip("open"), Clip("wind", 10) };
        u.audioSource0 = Add<AudioSource>("a0", u.transform);
        u.audioSource1 = Add<AudioSource>("a1", u.transform);
        u.audioSource2 = Add<AudioSource>("a2", u.transform);

        // The foot brush sits under a rotated holder, and Snapshot records the holder so both
        // transforms are compared.
        var feetHolder = Go("feetBrush", root, 2.471f, 0.968f, 0.014f);
        feetHolder.transform.localRotation = Quaternion.Euler(-90, 0, 0);
        var feet = l.feet = Add<cleanFeetControll>("brush", feetHolder.transform);
        feet.brushStartPos = feet.origin = Pt(root, 2.5f, 0.6f);
        feet.potMeshRender = dip.meshRender;
        feet.cleanFeetMat = Mat("footMat");
        feet._audioSource = feet.gameObject.AddComponent<AudioSource>();
        feet._audioSource.clip = Clip("scrub");

        var fire = l.fire = Add<FireControll>("kiln", root, 2.5f, 0.5f);
        fire.changeMat = Mat("fireMat");
        fire.sliderObject = bar;
        fire.fireEffect = Add<ParticleSystem>("fire", fx);
        fire.startEffect = Add<ParticleSystem>("stars", fx);
        fire.fireBackGround = fire.gameObject.AddComponent<AudioSource>();
        fire.blowSound = Add<AudioSource>("blow", fire.transform);
        fire.starVoice = Add<AudioSource>("star", fire.transform);
        fire.blowClip = Clip("blow");
        fire.blowTailClip = Clip("blowTail");
        fire.spPilaohuUp = Pic("bellowsUp");
        fire.spPilaohudown = Pic("bellowsDown");
        // The bellows button lives on the canvas and stays hidden until the fire step shows it.
        fire.btnPilaohu = Go("bellows", canvas);
        fire.btnPilaohu.AddComponent<Image>();
        fire.btnPilaohu.AddComponent<Button>();
        fire.btnPilaohu.SetActive(false);

        // Activating the root wakes every component at once, now fully wired.
        root.gameObject.SetActive(true);
        return l;
    }

    static Lesson Boot()
    {
        var server = TestWorld.Server;
        // Runs the game's boot and waits until it has moved on from the Main scene.
        GamePlayer.FirstScene.Build();
        Until(() => SceneManager.GetActiveScene().name != "Main", "boot");
        SceneManager.LoadScene("MakeProcess2");
        // LoadScene takes effect on the next frame, so one frame passes before objects are
        // created; new objects then belong to the loaded scene.
        Player.Frame();
        var l = Build();
        // One more frame lets the fresh components run Start.
        Player.Frame();
        return l;
    }

    // ---------------- the user's part ----------------

    static PointerEventData Ev(float dx = 0, float dy = 0) { return new PointerEventData(null) { delta = new Vector2(dx, dy) }; }
    /// <summary>
    /// The casts throw InvalidCastException if the component does not implement the handler.
    /// </summary>
    static void Tap(Component c) { ((IPointerClickHandler)c).OnPointerClick(Ev()); Player.Frame(); }
    static void Drag(Component c, float dx, float dy) { ((IDragHandler)c).OnDrag(Ev(dx, dy)); Player.Frame(); }
    static void Rub(Component c)
    {
        // Drags alternate +300 and −300 horizontally, at most 60 times, and stop as soon as the
        // tool deactivates itself, which marks a step as done.
        for (int i = 0; i < 60 && c.gameObject.activeSelf; i++) Drag(c, i % 2 == 0 ? 300 : -300, 0);
        Assert.False(c.gameObject.activeSelf, c.name + " rubbed to the end");
    }
    /// <summary>
    /// Fails with the given label if the condition does not hold within the timeout (10 s unless
    /// given).
    /// </summary>
    static void Until(System.Func<bool> cond, string what, float seconds = 10) { Assert.True(TestWorld.RunUntil(cond, seconds), what); }
    static string Shown(MultiLangText t) { return t.GetComponent<Text>().text; }
    /// <summary>
    /// Text item of a step's title: step 0 maps to 62 and other steps to 65 + 2·step, so step 1 is
    /// 67 and step 8 is 81. The step's tip body is one lower than its title (66 + 2·step), except
    /// for step 0.
    /// </summary>
    static int FrontId(int step) { return step == 0 ? 62 : 65 + 2 * step; }

    static void AtPose(Lesson l, int i)
    {
        // Tolerances of 1e-4 in distance and 0.01° in angle accept only a finished camera flight,
        // not one still under way.
        Until(() => Vector3.Distance(l.cam.position, l.poses[i].position) < 1e-4f && Quaternion.Angle(l.cam.rotation, l.poses[i].rotation) < 0.01f, "camera at pose " + i);
    }
    static void Front(Lesson l, int step)
    {
        var page = l.scene.panelStepTitle;
        // The expected title is run through LangUtil.AutoLineFeed exactly as the page is expected
        // to show it.
        string title = LangUtil.AutoLineFeed(Text(FrontId(step)), 1);
        Until(() => page.textTitle.text == title && page._canvasGrop.alpha == 1, "front page of step " + step);
    }
    static void Hand(Lesson l, int pic, Vector3 at)
    {
        var h = l.scene.HandTip;
        // The hint's position is compared in screen space: the world point goes through
        // Camera.main and must lie within half a pixel.
        Until(() => h.gameObject.activeSelf && h.pic.overrideSprite == h.handPicArr[pic] && Vector3.Distance(h.transform.position, Camera.main.WorldToScreenPoint(at)) < 0.5f, "hand " + pic + " at " + at);
    }
    /// <summary>The step's tip page fades in with its texts; a tap on it closes it and the lesson goes on.</summary>
    static void ReadTip(Lesson l, int step)
    {
        var tip = l.scene.panelStepTip;
        // A tip counts as open only when it is active, catches raycasts and is fully faded in.
        Until(() => tip.gameObject.activeSelf && tip._canvasGrop.blocksRaycasts && tip._canvasGrop.alpha == 1, "tip of step " + step);
        Assert.Equal(Text(66 + 2 * step), Shown(tip.txtContent));
        Assert.Equal(Text(FrontId(step)), Shown(tip.txtTitle));
        Tap(tip);
        Until(() => tip._canvasGrop.alpha == 0 && !tip._canvasGrop.blocksRaycasts, "tip closed");
    }
    static Slider Bar(Lesson l)
    {
        // Waits for some Slider to appear on the canvas, then returns the first one found.
        Until(() => l.canvas.GetComponentInChildren<Slider>() != null, "progress bar");
        return l.canvas.GetComponentInChildren<Slider>();
    }

    /// <summary>Everything a restart has to put back, as text.</summary>
    static string Snapshot(Lesson l)
    {
        // Walks each step object and all of its descendants, inactive ones included, and writes
        // one line per transform. A line holds the transform's name and active flag, its world
        // position to 3 decimals and its Euler angles to 1 decimal, and then the enabled flags of
        // its renderers, colliders and behaviours.
        var s = new StringBuilder();
        foreach (var step in new Component[] { l.cam, l.pot, l.brush, l.moisture, l.meter, l.net, l.net.dirty.transform, l.dip, l.glazeBrush, l.umbrella, l.feet.transform.parent })
            foreach (var t in step.GetComponentsInChildren<Transform>(true))
            {
                s.Append(t.name).Append(' ').Append(t.gameObject.activeSelf).Append(t.position.ToString("F3")).Append(t.eulerAngles.ToString("F1"));
                // Renderer.material makes an instance copy named with " (Instance)", so the suffix
                // is stripped to let a shared material and its copy compare equal.
                foreach (var r in t.GetComponents<Renderer>()) s.Append(r.enabled).Append(r.sharedMaterial?.name.Replace(" (Instance)", "")).Append(r.sharedMaterial?.GetFloat("_MixValue"));
                foreach (var c in t.GetComponents<Collider>()) s.Append(c.enabled);
                foreach (var b in t.GetComponents<Behaviour>()) s.Append(b.enabled);
                s.AppendLine();
            }
        // The step controllers' static flags belong to their classes, not to the scene objects, so
        // a restart has to clear them separately; they are appended here for that reason.
        s.Append(GoodPots.choosed == null).Append(GoodPots.HasSetThePot).Append(BrushMoistureControll.hasClean).Append(mometerControll.finishStep)
            .Append(NetControll.finishStep).Append(AddColorControll.finishStep).Append(ColorBrushControll.finishStep).Append(unbreallaControll.finishStep)
            .Append(cleanFeetControll.finishStep).Append(l.umbrella.skinMesh.GetBlendShapeWeight(0)).Append(l.fire.changeMat.GetFloat("_Fire_Power"))
            .Append(l.fire.btnPilaohu.activeSelf).Append(l.canvas.GetComponentsInChildren<Slider>(true).Length);
        return s.ToString();
    }

    /// <summary>The whole lesson from the first page to the finish panel, firing by blowing or with the bellows.</summary>
    static void RunLesson(Lesson l, bool blow)
    {
        // choose a pot: a bad pot first tells its defect
        Front(l, 0);
        // Tapping a bad pot before the good one is expected to show that pot's defect message.
        Tap(l.badPots[1]);
        Until(() => l.scene.potMsg._canvasGrop.alpha == 1, "defect message");
        Assert.Equal(Text(64), Shown(l.scene.potMsg.msg));
        Tap(l.pot);
        // Choosing the good pot hides the defect message at once.
        Assert.False(l.scene.potMsg.gameObject.activeSelf);
        ReadTip(l, 0);
        Assert.Same(l.pot, GoodPots.choosed);
        // The chosen pot is moved to desTra and stored in the static GoodPots.choosed.
        Assert.Equal(l.pot.desTra.position, l.pot.transform.position);
        Front(l, 1);
        AtPose(l, 1);
        Hand(l, 0, l.pot.brushPos.position);

        // brush the dust off, then moisten
        Tap(l.brush);
        Hand(l, 1, l.brush.brushStartPos.position);
        // A single drag blends the pot only part of the way, so _MixValue lies between 0.05 and
        // 0.5; Rub then finishes the job.
        Drag(l.brush, 300, 0);
        Assert.InRange(l.pot.GetComponent<MeshRenderer>().material.GetFloat("_MixValue"), 0.05f, 0.5f);
        Rub(l.brush);
        Assert.True(l.brush.leftParticle.isPlaying && l.brush.rightParticle.isPlaying);
        ReadTip(l, 1);
        Front(l, 2);
        Hand(l, 0, l.moisture.transform.position);
        // Once dusting is done, the pot's shared material is swapped to the potClean entry of
        // StepMaterialArr.
        Assert.Equal("potClean", l.pot.GetComponent<MeshRenderer>().sharedMaterial.name);
        Tap(l.moisture);
        Hand(l, 1, l.moisture.brushStartPos.position);
        Rub(l.moisture);
        // Moistening drives the blend all the way to 1.
        Assert.Equal(1f, l.pot.GetComponent<MeshRenderer>().material.GetFloat("_MixValue"));
        ReadTip(l, 2);
        Front(l, 3);
        AtPose(l, 2);
        Hand(l, 0, l.meter.transform.position);

        // the meter held at the bottom of the glaze for two seconds
        Tap(l.meter);
        AtPose(l, 3);
        Hand(l, 3, l.meter.startTrans.position);
        var bar = Bar(l);
        // The −3000 drag overshoots on purpose; the meter is expected to stop exactly at endTrans.
        Drag(l.meter, 0, -3000);
        Assert.Equal(l.meter.endTrans.position, l.meter.transform.position);
        Until(() => bar.value > 0.5f, "meter filling");
        // The meter step counts as finished only once its tip has been read.
        Assert.False(mometerControll.finishStep);
        ReadTip(l, 3);
        // Unity's == null is true for a destroyed object, so the progress bar is expected to be
        // gone after the tip.
        Assert.True(mometerControll.finishStep && !l.meter.gameObject.activeSelf && bar == null);
        Front(l, 4);
        AtPose(l, 4);
        Hand(l, 0, l.net.transform.position);

        // skim the dirt with the net: down to the bottom, up, let go
        Tap(l.net);
        Drag(l.net, 0, -3000);
        Drag(l.net, 0, 3000);
        // Pulling the net back up is expected to move the dirt from the liquid onto the net.
        Assert.True(l.net.dirtOnNET.activeSelf && !l.net.dirty.activeSelf);
        ((IEndDragHandler)l.net).OnEndDrag(Ev());
        // a second dip and release within the second still leads on once
        Drag(l.net, 0, -3000);
        ((IEndDragHandler)l.net).OnEndDrag(Ev());
        ReadTip(l, 4);
        Front(l, 5);
        AtPose(l, 5);
        // The hand hint points 0.3 above the dip pot.
        Hand(l, 0, l.dip.transform.position + new Vector3(0, 0.3f, 0));

        // dip the pot in the glaze for two seconds
        Tap(l.dip);
        // While dipping, the camera returns to pose 3, the same view used for the meter.
        AtPose(l, 3);
        bar = Bar(l);
        Drag(l.dip, 0, -3000);
        Until(() => AddColorControll.finishStep, "dipped");
        // Compared to 2 decimal places, since the bar fills over time.
        Assert.Equal(1f, bar.value, 2);
        // After dipping, the dip pot's renderer shows the glaze material.
        Assert.Same(l.dip.shiYouMat, l.dip.meshRender.sharedMaterial);
        ((IEndDragHandler)l.dip).OnEndDrag(Ev());
        AtPose(l, 5);
        Hand(l, 0, l.glazeBrush.transform.position);
        // Releasing the drag lets the pot go back; the controller then disables itself.
        Until(() => !l.dip.enabled, "dip pot back in place");

        // brush the glaze on
        Tap(l.glazeBrush);
        Rub(l.glazeBrush);
        ReadTip(l, 5);
        Front(l, 6);
        AtPose(l, 6);
        // The glazed pot is expected to have moved to the glaze brush's dryPos.
        Assert.Equal(l.glazeBrush.dryPos.position, l.dip.transform.position);

        // the storm: wind, rain, thunder; the umbrella opens only once the thunder is heard
        var u = l.umbrella;
        // Rain is expected within 5 seconds of reaching pose 6.
        Until(() => u.rainEffect.isPlaying, "rain", 5);
        Tap(u);
        // A tap before the thunder is expected to leave the umbrella closed.
        Assert.False(u.openUnbrella.activeSelf);
        // Thunder plays in audioSource0, and rain in audioSource1 is expected at exactly volume
        // 0.6.
        Until(() => u.audioSource0.clip == u.audioClipsArr[0] && u.audioSource1.volume == 0.6f, "thunder and rain sound");
        Tap(u);
        // Once open, the umbrella's collider is disabled, so it takes no further taps.
        Assert.True(u.openUnbrella.activeSelf && !u._collider.enabled);
        ReadTip(l, 6);
        // The blend shape is nearly open when the tip closes and is expected to reach exactly 100
        // afterwards.
        Assert.True(u.skinMesh.GetBlendShapeWeight(0) > 99);
        Until(() => u.skinMesh.GetBlendShapeWeight(0) == 100, "umbrella fully open");
        Front(l, 7);
        // the foot brush tapped while the camera flies leaves the flight alone
        if (blow) { Until(() => l.cam.position != l.poses[6].position, "camera leaves pose 6"); Tap(l.feet); }
        AtPose(l, 7);
        // Leaving the storm is expected to hide the rain, the thunder and the open umbrella.
        Assert.False(u.rainEffect.gameObject.activeSelf || u.thunder.activeSelf || u.openUnbrella.activeSelf);
        Assert.Equal(l.umbrella.cleanFeetPotPos.position, l.dip.transform.position);
        // For the foot cleaning, the pot moves to cleanFeetPotPos and takes the foot material.
        Assert.Same(l.feet.cleanFeetMat, l.dip.meshRender.sharedMaterial);
        Until(() => !u.audioSource0.isPlaying && !u.audioSource1.isPlaying && !u.audioSource2.isPlaying, "storm sounds die out");

        // clean the foot
        Tap(l.feet);
        Rub(l.feet);
        Assert.Equal(1f, l.feet.cleanFeetMat.GetFloat("_MixValue"));
        ReadTip(l, 7);
        Front(l, 8);
        // The background music fades to silence before firing.
        Until(() => l.music.volume == 0, "music faded out");
        // The microphone level is 70 on the blowing run and 30 on the bellows run, where the
        // bellows button is what drives the fire.
        AndroidMessageCenter.SetMicrophoneLevel(blow ? 70 : 30);
        AtPose(l, 8);

        // fire: blowing into the microphone, or the bellows
        Assert.True(AndroidMessageCenter.MicrophoneOn);
        bar = Bar(l);
        var noise = Camera.main.GetComponent<DistortionScript>();
        // Firing switches the camera distortion on and shows the bellows button.
        Assert.True(noise.enabled && l.fire.btnPilaohu.activeSelf);
        if (blow)
        {
            Until(() => bar.value > 0.5f, "blowing raises the fire");
            Assert.True(l.fire.blowSound.isPlaying);
            // The distortion strength is expected to be the bar value divided by 100, and the fire
            // power to equal the bar value; a bar value of 0.8, for example, gives a strength of
            // 0.008.
            Assert.Equal(bar.value / 100, noise.DistortStrength, 4);
            Assert.Equal(bar.value, l.fire.changeMat.GetFloat("_Fire_Power"), 4);
        }
        else
        {
            var button = l.fire.btnPilaohu;
            // Up to 100 presses 0.1 s apart, stopping once the button hides at full power. Right
            // after each press the button is expected to show the pressed picture.
            for (int i = 0; i < 100 && button.activeSelf; i++)
            {
                button.GetComponent<Button>().onClick.Invoke();
                Assert.Equal("bellowsDown", button.GetComponent<Image>().sprite.name);
                Player.Run(0.1f);
            }
        }
        Until(() => !l.fire.btnPilaohu.activeSelf, "fire at full power", 5);
        // Reaching full power is expected to switch the microphone off.
        Assert.False(AndroidMessageCenter.MicrophoneOn);
        Until(() => l.scene.panelFinish.gameObject.activeSelf, "finish panel");
        AtPose(l, 9);
        // At the finish the distortion is off and the fire effect hidden, while the star effect
        // plays.
        Assert.False(noise.enabled || l.fire.fireEffect.gameObject.activeSelf);
        Assert.True(l.fire.startEffect.isPlaying);
        // The music comes back at volume 0.7.
        Until(() => l.music.volume == 0.7f, "music back");
        Until(() => l.scene.panelFinish._canvasGrop.alpha == 1, "finish panel shown");
    }

    [Fact]
    public void J27_GlazingLesson_RunsToFinish_RestartPutsEveryStepBack()
    {
        var l = Boot();
        // Acks already on the server are counted so only this test's acks are counted at the end.
        int acks = TestWorld.Server.ClickAcks.Count;
        Assert.Equal(LanguageID.ChineseSimplified, LangSetting.Current);
        Assert.Equal("[zh-Hans] Step 1: Choose a good pot", Text(62));
        // The title page puts a line break after every character, including two leading full-width
        // spaces.
        Assert.StartsWith("　\n　\n[\nz\nh\n", l.scene.panelStepTitle.textTitle.text);
        // Waits for the scenery that the scene's main component brings in, so the starting
        // snapshot is taken on a settled scene.
        Until(() => l.root.Find("main/nointeract(Clone)") != null, "scenery loaded");
        string start = Snapshot(l);

        RunLesson(l, blow: true);
        // The blowing run is expected to send exactly one microphone.stop message.
        Assert.Single(TestWorld.Sent("microphone.stop"));
        // "Again" closes the finish panel and starts the lesson over.
        l.scene.panelFinish.btnAgain.onClick.Invoke();
        Assert.False(l.scene.panelFinish.gameObject.activeSelf);
        // a defect message while the camera flies back completes the flight: the first page still comes
        Player.Run(0.3f);
        Tap(l.badPots[0]);
        // The tap is expected to have completed the camera's flight to pose 0 at once.
        Assert.Equal(l.poses[0].position, l.cam.position);
        Front(l, 0);
        // A restart is expected to put every recorded transform, renderer and static flag back to
        // its starting value.
        Assert.Equal(start, Snapshot(l));

        RunLesson(l, blow: false);
        // Task 1 counts as finished only after the finish button is pressed, not when the panel
        // appears.
        Assert.False(Singleton<CharInfo>.Instance.IsTaskFinished(1));
        l.scene.panelFinish.btnFinish.onClick.Invoke();
        Player.Frame();
        Assert.True(Singleton<CharInfo>.Instance.IsTaskFinished(1));
        Assert.Equal("Index", SceneManager.GetActiveScene().name);
        // One enter ack and one success ack are expected per run, two runs in all.
        Assert.Equal(2, TestWorld.Server.ClickAcks.Skip(acks).Count(a => a.Event == "enter_tech_stove"));
        Assert.Equal(2, TestWorld.Server.ClickAcks.Skip(acks).Count(a => a.Event == "success_tech_stove"));
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void J27_PagesLeaveOtherFadesAlone_FireRunsWithoutDistortion()
    {
        var l = Boot();
        // a banner shown while the first page fades out leaves that fade to end and go on
        var front = l.scene.panelStepTitle._canvasGrop;
        // Waits until the first page is partway through fading in.
        Until(() => front.alpha > 0 && front.alpha < 1, "first page fading");
        l.scene.potMsg.gameObject.SetActive(true);
        // Showing the defect banner in the middle of that fade is expected not to cut it short.
        l.scene.potMsg.ShowPage();
        Until(() => front.alpha == 0 && !front.blocksRaycasts && l.scene.potMsg._canvasGrop.alpha == 1, "first page gone, banner shown");
        // the hand hint calls back once it has faded out
        bool hidden = false;
        // HidePage is given a callback that it is expected to call once the fade-out is done.
        l.scene.HandTip.HidePage(() => hidden = true);
        Until(() => hidden && l.scene.HandTip._canvasGrop.alpha == 0, "hand hidden, then called back");
        // a camera without the distortion effect
        UnityEngine.Object.DestroyImmediate(l.cam.GetComponent<DistortionScript>());
        // Calls the fire step's Init directly with a blowing-level microphone, skipping the
        // earlier steps.
        AndroidMessageCenter.SetMicrophoneLevel(70);
        l.fire.Init();
        Until(() => l.scene.panelFinish.gameObject.activeSelf, "finish panel");
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void J27_StepTappedBeforeItsPredecessorFinishes_DoesNothing()
    {
        var l = Boot();
        // Snapshot taken before any step has started.
        string start = Snapshot(l);
        // 2.5 s lets the first page settle before the out-of-order taps.
        Player.Run(2.5f);
        // Every later step is tapped while step 0 is still open; none of them may move or change
        // anything.
        foreach (var step in new Component[] { l.moisture, l.net, l.dip, l.glazeBrush, l.umbrella, l.feet }) Tap(step);
        Player.Run(1.5f);
        Assert.Equal(start, Snapshot(l));
        // No tip page may open from those taps.
        Assert.False(l.scene.panelStepTip.gameObject.activeSelf);

        Tap(l.pot);
        // Once the good pot is chosen, tapping a bad pot shows no defect message.
        Tap(l.badPots[0]);
        Assert.False(l.scene.potMsg.gameObject.activeSelf);
        ReadTip(l, 0);
        Front(l, 1);
        // The moisture tool, tapped during step 1 before dusting is done, must stay where it was
        // (x −1.2).
        Tap(l.moisture);
        Player.Run(1.5f);
        Assert.Equal(-1.2f, l.moisture.transform.position.x, 3);
        Assert.Empty(Player.Exceptions);
    }
}

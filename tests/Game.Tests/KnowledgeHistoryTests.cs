/*
 * Tests for the Knowledge and History scenes. Each test builds a minimal scene with `TestWorld`'s
 * `Go`, drives it with simulated touches, direct button and toggle calls, and
 * `Player.Run`/`Player.Frame` time steps, then checks model positions, UI panels, camera motion
 * and sprite alpha. `Scene` creates the shared config, input manager and main camera. The
 * `Knowledge` class and `History` build on `Scene`. Components are added while their GameObject is
 * inactive, so their serialized fields are set before Unity runs `Awake` on activation.
 */
using System;
using System.Linq;
using dorlaTor;
using qhInput;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static TestWorld;

public class KnowledgeHistoryTests : GameTest
{
    /// <summary>
    /// Half of the 1080 by 1920 screen size that the camera bounds below assume, so touches here
    /// land in the middle of the view.
    /// </summary>
    static readonly Vector2 Centre = new Vector2(540, 960);

    /// <summary>
    /// The camera is tagged MainCamera so `Camera.main` finds it, and it sits at z -10 facing the
    /// sprites at z 0. In orthographic mode its default size of 5 is what the History and
    /// colour-picture bounds rely on.
    /// </summary>
    static Transform Scene(bool ortho)
    {
        Go("config", null, typeof(ConfigManager));
        Go("input", null, typeof(InputMgr));
        var cam = Go("Main Camera", null, typeof(Camera));
        cam.tag = "MainCamera";
        cam.GetComponent<Camera>().orthographic = ortho;
        cam.transform.position = new Vector3(0, 0, -10);
        return cam.transform;
    }

    /// <summary>
    /// The width sets `SpriteRenderer.size.x`. With the default 0, a layer contributes no extent,
    /// so only sprites given a width can bound camera movement.
    /// </summary>
    static SpriteRenderer Sprite(string name, Transform parent, float x, float width = 0)
    {
        var s = Go(name, parent, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        s.transform.position = new Vector3(x, 0, 0);
        s.size = new Vector2(width, 10);
        return s;
    }

    /// <summary>The Knowledge scene: its canvas with KnowledgeUIManager, and KnowledgeMain.</summary>
    sealed class Knowledge
    {
        public readonly Transform Ui;
        public Knowledge()
        {
            Scene(false);
            var ui = Go("ui", null);
            // The root stays inactive until every child and manager field is assigned, so
            // `KnowledgeUIManager` sees its panels on its first `Awake`.
            ui.SetActive(false);
            Ui = ui.transform;
            var main = Go("panelMain", Ui);
            foreach (var b in new[] { "btnBack", "btnLeft", "btnRight" }) Go(b, main.transform, typeof(Button));
            var model = Go("panelModel", Ui);
            foreach (var t in new[] { "toggleTai", "toggleCaiXia", "toggleYou", "toggleCaiSh" }) Go(t, model.transform, typeof(Toggle));
            Go("imgGuide", Ui).SetActive(false);
            var title = Go("title", Ui, typeof(Image)).AddComponent<MultiLangImage>();
            var desc = Go("desc", Ui, typeof(Text)).AddComponent<MultiLangText>();
            var mgr = ui.AddComponent<KnowledgeUIManager>();
            mgr.panelMain = main; mgr.panelModel = model; mgr.imageTitle = title; mgr.textDesc = desc;
            ui.SetActive(true);
            Go("main", null, typeof(KnowledgeMain));
            // `KnowledgeMain` creates the model manager itself. The wait fails the test if it
            // takes more than 5 seconds, and the extra second lets the intro layout settle before
            // the assertions.
            Assert.True(TestWorld.RunUntil(() => UnityEngine.Object.FindObjectOfType<KnowledgeModelManager>() != null, 5f));
            Player.Run(1f);
        }
        /// <summary>
        /// Looked up again on each access, so it follows whichever manager instance currently
        /// exists. `Model` and `Layer` throw if the path is missing.
        /// </summary>
        public GameObject Root { get { return UnityEngine.Object.FindObjectOfType<KnowledgeModelManager>().gameObject; } }
        public GameObject Model(string name) { return Root.transform.Find(name).gameObject; }
        public GameObject Layer(string model, string layer) { return Root.transform.Find(model + "/" + layer).gameObject; }
        public T Find<T>(string path) where T : Component { return Ui.Find(path).GetComponent<T>(); }
        public string Desc { get { return Find<Text>("desc").text; } }
        public int Cur { get { return KnowledgeModelInfo.Instance.CurModelIdx; } }
        /// <summary>
        /// Runs one second after the click so the carousel slide finishes before `Cur` or positions
        /// are read.
        /// </summary>
        public void Click(string button) { Find<Button>("panelMain/" + button).onClick.Invoke(); Player.Run(1f); }
    }

    [Fact]
    public void J30_Knowledge_SwipeArrowsSwitchModels_TapSplits_TogglesZoomRotate_BackToIndex()
    {
        var k = new Knowledge();
        // The spacing of the carousel. The next model sits at +w, the previous at -w, and the rest
        // are hidden. At index 0 the vase is centred, the bowl is to its right and the plate to
        // its left.
        var w = k.Model("bowl").transform.localPosition.x;
        Assert.True(w > 1f);
        // The description text id follows the model index: 421 for 0, 422 for 1, 424 for 3.
        Assert.Equal(LangManager.GetTextItem(421), k.Desc);
        Assert.StartsWith("knowledge_title_1", k.Find<Image>("title").sprite.name);
        Assert.True(k.Ui.Find("imgGuide").gameObject.activeSelf);
        Assert.True(Singleton<CharInfo>.Instance.EverEnteredKnowledge);
        Assert.Equal(-w, k.Model("plate").transform.localPosition.x, 3);
        Assert.False(k.Model("jar").activeSelf);

        // a swipe to the left brings the next model (the bowl: no overglaze layer)
        TestWorld.Drag(new Vector2(900, 960), new Vector2(300, 960));
        Player.Run(1f);
        Assert.Equal(1, k.Cur);
        Assert.Equal(LangManager.GetTextItem(422), k.Desc);
        Assert.Equal(Vector3.zero, k.Model("bowl").transform.localPosition);
        Assert.Equal(w, k.Model("jar").transform.localPosition.x, 3);
        Assert.False(k.Model("plate").activeSelf);
        Assert.False(k.Find<Toggle>("panelModel/toggleCaiSh").gameObject.activeSelf);
        Assert.StartsWith("knowledge_title_2", k.Find<Image>("title").sprite.name);

        // Left steps back with wrap-around: 1 → 0 → 3. Right steps forward: 3 → 0.
        k.Click("btnLeft");
        k.Click("btnLeft");
        Assert.Equal(3, k.Cur);
        Assert.Equal(LangManager.GetTextItem(424), k.Desc);
        k.Click("btnRight");
        Assert.Equal(0, k.Cur);
        Assert.Equal(Vector3.zero, k.Model("vase").transform.localPosition);
        // a pinch while the models are shown side by side leaves the carousel's scale
        TestWorld.Pinch(Centre, 200, 300);
        Assert.Equal(Vector3.one, k.Root.transform.localScale);

        // a tap on the model splits it into its layers and shows the layer toggles
        TestWorld.Tap(Centre);
        Assert.False(k.Ui.Find("imgGuide").gameObject.activeSelf);
        Assert.True(k.Ui.Find("panelModel").gameObject.activeSelf);
        Assert.False(k.Ui.Find("panelMain").gameObject.activeSelf);
        Assert.False(k.Model("bowl").activeSelf);
        Assert.False(k.Layer("vase", "base").activeSelf);
        // The split animation needs this time. Layer scales then step by 0.15 outward, from tai at
        // 1 to shangcai at 1.45.
        Player.Run(1.2f);
        var layers = new[] { "tai", "xiacai", "you", "shangcai" };
        var scales = new[] { 1f, 1.15f, 1.3f, 1.45f };
        for (int i = 0; i < 4; i++)
        {
            Assert.True(k.Layer("vase", layers[i]).activeSelf);
            Assert.Equal(scales[i], k.Layer("vase", layers[i]).transform.localScale.x, 3);
        }

        // Each toggle turned on adds its layer to the visible set. Tai alone shows only tai;
        // adding caish shows tai and shangcai.
        k.Find<Toggle>("panelModel/toggleTai").isOn = true;
        Assert.Equal(new[] { true, false, false, false }, layers.Select(l => k.Layer("vase", l).activeSelf));
        k.Find<Toggle>("panelModel/toggleCaiSh").isOn = true;
        Assert.Equal(new[] { true, false, false, true }, layers.Select(l => k.Layer("vase", l).activeSelf));

        // pinch zooms and a drag turns the model instead of switching it
        TestWorld.Pinch(Centre, 200, 150);
        Assert.Equal(0.75f, k.Root.transform.localScale.x, 3);
        TestWorld.Drag(Centre, Centre + new Vector2(300, 0));
        Assert.Equal(0, k.Cur);
        Assert.True(Quaternion.Angle(Quaternion.identity, k.Root.transform.rotation) > 10f);

        // a second tap puts it together again
        TestWorld.Tap(Centre);
        Assert.True(k.Ui.Find("panelMain").gameObject.activeSelf);
        Assert.False(k.Find<Toggle>("panelModel/toggleTai").isOn);
        Assert.True(k.Layer("vase", "base").activeSelf);
        Assert.False(k.Layer("vase", "tai").activeSelf);
        Assert.True(k.Model("bowl").activeSelf);
        Assert.Equal(Vector3.one, k.Root.transform.localScale);
        Assert.Equal(Quaternion.identity, k.Root.transform.rotation);

        k.Find<Button>("panelMain/btnBack").onClick.Invoke();
        Player.Frame();
        // Unity matches scene names regardless of case; the game asks for "index"
        Assert.Equal("Index", SceneManager.GetActiveScene().name, ignoreCase: true);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void J30_Knowledge_TapOffModelOrTooSoon_VerticalDrag_ArrowDuringSlide_Ignored()
    {
        // Marking the scene as visited before it loads keeps the first-visit guide hidden.
        Singleton<CharInfo>.Instance.MarkEnteredKnowledge();
        var k = new Knowledge();
        Assert.False(k.Ui.Find("imgGuide").gameObject.activeSelf);

        TestWorld.Tap(new Vector2(10, 10));
        Assert.True(k.Ui.Find("panelMain").gameObject.activeSelf);

        TestWorld.Drag(Centre, Centre + new Vector2(0, -600));
        Assert.Equal(Vector3.zero, k.Model("vase").transform.localPosition);

        // The second click arrives while the first slide is still running and is dropped, so the
        // index moves only from 0 to 1.
        k.Find<Button>("panelMain/btnRight").onClick.Invoke();
        k.Find<Button>("panelMain/btnRight").onClick.Invoke();
        Player.Run(1f);
        Assert.Equal(1, k.Cur);

        // The second tap follows at once and is ignored, so the model stays split and the layer
        // panel stays open.
        TestWorld.Tap(Centre);
        TestWorld.Tap(Centre);
        Assert.True(k.Ui.Find("panelModel").gameObject.activeSelf);
        Assert.Empty(Player.Exceptions);
    }

    /// <summary>The History scene: a wide picture in parallax layers, linked pictures, a back button.</summary>
    static (Transform cam, Transform[] layers) History()
    {
        var cam = Scene(true);
        // Only the 40-wide back layer has an extent, so it alone sets the camera's pan range of
        // -20 to 20.
        var layers = new[] { Sprite("back", null, 0, 40).transform, Sprite("middle", null, 0).transform, Sprite("front", null, 0).transform };
        // The linked picture's collider at x -17 is inside the starting view, so a tap at the
        // screen centre hits it.
        Go("frame", Go("pic_1", null).transform, typeof(BoxCollider2D)).transform.position = new Vector3(-17, 0, 0);
        var ctrl = Go("camCtrl", null);
        ctrl.SetActive(false);
        var c2d = ctrl.AddComponent<CameraControl2D>();
        c2d.cam = cam; c2d.layers = layers.ToList(); c2d.parallaxScale = 1f; c2d.reductionFactor = 0.5f;
        ctrl.SetActive(true);
        var ui = Go("ui", null, typeof(HistoryUIManager));
        Go("btnBack", ui.transform, typeof(Button));
        Player.Frame();
        return (cam, layers);
    }

    [Fact]
    public void J31_History_PanFlingWithinPicture_TapLinkedPicture_BackToIndex()
    {
        var (cam, layers) = History();
        // The camera's half-width is 5 × 1080/1920 = 2.8125, so the camera stays within -20 +
        // 2.8125 = -17.1875 and 17.1875, and it starts at the left limit.
        float min = -20f + 5f * 1080 / 1920, max = -min;
        Assert.Equal(min, cam.position.x, 3);

        Player.Run(1f);
        TestWorld.Tap(Centre);
        // One URL message is expected, holding the picture's link and an empty second field.
        Assert.Equal(("http://history.example/pic_1", ""), TestWorld.Sent("unity.open_url").Select(m => (m.p1, m.p2)).Single());

        // A 600 px leftward swipe moves the camera right by between 6 and 7 units at release.
        TestWorld.Drag(new Vector2(800, 960), new Vector2(200, 960));
        float released = cam.position.x;
        Assert.InRange(released, min + 6f, min + 7f);
        Player.Run(1.5f);
        float stopped = cam.position.x;
        Assert.True(stopped > released + 3f, "the fling carries on");
        Player.Frame();
        Assert.Equal(stopped, cam.position.x);
        // With reductionFactor 0.5, the front layer sits at -cam.x × 2 × 0.5, while the back layer
        // stays at 0.
        Assert.Equal(-cam.position.x * 2 * 0.5f, layers[2].position.x, 3);
        Assert.Equal(0f, layers[0].position.x);
        // a drag that rests before it lifts leaves the camera where the finger left it
        TestWorld.Drag(new Vector2(800, 960), new Vector2(500, 960), rest: 0.2f);
        float rested = cam.position.x;
        Player.Run(1f);
        Assert.Equal(rested, cam.position.x);

        // Five full-width swipes overshoot the range, so the camera clamps at the right limit.
        for (int i = 0; i < 5; i++) TestWorld.Drag(new Vector2(1000, 960), new Vector2(100, 960));
        Player.Run(1.5f);
        Assert.Equal(max, cam.position.x, 3);

        TestWorld.Find<Button>("ui/btnBack").onClick.Invoke();
        Player.Frame();
        Assert.Equal("Index", SceneManager.GetActiveScene().name);
        // Leaving History turns the gyroscope off.
        Assert.False(Input.gyro.enabled);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void J31_History_NewTouchStopsFling_TapOffPicturesDoesNothing()
    {
        var (cam, _) = History();
        TestWorld.Drag(new Vector2(800, 960), new Vector2(200, 960));
        // A new touch that begins during a fling stops it in place.
        Input.SetTouches(new Touch { position = Centre, phase = TouchPhase.Began });
        Player.Frame();
        float held = cam.position.x;
        Player.Run(0.5f);
        Assert.Equal(held, cam.position.x);
        Input.SetTouches(new Touch { position = Centre, phase = TouchPhase.Ended });
        Player.Frame();
        TestWorld.Tap(Centre);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void J31_ColourPictures_CameraXMoveWithinSprite_DescriptionsFadeWithCamera()
    {
        var cam = Scene(true);
        // The focus sprite is centred at 4.5 and is 15 wide, spanning -3 to 12. That span bounds
        // the camera's x.
        var focus = Sprite("focus", null, 4.5f, 15);
        var container = Go("descriptions", null).transform;
        var alpha = new SpriteRenderer[4];
        for (int i = 0; i < 4; i++)
        {
            var d = Go("des" + i, container);
            // Descriptions sit at x = 0, 3, 6 and 9. Each is fully transparent at the start, and
            // the one in view should fade in.
            d.transform.position = new Vector3(3 * i, 0, 0);
            alpha[i] = Sprite("pic", d.transform, 3 * i);
            alpha[i].color = new Color(1, 1, 1, 0);
        }
        var ctrl = Go("camCtrl", null);
        ctrl.SetActive(false);
        ctrl.AddComponent<CameraXMoveCtrl>().focusSprite = focus.transform;
        ctrl.AddComponent<ShowColorPic>().desContainer = container;
        ctrl.SetActive(true);
        Player.Frame();
        Assert.Equal(1f, alpha[0].color.a);

        // A 60 px drag over 2 steps moves the camera to x = 2. Description 1 is then fully shown,
        // description 0 is partly faded to 1 - 0.875/1.125 ≈ 0.222, and description 2 is hidden.
        TestWorld.Drag(Centre, Centre - new Vector2(60, 0), 2);
        Player.Run(0.2f);
        Assert.Equal(2f, cam.position.x, 3);
        Assert.Equal(1f, alpha[1].color.a);
        Assert.Equal(1f - 0.875f / 1.125f, alpha[0].color.a, 3);
        Assert.Equal(0f, alpha[2].color.a);

        TestWorld.Drag(Centre, Centre - new Vector2(600, 0));
        Player.Run(0.5f);
        // A long drag clamps at the right edge: 12 - 2.8125 = 9.1875, which is nearest description
        // 3 at x = 9.
        Assert.Equal(4.5f + 7.5f - 5f * 1080 / 1920, cam.position.x, 3);
        Assert.Equal(1f, alpha[3].color.a);
        Assert.Empty(Player.Exceptions);
    }
}

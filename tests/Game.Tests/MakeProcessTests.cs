using System.Collections.Generic;
using System.IO;
using System.Linq;
using dorlaTor;
using qhInput;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using zenvino.sd.com.zenvino;

public class MakeProcessTests : GameTest
{
    static GameObject Go(string name, Transform parent, params System.Type[] types)
    {
        var go = new GameObject(name, types);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    static Camera MainCamera(Vector3 at)
    {
        var cam = Go("Main Camera", null, typeof(Camera), typeof(CameraGyroController)).GetComponent<Camera>();
        cam.tag = "MainCamera";
        cam.transform.position = at;
        return cam;
    }

    /// <summary>The throwing wheel: Lapei with Smooth, the outer MeshMaker (with a touch area) and its MeshInner.</summary>
    static Lapei Wheel(Transform parent)
    {
        var root = Go("lapei", parent, typeof(Smooth));
        root.GetComponent<Smooth>().enmSmooth = Smooth.Method.Linear5;
        var outer = Go("lapeiOuter", root.transform, typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider), typeof(MeshMaker));
        var inner = Go("inner", outer.transform, typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshInner));
        var maker = outer.GetComponent<MeshMaker>();
        var touchArea = Go("touchArea", outer.transform, typeof(BoxCollider)).GetComponent<BoxCollider>();
        touchArea.center = new Vector3(0, 2.5f, 0);
        touchArea.size = new Vector3(8, 5, 0.01f);
        maker.mMakerCollider = touchArea;
        maker.mInner = inner.GetComponent<MeshInner>();
        var lapei = root.AddComponent<Lapei>();
        lapei.mOutter = maker;
        return lapei;
    }

    /// <summary>What the MakeProcess scene holds, wired as the scene would; objects by name in O.</summary>
    sealed class Scene
    {
        public readonly Dictionary<string, GameObject> O = new Dictionary<string, GameObject>();
        public Camera Cam;
        public MakeProcessSwitchControl Sw;
        public Lapei Lapei;
        public ColorMakeUIManager Ui;
        public ColorMakeUtil Util;
        public ColorMakePanelControl Panel;
        public BurnCurve Burn;
        public MeshMaker DecalOuter;

        GameObject Add(string name, string parent, params System.Type[] types)
        {
            var go = Go(name, parent == null ? null : O[parent].transform, types);
            O[name] = go;
            return go;
        }
        GameObject Ui_(string name, string parent, params System.Type[] types) { return Add(name, parent, types.Concat(new[] { typeof(RectTransform) }).ToArray()); }
        GameObject Btn(string name, string parent) { return Ui_(name, parent, typeof(Image), typeof(Button)); }
        public void Click(string name) { O[name].GetComponent<Button>().onClick.Invoke(); Player.Frame(); }
        static Material Mat(string name) { return new Material((Shader)null) { name = name }; }
        static Texture Tex(string name) { return Resources.Load<Texture2D>(name); }

        public Scene(bool firstVisit = false, System.Action before = null)
        {
            GamePlayer.FirstScene.Build();
            TestWorld.RunUntil(() => SceneManager.GetActiveScene().name != "Main", 10f);
            SceneManager.LoadScene("MakeProcess");
            Player.Frame();
            if (!firstVisit) { CharInfo.Instance.MarkEnteredMakeProcess(); CharInfo.Instance.MarkEnterBook(); }
            before?.Invoke();
            var roots = new[] { Add("config", null), Add("input", null), Add("Canvas", null, typeof(Canvas)), Add("scene3d", null) };
            foreach (var r in roots) r.SetActive(false);
            O["config"].AddComponent<ConfigManager>();
            O["input"].AddComponent<InputMgr>();
            Cam = MainCamera(new Vector3(0, 1.5f, -8));
            Cam.transform.SetParent(O["scene3d"].transform, true);

            // 3D: the wheel, the preset holder, the decorated model (hand-made and preset), the decal grid
            Add("lapeiMesh", "scene3d");
            Lapei = Wheel(O["lapeiMesh"].transform);
            O["lapei"] = Lapei.gameObject;
            Add("preModel", "lapeiMesh").SetActive(false);
            Add("lapeiTurntable", "lapeiMesh", typeof(MeshRenderer));
            Add("editMesh", "scene3d");
            Add("decalModel", "editMesh");
            var outer = Add("outer", "decalModel", typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider), typeof(MeshMaker));
            outer.layer = LayerMask.NameToLayer("Model");
            DecalOuter = outer.GetComponent<MeshMaker>();
            DecalOuter.mInner = Add("decalInner", "outer", typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshInner)).GetComponent<MeshInner>();
            Add("decalPreModel", "editMesh").SetActive(false);
            var preOuter = Go("outer", O["decalPreModel"].transform, typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider), typeof(ProModelMaker));
            preOuter.layer = outer.layer;
            Add("decalTurntable", "editMesh", typeof(MeshRenderer));
            Util = Add("decal", "scene3d", typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshTiledDecal), typeof(ColorMakeUtil)).GetComponent<ColorMakeUtil>();
            Util.meshDecal = Util.GetComponent<MeshTiledDecal>();
            Util.meshMaker = DecalOuter;
            Util.mOuter = outer;
            Util.mInner = O["decalInner"];
            Util.defaultBackTexture = Tex("default_back");
            Util.defaultBigTexture = Tex("default_big");
            Util.defaultNarrowTexture = Tex("default_narrow");
            Util.defaultWhiteTexture = Tex("white");
            Util.defaultTransparentTexture = Tex("transparent");
            Util.burnedBackTexture = Tex("burned_back");
            Util.defaultNarrowTexture2D = Resources.Load<Texture2D>("texture_test_with_alpha");
            Add("backMask", "scene3d");
            Add("lightLapei", "scene3d");
            Add("lightBurned", "scene3d");
            var shot = Add("screenShot", "scene3d").AddComponent<ScreenShot>();
            shot.screenShotCamera = Add("shotCamera", "screenShot", typeof(Camera));
            shot.screenShotCamera.GetComponent<Camera>().targetTexture = new RenderTexture(256, 256, 24);
            var backCam = Add("backUICamera", "scene3d", typeof(Camera)).GetComponent<Camera>();

            // UI: stage buttons, the decorating UI, the panels, the kiln, the book, the hints
            foreach (var b in new[] { "btnBack", "btnDraw", "btnLapeiBurn", "btnSetModel", "btnBook", "btnDecalBurn" }) Btn(b, "Canvas");
            Ui_("lapeiUI", "Canvas");
            Ui_("commonUI", "Canvas");
            Ui = Ui_("editUI", "Canvas").AddComponent<ColorMakeUIManager>();
            Btn("btnColor", "editUI");
            Btn("btnTexture", "editUI").AddComponent<MultiLangImage>().LangItemId = 70;
            Btn("btnBookDecal", "editUI");
            Ui_("money", "editUI");
            Ui.historyLightIcon = Enumerable.Range(0, 6).Select(i => Ui_("history" + i, "editUI")).ToArray();
            Ui_("panels", "Canvas");
            foreach (var p in new[] { "colorPanel", "narrowPanel", "bigPanel", "preModelPanel", "backPanel" }) Ui_(p, "panels");
            foreach (var (c, p) in new[] { ("colorContent", "colorPanel"), ("narrowContent", "narrowPanel"), ("narrowColorContent", "narrowPanel"), ("bigContent", "bigPanel"), ("modelContent", "preModelPanel") })
                Ui_(c, p, typeof(GridLayoutGroup));
            var item = Ui_("colorItem", null);
            Ui_("Text", "colorItem", typeof(Text));
            Btn("Button", "colorItem");
            Ui_("Image", "colorItem", typeof(Image));
            Ui_("BackImage", "colorItem", typeof(Image));
            Panel = O["panels"].AddComponent<ColorMakePanelControl>();
            Panel.photoAlbumSprite = Resources.Load<Texture2D>("album");
            Panel.colorItem = item;
            Panel.colorContent = O["colorContent"]; Panel.narrowTextureContent = O["narrowContent"]; Panel.narrowColorContent = O["narrowColorContent"];
            Panel.mainTextureContent = O["bigContent"]; Panel.modelContent = O["modelContent"];
            Panel.colorPanel = O["colorPanel"]; Panel.narrowTexturePanel = O["narrowPanel"]; Panel.mainTexturePanel = O["bigPanel"];
            Panel.preModelPanel = O["preModelPanel"]; Panel.backPanel = O["backPanel"]; Panel.lapeiUI = O["lapeiUI"];
            Panel.lapeiModel = O["lapei"]; Panel.preModel = O["preModel"];
            Panel.setModelButton = O["btnSetModel"]; Panel.bookButton = O["btnBook"];
            Ui.makeUtil = Util;
            Ui.setColorButton = O["btnColor"]; Ui.setTextureButton = O["btnTexture"]; Ui.bookButton = O["btnBookDecal"];
            Ui.bigTexturePanel = O["bigPanel"]; Ui.narrowTexturePanel = O["narrowPanel"]; Ui.moneyPanel = O["money"];
            Ui.lapeiUI = O["lapeiUI"]; Ui.commonUI = O["commonUI"];

            Burn = Ui_("burnUI", "Canvas").AddComponent<BurnCurve>();
            Ui_("pageBurn", "burnUI");
            Burn.txtBurnTimer = Ui_("timer", "pageBurn", typeof(Text)).GetComponent<Text>();
            Burn.tempBar = Ui_("tempBar", "pageBurn", typeof(Slider)).GetComponent<Slider>();
            Burn.countdown = Ui_("countdown", "pageBurn").transform;
            for (int i = 0; i < 3; i++) Ui_("count" + i, "countdown").SetActive(false);
            Btn("btnPilaohu", "pageBurn");
            foreach (var (page, btn) in new[] { ("pageSuccess", "btnFinish"), ("pageFail", "btnRetry"), ("pagePhoto", "btnPhoto") }) { Ui_(page, "burnUI"); Btn(btn, page); }
            Btn("btnDraw2", "pageSuccess").name = "btnDraw";
            Btn("hand", "burnUI");
            Burn.burnUI = O["pageBurn"]; Burn.finishUI = O["pageSuccess"]; Burn.failUI = O["pageFail"]; Burn.photoUI = O["pagePhoto"];
            Burn.handUI = O["hand"]; Burn.btnBack = O["btnBack"]; Burn.btnPilaohu = O["btnPilaohu"];
            Burn.burnBg = Add("burnBG", "scene3d");
            Burn.sfxAccident = Ui_("sfx", "burnUI").AddComponent<MultiLangSfx>();
            Burn.sfxAccident.LangItemId = 1;
            Burn.maker = Util;
            Burn.screenShot = shot;

            var book = Ui_("book", "Canvas", typeof(CanvasGroup));
            Ui_("box", "book");
            Ui_("bookPages", "box", typeof(BookPro), typeof(AutoFlip)).name = "book";
            O["bookPages"].GetComponent<BookPro>().EndFlippingPaper = 3;
            var bookBox = book.AddComponent<BookBox>();
            bookBox.canvasGrop = book.GetComponent<CanvasGroup>();
            bookBox.last = Btn("last", "book").GetComponent<Button>();
            bookBox.next = Btn("next", "book").GetComponent<Button>();
            foreach (var n in new[] { "imgRedPoint", "imgHand", "imgBookHand" }) Ui_(n, "Canvas").SetActive(false);

            Sw = O["scene3d"].AddComponent<MakeProcessSwitchControl>();
            Sw.mEditUI = O["editUI"]; Sw.mBurnUI = O["burnUI"]; Sw.mBurnBG = O["burnBG"]; Sw.mLapeiUI = O["lapeiUI"]; Sw.mCommonUI = O["commonUI"];
            Sw.mBackButton = O["btnBack"]; Sw.mLapeiDrawButton = O["btnDraw"]; Sw.mLapeiBurnButton = O["btnLapeiBurn"];
            Sw.mDecalBurnButton = O["btnDecalBurn"]; Sw.mBookButton = O["btnBook"];
            Sw.mEditMesh = O["editMesh"]; Sw.mLapeiMesh = O["lapeiMesh"];
            Sw.mLapeiTurntable = O["lapeiTurntable"].GetComponent<MeshRenderer>(); Sw.mDecalTurntable = O["decalTurntable"].GetComponent<MeshRenderer>();
            Sw.mDecalModelRender = outer.GetComponent<MeshRenderer>(); Sw.mDecalPreModelRender = preOuter.GetComponent<MeshRenderer>();
            Sw.mDecalInnerRender = O["decalInner"].GetComponent<MeshRenderer>();
            Sw.mCommonTurnTableMaterial = Mat("turntable"); Sw.mBurnTurnTableMaterial = Mat("turntable_burn"); Sw.mDecalTurnTableMaterial = Mat("turntable_decal");
            Sw.mDecalInnerMaterial = Mat("inner"); Sw.mBurnedInnerMaterial = Mat("inner_burned"); Sw.mBurnedMaterial = Mat("burned"); Sw.mCommonMaterial = Mat("common");
            Sw.mLapeiPreModel = O["preModel"]; Sw.mLapeiModel = O["lapei"]; Sw.mDecalPreModel = O["decalPreModel"]; Sw.mDecalModel = O["decalModel"];
            Sw.meshTiledDecal = Util.meshDecal; Sw.backMaskObject = O["backMask"]; Sw.backUICamera = backCam;
            Sw.colorMakeUIManager = Ui; Sw.makeUtil = Util; Sw.lightLapei = O["lightLapei"]; Sw.lightBurned = O["lightBurned"];
            Sw.book = book; Sw.imgRedPoint = O["imgRedPoint"]; Sw.imgHand = O["imgHand"]; Sw.imgBookHand = O["imgBookHand"];
            book.SetActive(false);
            O["burnUI"].SetActive(false);
            O["hand"].SetActive(false);
            foreach (var r in roots) r.SetActive(true);
            Player.Frame();
        }

        /// <summary>The message box shown last, and a press on its button i.</summary>
        public msgBox Box { get { return Object.FindObjectsOfType<msgBox>().LastOrDefault(); } }
        public void Press(int i) { Box.btnList[i].onClick.Invoke(); Player.Run(0.6f); }
        public string[] Texts(string content) { return O[content].GetComponentsInChildren<Text>(true).Select(t => t.text).ToArray(); }
        public Button Cell(string content, int i) { return O[content].transform.GetChild(i).Find("Button").GetComponent<Button>(); }
    }

    [Fact]
    public void J21_Throwing_DragsWidenNarrowRaiseAndSaveTheShape()
    {
        new GameObject("input").AddComponent<InputMgr>();
        var cam = MainCamera(new Vector3(0, 1.5f, -8));
        var lapei = Wheel(null);
        Player.Frame();
        var maker = lapei.mOutter;
        Assert.Equal(2f, maker.FloorHeight);
        Assert.All(maker.FloorRadius, r => Assert.Equal(1f, r));

        // right side of the pot, dragged outwards: the rings under the finger widen
        Vector2 right = cam.WorldToScreenPoint(new Vector3(0.9f, 1f, -0.5f));
        TestWorld.Drag(right, right + new Vector2(300, 0));
        int mid = maker.FloorRadius.ToList().IndexOf(maker.FloorRadius.Max());
        Assert.True(maker.FloorRadius[mid] > 1.1f, "widened " + maker.FloorRadius[mid]);
        Assert.InRange(mid, 9, 15);
        Assert.True(maker.FloorRadius[0] < maker.FloorRadius[mid] - 0.1f, "only the rings under the finger");
        Assert.Equal(maker.FloorRadius[mid], maker.mMeshFilter.mesh.vertices[mid * 31].x, 3);
        Assert.Equal(maker.FloorRadius[mid] - 0.135f, maker.mInner.GetComponent<MeshFilter>().mesh.vertices[mid * 31].x, 3);

        // the left side works mirrored: dragged leftwards it widens too
        Vector2 left = cam.WorldToScreenPoint(new Vector3(-0.9f, 1f, -0.5f));
        float before = maker.FloorRadius[mid];
        TestWorld.Drag(left, left - new Vector2(200, 0));
        Assert.True(maker.FloorRadius[mid] > before);

        // inwards on the right side narrows, never below the limit
        for (int i = 0; i < 8; i++) TestWorld.Drag(right, right - new Vector2(600, 0));
        Assert.Equal(Lapei.cMinRadius, maker.FloorRadius.Min(), 3);

        // an upward drag raises the target height; Update eases the pot toward it
        Vector2 low = cam.WorldToScreenPoint(new Vector3(0.5f, 0.2f, -1f)), high = cam.WorldToScreenPoint(new Vector3(0.5f, 1.9f, -1f));
        TestWorld.Drag(low, high);
        TestWorld.Drag(low, high);
        Player.Run(3f);
        Assert.True(maker.FloorHeight > 2.3f, "raised " + maker.FloorHeight);
        Assert.Equal(maker.FloorHeight, maker.mMeshFilter.mesh.vertices.Max(v => v.y), 3);
        float raised = maker.FloorHeight;
        TestWorld.Drag(high, low);
        Player.Run(1f);
        Assert.True(maker.FloorHeight < raised, "lowered " + maker.FloorHeight);

        lapei.SerializeOut();
        string file = Path.Combine(Application.persistentDataPath, "SimpleManualMesh", maker.Name + ".txt");
        var saved = JsonUtility.FromJson<SimpleManualMeshData>(File.ReadAllText(file));
        Assert.Equal(maker.FloorHeight, saved.mFloorHeight, 3);
        Assert.Equal(maker.FloorRadius[mid], saved.mFloorRadius[mid], 3);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void J22_PresetShapes_ListBuyWithGoldAfterConfirmLoadShape()
    {
        var s = new Scene();
        s.Click("btnSetModel");
        Assert.True(s.O["preModelPanel"].activeSelf);
        var cells = s.O["modelContent"].transform;
        Assert.Equal(5, cells.childCount);
        Assert.Equal("model_01", cells.GetChild(0).Find("Button").GetComponent<Image>().sprite.name);
        Assert.Equal(CF_Language_Text.GetLangStr(403, CharInfo.Instance.LangID), cells.GetChild(2).Find("Text").GetComponent<Text>().text);
        Assert.Equal(Color.red, cells.GetChild(2).Find("Text").GetComponent<Text>().color);

        // a free shape loads at once, in place of the wheel
        s.Cell("modelContent", 1).onClick.Invoke();
        Player.Frame();
        var maker = s.O["preModel"].GetComponentInChildren<ProModelMaker>();
        Assert.Equal(2, maker.modelID);
        Assert.False(s.O["lapei"].activeSelf);
        Assert.Equal("shape_02", maker.GetComponent<MeshFilter>().sharedMesh.name);

        // a locked one asks first, then takes the gold and unlocks (the shape loads when picked again)
        int gold = CharInfo.Instance.Gold;
        s.Cell("modelContent", 2).onClick.Invoke();
        Assert.Contains("300", s.Box.txtContent.text);
        s.Press(1);
        Assert.Equal(gold, CharInfo.Instance.Gold);
        s.Cell("modelContent", 2).onClick.Invoke();
        s.Press(0);
        Assert.Equal(gold - 300, CharInfo.Instance.Gold);
        Assert.True(CharInfo.Instance.IsModelBought(3));
        Assert.Equal(Color.black, cells.GetChild(2).Find("Text").GetComponent<Text>().color);
        s.Cell("modelContent", 2).onClick.Invoke();
        Player.Frame();
        Assert.Equal(3, s.O["preModel"].GetComponentInChildren<ProModelMaker>().modelID);
        Assert.Single(s.O["preModel"].GetComponentsInChildren<ProModelMaker>());

        // decorating then works on the preset shape
        s.Click("btnDraw");
        Assert.True(s.O["decalPreModel"].activeSelf);
        Assert.False(s.O["decalModel"].activeSelf);
        Assert.Equal("shape_03", s.Util.meshMaker.GetComponent<MeshFilter>().sharedMesh.name);
        string file = Path.Combine(Application.persistentDataPath, "SimpleManualMesh", s.Util.meshMaker.Name + ".txt");
        Assert.Equal(3, JsonUtility.FromJson<SimpleManualMeshData>(File.ReadAllText(file)).modelID);
        Assert.Empty(Player.Exceptions);
    }

    static Color Swatch(int i) { var t = Resources.Load<Texture2D>("texture_test_with_alpha"); return t.GetPixel(64 * i + 1, 1); }

    [Fact]
    public void J23_Decorating_GlazeStripesPictureAlbumUndoAndCoins()
    {
        var s = new Scene();
        s.Click("btnDraw");
        var mat = s.Util.GetComponent<MeshRenderer>().material;
        var info = CharInfo.Instance;
        int gold = info.Gold;

        // glaze: the colour panel lists the glazes; a pick sets the glaze texture and costs 5
        s.Click("btnColor");
        Assert.True(s.O["colorPanel"].activeSelf);
        Assert.Equal(12, s.O["colorContent"].transform.childCount);
        s.Cell("colorContent", 1).onClick.Invoke();
        Assert.Equal("glaze_white", mat.GetTexture("_BackTex").name);
        Assert.Equal(54, s.Util.GetCurrentColorID());
        Assert.Equal(gold - 5, info.Gold);

        // stripes: pick stripe 3 and the red colour, then tap the pot: that ring takes both, for 5
        s.Click("btnTexture");
        Assert.True(s.O["narrowPanel"].activeSelf);
        s.Cell("narrowContent", 2).onClick.Invoke();
        var stripes = s.O["narrowContent"].transform;
        Assert.Equal(new[] { false, false, true, false }, Enumerable.Range(0, 4).Select(i => stripes.GetChild(i).Find("BackImage").gameObject.activeSelf));
        s.Cell("narrowColorContent", 5).onClick.Invoke();
        Assert.Equal(Swatch(5), stripes.GetChild(2).Find("Image").GetComponent<Image>().color);
        Vector2 ring = s.Cam.WorldToScreenPoint(new Vector3(0, 1.05f, -1));
        TestWorld.Tap(ring);
        var decal = s.Util.GetComponent<MeshFilter>().mesh;
        Assert.Equal(Swatch(5), decal.colors[4 * 12]);
        Assert.Equal(new Vector2(0, 256 / 1024f), decal.uv2[4 * 12]);
        var rings = s.Util.GetCurrentTexedData().narrowTextures;
        Assert.Equal(3, rings[12].textureID);
        Assert.Equal(5, rings[12].colorID);
        Assert.Equal(gold - 10, info.Gold);
        TestWorld.Tap(ring);
        Assert.Equal(gold - 10, info.Gold);

        // a drag up the pot paints each ring group it crosses, 5 each
        TestWorld.Drag(s.Cam.WorldToScreenPoint(new Vector3(0, 0.1f, -1)), s.Cam.WorldToScreenPoint(new Vector3(0, 0.9f, -1)), 20);
        Assert.Equal(new[] { 0, 3, 6, 9 }, Enumerable.Range(0, 12).Where(i => rings[i].textureID == 3).ToArray());
        Assert.Equal(gold - 30, info.Gold);

        // main picture: the second press swaps to the picture panel; a picture costs 5, drags pan it, pinches zoom it
        s.Click("btnTexture");
        Player.Run(0.5f);
        Assert.True(s.O["bigPanel"].activeSelf);
        s.Cell("bigContent", 1).onClick.Invoke();
        Assert.Equal("picture_01", mat.GetTexture("_BigTex").name);
        Assert.Equal(gold - 35, info.Gold);
        Vector2 mid = s.Cam.WorldToScreenPoint(new Vector3(0, 1, -1));
        TestWorld.Drag(mid, mid + new Vector2(100, 0), 5);
        Assert.Equal(-0.2f, mat.GetFloat("_BigTex_Offset_X"), 3);
        TestWorld.Pinch(mid, 200, 400, 1);
        Assert.Equal(0.5f, mat.GetFloat("_BigTex_Scale"), 3);

        // the album photo becomes the picture, free
        string photo = Path.Combine(TestWorld.DataDir, "photo.png");
        File.WriteAllBytes(photo, new Texture2D(6, 3).EncodeToPNG());
        AndroidMessageCenter.SetChosenPhoto(photo);
        s.Cell("bigContent", 0).onClick.Invoke();
        Player.Run(0.2f);
        Assert.Single(TestWorld.Sent("unity.get_photo_album"));
        Assert.Equal(6, mat.GetTexture("_BigTex").width);
        Assert.Equal(-1, s.Util.GetCurrentTexedData().mainTexture.textureID);
        Assert.Equal(gold - 35, info.Gold);

        // undo: a swipe left on the history bar takes back the last step (the photo)
        int steps = s.Util.GetHistoryCount();
        Assert.True(s.Ui.historyLightIcon[steps].activeSelf);
        Vector2 bar = new Vector2(700, 100);
        TestWorld.Drag(bar, bar - new Vector2(500, 0));
        Assert.Equal(13, s.Util.GetCurrentTexedData().mainTexture.textureID);
        Assert.Equal("picture_01", mat.GetTexture("_BigTex").name);
        Assert.Equal(steps - 1, s.Util.GetHistoryCount());
        Assert.False(s.Ui.historyLightIcon[steps].activeSelf);

        // with no step left, the swipe asks before it clears the piece
        while (s.Util.GetHistoryCount() > 0) TestWorld.Drag(bar, bar - new Vector2(500, 0));
        TestWorld.Drag(bar, bar - new Vector2(500, 0));
        Assert.Equal(CF_Language_Text.GetLangStr(126, info.LangID), s.Box.txtContent.text);
        s.Press(0);
        Assert.Equal(0, s.Util.GetCurrentTexedData().glazeColorID);
        Assert.False(s.Util.HasTexture());
        Assert.Equal("default_back", mat.GetTexture("_BackTex").name);
        Assert.Empty(Player.Exceptions);
    }

    /// <summary>Decorated with the pink glaze (kiln change 44 at 100%), then into the kiln.</summary>
    static Scene ToKiln()
    {
        var s = new Scene();
        s.Click("btnDraw");
        s.Click("btnColor");
        s.Cell("colorContent", 11).onClick.Invoke();
        s.Click("btnDecalBurn");
        return s;
    }

    [Fact]
    public void J24_Kiln_CountdownMicrophoneBellowsSuccessKilnChange()
    {
        var s = ToKiln();
        var bar = s.Burn.tempBar;
        Assert.True(s.O["hand"].activeSelf);
        Assert.False(s.O["btnBack"].activeSelf);
        Assert.Single(TestWorld.Sent("microphone.start"));
        s.Click("hand");
        Assert.True(s.O["count2"].activeSelf);
        Player.Run(1.05f);
        Assert.True(s.O["count1"].activeSelf);
        s.Click("btnPilaohu");
        Player.Run(0.3f);
        Assert.Equal(300f, bar.value);

        // after the countdown the kiln cools by itself; the bellows add heat
        Player.Run(2f);
        Assert.True(s.O["timer"].activeSelf);
        float cooling = bar.value;
        Assert.InRange(cooling, 100f, 290f);
        s.Click("btnPilaohu");
        Player.Run(0.3f);
        Assert.InRange(bar.value, cooling + 35 - 40, cooling + 35);

        // blowing into the microphone heats it up to success
        AndroidMessageCenter.SetMicrophoneLevel(100);
        Assert.True(TestWorld.RunUntil(() => s.O["pageSuccess"].activeSelf, 6f));
        Assert.True(bar.value >= 950f);
        Assert.Single(TestWorld.Sent("microphone.stop"));
        Assert.True(s.O["btnBack"].activeSelf);
        var mat = s.Util.GetComponent<MeshRenderer>().material;
        Assert.Equal("kiln_44", mat.GetTexture("_YaobianTex").name);
        Assert.Equal(44, s.Util.GetCurrentTexedData().kilnChangeType);
        Assert.Equal("glaze_pink", mat.GetTexture("_BackTex").name);

        s.Click("btnFinish");
        Assert.True(s.O["pagePhoto"].activeSelf);
        Assert.Equal("burned", s.Sw.mDecalModelRender.sharedMaterial.name);
        Assert.True(s.O["lightBurned"].activeSelf);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void J25_Photo_SaleDataThumbnailAndSell2()
    {
        var s = ToKiln();
        s.Click("hand");
        AndroidMessageCenter.SetMicrophoneLevel(100);
        Assert.True(TestWorld.RunUntil(() => s.O["pageSuccess"].activeSelf, 10f));
        s.Click("btnFinish");
        s.Click("btnPhoto");
        Player.Frame();
        Assert.Equal("Sell2", SceneManager.GetActiveScene().name);

        var info = CharInfo.Instance;
        string name = s.DecalOuter.Name;
        Assert.Equal(new[] { name }, info.GetModelSoldNames);
        Assert.Equal(new[] { 1 }, info.SellModelStatus);
        Assert.Equal(new[] { (10 + 12 + 32) * 2 }, info.SoldModelMoney);
        Assert.Single(info.SoldModelTime);
        string dir = Application.persistentDataPath;
        Assert.True(File.Exists(Path.Combine(dir, "thumbnails", name + ".png")));
        Assert.True(File.Exists(Path.Combine(dir, "ScreenShot", name + ".png")));
        Assert.True(File.Exists(Path.Combine(dir, "SimpleManualMesh", name + ".txt")));
        var texed = JsonUtility.FromJson<TexedManualMeshData>(File.ReadAllText(Path.Combine(dir, "TexedManualMesh", name + ".txt")));
        Assert.Equal(64, texed.glazeColorID);
        Assert.Equal(44, texed.kilnChangeType);
        Assert.True(DisplaySellModel.enteredFromMakeProcess);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void J24_Kiln_ColdKilnFailsAndRetryStartsAgain()
    {
        var s = ToKiln();
        s.Click("hand");
        Assert.True(TestWorld.RunUntil(() => s.O["pageFail"].activeSelf, 6f));
        Assert.Equal(0f, s.Burn.tempBar.value);
        Assert.False(s.O["pageSuccess"].activeSelf);
        Assert.Null(s.Util.GetComponent<MeshRenderer>().material.GetTexture("_YaobianTex"));
        Assert.Single(TestWorld.Sent("microphone.stop"));

        s.Click("btnRetry");
        Assert.False(s.O["pageFail"].activeSelf);
        Assert.False(s.O["hand"].activeSelf);
        Assert.True(s.O["count2"].activeSelf);
        Assert.Equal(300f, s.Burn.tempBar.value);
        Assert.Equal(2, TestWorld.Sent("microphone.start").Count);
        AndroidMessageCenter.SetMicrophoneLevel(100);
        Assert.True(TestWorld.RunUntil(() => s.O["pageSuccess"].activeSelf, 10f));
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void J22_J23_NoGold_ShapeNotBought_DecoratingRefusedWithMessage()
    {
        var s = new Scene();
        var info = CharInfo.Instance;
        int gold = info.Gold;
        s.Click("btnSetModel");
        s.Cell("modelContent", 4).onClick.Invoke();
        s.Press(0);
        Assert.Equal(CF_Language_Text.GetLangStr(129, info.LangID), s.Box.txtContent.text);
        Assert.False(info.IsModelBought(5));
        Assert.Equal(gold, info.Gold);
        s.Cell("modelContent", 4).onClick.Invoke();
        Assert.Null(s.O["preModel"].GetComponentInChildren<ProModelMaker>());

        // decorating: a glaze over stripes asks first; with 3 coins left each charge is refused with a message
        s.Click("btnDraw");
        s.Click("btnTexture");
        s.Cell("narrowContent", 0).onClick.Invoke();
        TestWorld.Tap(s.Cam.WorldToScreenPoint(new Vector3(0, 1.05f, -1)));
        s.Click("btnColor");
        s.Cell("colorContent", 2).onClick.Invoke();
        Assert.Equal(CF_Language_Text.GetLangStr(131, info.LangID), s.Box.txtContent.text);
        s.Press(1);
        Assert.True(s.Util.HasTexture());
        info.IncGold(3 - info.Gold);
        s.Cell("colorContent", 2).onClick.Invoke();
        s.Press(0);
        Assert.Equal(CF_Language_Text.GetLangStr(268, info.LangID), s.Box.txtContent.text);
        Assert.Equal(3, info.Gold);
        Assert.Equal(55, s.Util.GetCurrentColorID());
        Assert.False(s.Util.HasTexture());
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void J26_Stages_HintsGyroDecalKilnBookBackAndSellDot()
    {
        var info = CharInfo.Instance;
        var s = new Scene(firstVisit: true, before: () => { info = CharInfo.Instance; info.AddSellModelStatus(); info.AddSoldModelTime(); });
        Assert.Equal(CF_Language_Text.GetLangStr(264, info.LangID), s.Box.txtContent.text);
        s.Press(0);
        Assert.True(s.O["imgBookHand"].activeSelf);
        Assert.True(s.O["imgHand"].activeSelf);
        Assert.True(s.O["imgRedPoint"].activeSelf);

        // the sell dot: a piece waiting (status 1) or done (status 2) past the sell time; not a fresh one
        info.ChangeSellModelStatus(0, 2);
        Player.Frame();
        Assert.True(s.O["imgRedPoint"].activeSelf);
        info.ChangeSoldModelTime(0, System.DateTime.Now.ToString("yyyyMMddHHmmss"));
        Player.Frame();
        Assert.False(s.O["imgRedPoint"].activeSelf);

        // throwing: the gyro turns the camera about the wheel and moves the back camera
        Assert.True(s.O["lapeiUI"].activeSelf && s.O["lapeiMesh"].activeSelf);
        Assert.False(s.O["editUI"].activeSelf || s.O["editMesh"].activeSelf);
        Assert.Equal("turntable", s.Sw.mLapeiTurntable.sharedMaterial.name);
        Input.gyro.attitude = Quaternion.Euler(10, 20, 0);
        Player.Frame();
        Assert.Equal(4f, s.Cam.transform.eulerAngles.x, 2);
        Assert.Equal(2f / 6, s.Sw.backUICamera.transform.position.x, 3);

        // to decorating: the thrown shape is saved and copied onto the decorated model; the gyro stops
        s.Click("btnDraw");
        Assert.True(s.O["editUI"].activeSelf && s.O["editMesh"].activeSelf && s.O["backPanel"].activeSelf);
        Assert.False(s.O["lapeiUI"].activeSelf || s.O["lapeiMesh"].activeSelf || s.O["imgBookHand"].activeSelf);
        Assert.False(Input.gyro.enabled);
        Assert.Equal(s.Lapei.mOutter.FloorRadius, s.DecalOuter.FloorRadius);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "SimpleManualMesh", s.DecalOuter.Name + ".txt")));

        // the book: first opening explains it; pages turn; a touch closes it
        s.Click("btnBookDecal");
        Assert.True(s.O["book"].activeSelf);
        Assert.Equal(CF_Language_Text.GetLangStr(265, info.LangID), s.Box.txtContent.text);
        s.Press(0);
        Assert.True(info.EverEnterBook);
        s.Click("next");
        Assert.Equal(1, s.O["bookPages"].GetComponent<BookPro>().currentPaper);
        Assert.True(s.O["last"].activeSelf);
        s.O["book"].GetComponent<BookBox>().OnPointerDown(new UnityEngine.EventSystems.PointerEventData(null));
        Player.Run(0.6f);
        Assert.False(s.O["book"].activeSelf);

        // to the kiln and back to decorating from its success page
        s.Click("btnDecalBurn");
        Assert.True(s.O["burnUI"].activeSelf);
        Assert.False(s.O["editUI"].activeSelf || s.O["commonUI"].activeSelf || s.O["btnBack"].activeSelf);
        Assert.Single(TestWorld.Sent("microphone.start"));
        s.Click("btnDraw2");
        Assert.True(s.O["editUI"].activeSelf && s.O["commonUI"].activeSelf);
        Assert.False(s.O["burnUI"].activeSelf);

        // back asks first: cancel stays, OK goes to Index
        s.Click("btnBack");
        Assert.Equal(CF_Language_Text.GetLangStr(132, info.LangID), s.Box.txtContent.text);
        s.Press(1);
        Assert.Equal("MakeProcess", SceneManager.GetActiveScene().name);
        s.Click("btnBack");
        s.Press(0);
        Assert.Equal("Index", SceneManager.GetActiveScene().name);
        Assert.Empty(Player.Exceptions);
    }
}

/*
 * Builds, in code, the objects of the MakeProcess scene, or of another scene given by name such as
 * Order, and wires them together. The game is booted first when no GameMain exists, and then the
 * requested scene is loaded. The config, input, Canvas and scene3d roots are created inactive and
 * filled with named objects, each recorded in O. Wire then sets the game components' public fields
 * by reflection from those names. Roots are switched on only at the very end, after the optional
 * more callback has added its parts and ExtraRoots, so each component wakes with its fields
 * already set. The members after the constructor drive the built scene: clicking buttons by name,
 * pressing message-box buttons, picking grid items and checking active flags.
 */
using System.Collections.Generic;
using System.Linq;
using dorlaTor;
using qhInput;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using zenvino.sd.com.zenvino;
using static TestWorld;

/// <summary>
/// What the MakeProcess scene holds (the Order scene holds the same parts), wired as the scene would; objects by name in O.
/// The game boots first unless it runs already (a later visit).
/// </summary>
public sealed class MakeScene
{
    /// <summary>
    /// Tags the camera MainCamera, so that Camera.main resolves to it. It is placed at the given
    /// world position.
    /// </summary>
    public static Camera MainCamera(Vector3 at)
    {
        var cam = Go("Main Camera", null, typeof(Camera), typeof(CameraGyroController)).GetComponent<Camera>();
        cam.tag = "MainCamera";
        cam.transform.position = at;
        return cam;
    }

    /// <summary>The throwing wheel: Lapei with Smooth, the outer MeshMaker (with a touch area) and its MeshInner.</summary>
    public static Lapei Wheel(Transform parent)
    {
        var root = Go("lapei", parent, typeof(Smooth));
        root.GetComponent<Smooth>().enmSmooth = Smooth.Method.Linear5;
        var outer = Go("lapeiOuter", root.transform, typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider), typeof(MeshMaker));
        var inner = Go("inner", outer.transform, typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshInner));
        var maker = outer.GetComponent<MeshMaker>();
        var touchArea = Go("touchArea", outer.transform, typeof(BoxCollider)).GetComponent<BoxCollider>();
        // The box is local to lapeiOuter. It is 8 wide and 5 high, and its centre at y 2.5 makes
        // it span y 0 to 5 above the outer mesh. Its 0.01 depth makes it a thin plane.
        touchArea.center = new Vector3(0, 2.5f, 0);
        touchArea.size = new Vector3(8, 5, 0.01f);
        maker.mMakerCollider = touchArea;
        maker.mInner = inner.GetComponent<MeshInner>();
        // Lapei is added to the root only after the outer maker, its inner and its touch area
        // exist. Its mOutter is then pointed at that maker.
        var lapei = root.AddComponent<Lapei>();
        lapei.mOutter = maker;
        return lapei;
    }

    /// <summary>
    /// Keys are the names passed to Add, which need not match the object's name in the scene:
    /// preOuter, btnDraw2 and bookPages are renamed after creation. Entries can also be set
    /// directly, as with lapei here and lapeiOuter in OrderTests.
    /// </summary>
    public readonly Dictionary<string, GameObject> O = new Dictionary<string, GameObject>();
    public Camera Cam;
    public MakeProcessSwitchControl Sw;
    public Lapei Lapei;
    public ColorMakeUIManager Ui;
    public ColorMakeUtil Util;
    public BurnCurve Burn;
    public MeshMaker DecalOuter;
    /// <summary>Roots that more adds (inactive), activated after the others.</summary>
    public readonly List<GameObject> ExtraRoots = new List<GameObject>();

    /// <summary>
    /// The parent is looked up in O, so it must have been added earlier under that exact key, or a
    /// KeyNotFoundException is thrown. A null parent makes a root object. Adding a name a second
    /// time replaces the earlier entry in O.
    /// </summary>
    public GameObject Add(string name, string parent, params System.Type[] types)
    {
        var go = Go(name, parent == null ? null : O[parent].transform, types);
        return O[name] = go;
    }
    /// <summary>
    /// Puts RectTransform at the front of the type list, so every UI object gets one before its
    /// other components.
    /// </summary>
    public GameObject Ui_(string name, string parent, params System.Type[] types) { return Add(name, parent, types.Prepend(typeof(RectTransform)).ToArray()); }
    public GameObject Btn(string name, string parent) { return Ui_(name, parent, typeof(Image), typeof(Button)); }

    /// <summary>Serialized fields as "field=object" ("field" alone: the object of that name): the object, its transform or its component.</summary>
    public void Wire(Component c, string pairs)
    {
        // Each space-separated pair is split on '='. The field is taken from the first part and
        // the object from the last part, so a bare word uses the same name for both. For example,
        // tempBar sets field tempBar from O["tempBar"], while burnUI=pageBurn sets field burnUI
        // from O["pageBurn"].
        foreach (var kv in pairs.Split(' ').Select(p => p.Split('=')))
        {
            // GetField with no binding flags only finds public fields. A misspelt field name gives
            // null here, and SetValue then throws.
            var f = c.GetType().GetField(kv[0]);
            var go = O[kv.Last()];
            // A GameObject field gets the object itself and a Transform field gets its transform.
            // Any other type gets GetComponent of the field's type, which is null when the object
            // lacks that component. For example, colorMakeUIManager=editUI receives the
            // ColorMakeUIManager that was added to editUI.
            f.SetValue(c, f.FieldType == typeof(GameObject) ? go : f.FieldType == typeof(Transform) ? go.transform : (object)go.GetComponent(f.FieldType));
        }
    }

    /// <summary>
    /// before runs after the scene has loaded and the visit flags are set, but before any object is
    /// built. more runs after everything is built, while the roots are still inactive.
    /// </summary>
    public MakeScene(bool firstVisit = false, System.Action before = null, string scene = "MakeProcess", System.Action<MakeScene> more = null)
    {
        // A later visit in the same run finds GameMain already present and skips the boot.
        if (Object.FindObjectOfType<GameMain>() == null)
        {
            GamePlayer.FirstScene.Build();
            // Waits, for at most 10 seconds, until the active scene is no longer Main. Only then
            // is the requested scene loaded on top.
            TestWorld.RunUntil(() => SceneManager.GetActiveScene().name != "Main", 10f);
        }
        SceneManager.LoadScene(scene);
        Player.Frame();
        // Unless firstVisit is true, both entered flags are set, so the scene is treated as a
        // later visit.
        if (!firstVisit) { CharInfo.Instance.MarkEnteredMakeProcess(); CharInfo.Instance.MarkEnterBook(); }
        before?.Invoke();
        var roots = new[] { Add("config", null), Add("input", null), Add("Canvas", null, typeof(Canvas)), Add("scene3d", null) };
        // Keeping the roots inactive defers every component's start-up until the Wire calls below
        // have filled its fields.
        foreach (var r in roots) r.SetActive(false);
        O["config"].AddComponent<ConfigManager>();
        O["input"].AddComponent<InputMgr>();
        Cam = MainCamera(new Vector3(0, 1.5f, -8));
        // Passing true keeps the camera's world position at (0, 1.5, -8) while it moves under
        // scene3d.
        Cam.transform.SetParent(O["scene3d"].transform, true);

        // 3D: the wheel, the preset holder, the decorated model (hand-made and preset), the decal grid
        Add("lapeiMesh", "scene3d");
        Lapei = Wheel(O["lapeiMesh"].transform);
        O["lapei"] = Lapei.gameObject;
        Add("preModel", "lapeiMesh").SetActive(false);
        Add("editMesh", "scene3d");
        Add("decalModel", "editMesh");
        var outer = Add("outer", "decalModel", typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider), typeof(MeshMaker));
        DecalOuter = outer.GetComponent<MeshMaker>();
        DecalOuter.mInner = Add("decalInner", "outer", typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshInner)).GetComponent<MeshInner>();
        Add("decalPreModel", "editMesh").SetActive(false);
        // The preset model's outer is renamed outer, the same name as the hand-made one, but it
        // stays under the key preOuter in O. Both outers then go on the Model layer.
        Add("preOuter", "decalPreModel", typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider), typeof(ProModelMaker)).name = "outer";
        outer.layer = O["preOuter"].layer = LayerMask.NameToLayer("Model");
        foreach (var (n, p) in new[] { ("lapeiTurntable", "lapeiMesh"), ("decalTurntable", "editMesh") }) Add(n, p, typeof(MeshRenderer));
        foreach (var n in new[] { "backMask", "lightLapei", "lightBurned", "burnBG", "backUICamera", "screenShot" }) Add(n, "scene3d");
        Util = Add("decal", "scene3d", typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshTiledDecal), typeof(ColorMakeUtil)).GetComponent<ColorMakeUtil>();
        Wire(Util, "meshDecal=decal meshMaker=outer mOuter=outer mInner=decalInner");
        // Each texture is loaded from Resources under the same name as its field. A missing
        // resource leaves that field null.
        foreach (var f in "defaultBackTexture defaultBigTexture defaultNarrowTexture defaultWhiteTexture defaultTransparentTexture burnedBackTexture".Split(' '))
            typeof(ColorMakeUtil).GetField(f).SetValue(Util, Resources.Load<Texture2D>(f));
        Util.defaultNarrowTexture2D = Resources.Load<Texture2D>("texture_test_with_alpha");
        O["backUICamera"].AddComponent<Camera>();
        var shot = O["screenShot"].AddComponent<ScreenShot>();
        shot.screenShotCamera = Add("shotCamera", "screenShot", typeof(Camera));
        // The screenshot camera renders into a 256 by 256 RenderTexture with a 24-bit depth
        // buffer.
        shot.screenShotCamera.GetComponent<Camera>().targetTexture = new RenderTexture(256, 256, 24);

        // UI: stage buttons, the decorating UI, the panels, the kiln, the book, the hints
        foreach (var b in new[] { "btnBack", "btnDraw", "btnLapeiBurn", "btnSetModel", "btnBook", "btnDecalBurn" }) Btn(b, "Canvas");
        Ui_("lapeiUI", "Canvas");
        Ui_("commonUI", "Canvas");
        Ui = Ui_("editUI", "Canvas").AddComponent<ColorMakeUIManager>();
        foreach (var b in new[] { "btnColor", "btnTexture", "btnBookDecal" }) Btn(b, "editUI");
        O["btnTexture"].AddComponent<MultiLangImage>().LangItemId = 70;
        Ui_("money", "editUI");
        // Makes six icons, history0 to history5, directly under editUI.
        Ui.historyLightIcon = Enumerable.Range(0, 6).Select(i => Ui_("history" + i, "editUI")).ToArray();
        Ui_("panels", "Canvas");
        foreach (var p in new[] { "colorPanel", "narrowTexturePanel", "mainTexturePanel", "preModelPanel", "backPanel" }) Ui_(p, "panels");
        foreach (var (c, p) in new[] { ("colorContent", "colorPanel"), ("narrowTextureContent", "narrowTexturePanel"), ("narrowColorContent", "narrowTexturePanel"), ("mainTextureContent", "mainTexturePanel"), ("modelContent", "preModelPanel") })
            Ui_(c, p, typeof(GridLayoutGroup));
        // The colorItem template has no parent and is not under any root, so it stays active. Pick
        // later finds a child named Button in each grid entry. O["Text"], O["Button"], O["Image"]
        // and O["BackImage"] refer to this template's parts.
        Ui_("colorItem", null);
        foreach (var n in new[] { "Text", "Button", "Image", "BackImage" }) Ui_(n, "colorItem", n == "Text" ? typeof(Text) : typeof(Image));
        O["Button"].AddComponent<Button>();
        var panel = O["panels"].AddComponent<ColorMakePanelControl>();
        panel.photoAlbumSprite = Resources.Load<Texture2D>("album");
        Wire(panel, "colorItem colorContent narrowTextureContent narrowColorContent mainTextureContent "
            + "modelContent colorPanel narrowTexturePanel mainTexturePanel preModelPanel backPanel "
            + "lapeiUI lapeiModel=lapei preModel setModelButton=btnSetModel bookButton=btnBook");
        Wire(Ui, "makeUtil=decal setColorButton=btnColor setTextureButton=btnTexture bookButton=btnBookDecal bigTexturePanel=mainTexturePanel narrowTexturePanel "
            + "moneyPanel=money lapeiUI commonUI");

        Burn = Ui_("burnUI", "Canvas").AddComponent<BurnCurve>();
        Ui_("pageBurn", "burnUI");
        Ui_("timer", "pageBurn", typeof(Text));
        Ui_("tempBar", "pageBurn", typeof(Slider));
        Ui_("countdown", "pageBurn");
        for (int i = 0; i < 3; i++) Ui_("count" + i, "countdown").SetActive(false);
        Btn("btnPilaohu", "pageBurn");
        foreach (var (page, btn) in new[] { ("pageSuccess", "btnFinish"), ("pageFail", "btnRetry"), ("pagePhoto", "btnPhoto") }) { Ui_(page, "burnUI"); Btn(btn, page); }
        // Keyed btnDraw2 so that O["btnDraw"] keeps the stage button. In the scene, however, this
        // object is named btnDraw.
        Btn("btnDraw2", "pageSuccess").name = "btnDraw";
        Btn("hand", "burnUI").SetActive(false);
        Ui_("sfx", "burnUI").AddComponent<MultiLangSfx>().LangItemId = 1;
        Wire(Burn, "txtBurnTimer=timer tempBar countdown burnUI=pageBurn finishUI=pageSuccess failUI=pageFail photoUI=pagePhoto handUI=hand "
            + "btnBack btnPilaohu burnBg=burnBG sfxAccident=sfx maker=decal screenShot");

        var book = Ui_("book", "Canvas", typeof(CanvasGroup));
        Ui_("box", "book");
        // Renamed book in the scene, while O["book"] remains the CanvasGroup object. That object
        // is what BookBox's canvasGrop and the switch control's book field receive.
        Ui_("bookPages", "box", typeof(BookPro), typeof(AutoFlip)).name = "book";
        O["bookPages"].GetComponent<BookPro>().EndFlippingPaper = 3;
        foreach (var b in new[] { "last", "next" }) Btn(b, "book");
        Wire(book.AddComponent<BookBox>(), "canvasGrop=book last next");
        foreach (var n in new[] { "imgRedPoint", "imgHand", "imgBookHand" }) Ui_(n, "Canvas").SetActive(false);

        Sw = O["scene3d"].AddComponent<MakeProcessSwitchControl>();
        Wire(Sw, "mEditUI=editUI mBurnUI=burnUI mBurnBG=burnBG mLapeiUI=lapeiUI mCommonUI=commonUI mBackButton=btnBack mLapeiDrawButton=btnDraw "
            + "mLapeiBurnButton=btnLapeiBurn mDecalBurnButton=btnDecalBurn mBookButton=btnBook mEditMesh=editMesh mLapeiMesh=lapeiMesh "
            + "mLapeiTurntable=lapeiTurntable mDecalTurntable=decalTurntable mDecalModelRender=outer mDecalPreModelRender=preOuter mDecalInnerRender=decalInner "
            + "mLapeiPreModel=preModel mLapeiModel=lapei mDecalPreModel=decalPreModel mDecalModel=decalModel meshTiledDecal=decal backMaskObject=backMask "
            + "backUICamera colorMakeUIManager=editUI makeUtil=decal lightLapei lightBurned book "
            + "imgRedPoint imgHand imgBookHand");
        // Each of the seven materials has a null shader and is named after its field.
        foreach (var f in "mCommonTurnTableMaterial mBurnTurnTableMaterial mDecalTurnTableMaterial mDecalInnerMaterial mBurnedInnerMaterial mBurnedMaterial mCommonMaterial".Split(' '))
            typeof(MakeProcessSwitchControl).GetField(f).SetValue(Sw, new Material((Shader)null) { name = f });
        // book and burnUI are switched off before activation. They stay hidden when their roots
        // come on.
        book.SetActive(false);
        O["burnUI"].SetActive(false);
        more?.Invoke(this);
        // The scene's own roots are activated first, then the ones more added, in list order.
        foreach (var r in roots.Concat(ExtraRoots)) r.SetActive(true);
        Player.Frame();
    }

    /// <summary>
    /// onClick.Invoke runs the listeners even when the button is not interactable. Checks of
    /// interactable therefore need Enabled or an equivalent.
    /// </summary>
    public void Click(string name) { O[name].GetComponent<Button>().onClick.Invoke(); Player.Frame(); }
    /// <summary>The message box shown last, and a press on its button i.</summary>
    public msgBox Box { get { return Object.FindObjectsOfType<msgBox>().LastOrDefault(); } }
    /// <summary>
    /// Waits 0.6 seconds after the click. PartsTests expects a msgBox to be gone within that time.
    /// </summary>
    public void Press(int i) { Box.btnList[i].onClick.Invoke(); Player.Run(0.6f); }
    /// <summary>
    /// Grid entries are addressed by child index, so i counts from 0 in the order the panel created
    /// them.
    /// </summary>
    public void Pick(string content, int i) { O[content].transform.GetChild(i).Find("Button").GetComponent<Button>().onClick.Invoke(); }
    /// <summary>
    /// Uses activeSelf, so an object under an inactive parent still counts as on.
    /// </summary>
    public bool On(params string[] names) { return names.All(n => O[n].activeSelf); }
    public bool Off(params string[] names) { return names.All(n => !O[n].activeSelf); }
    public string Shows { get { return Box.txtContent.text; } }
    public Material Mat { get { return Util.GetComponent<MeshRenderer>().material; } }
    /// <summary>
    /// Sets the microphone level to 100 and fails unless pageSuccess shows within 10 seconds.
    /// </summary>
    public void Fire() { AndroidMessageCenter.SetMicrophoneLevel(100); Assert.True(TestWorld.RunUntil(() => On("pageSuccess"), 10f)); }
}

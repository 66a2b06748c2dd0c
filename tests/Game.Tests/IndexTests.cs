/*
 * Builds the Index scene and its sub-pages object by object and checks the main menu, the
 * settings, the order badge, the display shelf, the feedback page and the personal page against
 * TestWorld's fake server. Obj finds or creates objects along a slash path, so Click and the
 * pages' fields reach buttons by the same names. Page creates a ConfigManager and an inactive
 * Canvas, and Show activates that canvas only after every field is wired. SavePiece writes a
 * finished order piece to the save and to disk the way the shelf reads it. Tests that check stored
 * state let a frame pass, call TestWorld.Restart and build the scene again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using dorlaTor;
using Models;
using qhInput;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using zenvino.sd.com.zenvino;
using Object = UnityEngine.Object;
using static TestWorld;

public class IndexTests : GameTest
{
    /// <summary>The object at path below parent, made (with the given components) where missing.</summary>
    static GameObject Obj(GameObject parent, string path, params Type[] types)
    {
        // Each path segment is looked up under the current transform and created if it is missing,
        // so a repeated path reuses its objects: Btn(panel, "feedback/btnBack") creates "feedback"
        // and then "btnBack" inside it.
        Transform t = parent.transform;
        foreach (var name in path.Split('/'))
        {
            var next = t.Find(name);
            if (next == null)
            {
                next = new GameObject(name).transform;
                // Passing false keeps the new child at its parent's origin.
                next.SetParent(t, false);
            }
            t = next;
        }
        // Components are added in the order given, on every call, including calls for objects that
        // already existed.
        foreach (var type in types) t.gameObject.AddComponent(type);
        return t.gameObject;
    }

    /// <summary>
    /// Adds a T at the path and returns the first T found there.
    /// </summary>
    static T C<T>(GameObject parent, string path) where T : Component { return Obj(parent, path, typeof(T)).GetComponent<T>(); }
    static GameObject Btn(GameObject parent, string path) { return Obj(parent, path, typeof(Image), typeof(Button)); }
    static GameObject Hidden(GameObject go) { go.SetActive(false); return go; }
    /// <summary>
    /// A path missing below parent makes Find return null and this line throw.
    /// </summary>
    static void Click(GameObject parent, string path) { Press(parent.transform.Find(path).gameObject); }
    static MultiLangText Label(GameObject parent, string path) { return Obj(parent, path, typeof(Text), typeof(MultiLangText)).GetComponent<MultiLangText>(); }
    static string Shown(MultiLangText t) { return t.GetComponent<Text>().text; }
    /// <summary>
    /// The texts of every Toast currently in the scene.
    /// </summary>
    static List<string> Toasts() { return Object.FindObjectsOfType<Toast>().Select(t => t.content.text).ToList(); }
    static CharInfo Char { get { return Singleton<CharInfo>.Instance; } }

    /// <summary>Config tables and a Canvas, inactive until Show, holding the page named name.</summary>
    static GameObject Page(string name)
    {
        // Each page gets its own ConfigManager, alongside a canvas that stays inactive until Show.
        new GameObject("ConfigManager").AddComponent<ConfigManager>();
        var canvas = new GameObject("Canvas", typeof(Canvas));
        canvas.SetActive(false);
        return Obj(canvas, name);
    }

    static void Show(Component page)
    {
        // Activates the page's topmost ancestor, the whole canvas, then runs a frame so the
        // components wake and start.
        page.transform.root.gameObject.SetActive(true);
        Player.Frame();
    }

    /// <summary>The Index scene: camera, input, menu, settings pages, display panel and the shelf loader.</summary>
    static IndexUIManager BuildIndex()
    {
        // An orthographic camera of size 5 at z −10, onto which TestWorld's screen taps are
        // projected.
        var cam = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = 5;
        cam.transform.position = new Vector3(0, 1, -10);
        new GameObject("InputMgr").AddComponent<InputMgr>();
        var ui = Page("IndexUI").AddComponent<IndexUIManager>();
        var canvas = ui.transform.parent.gameObject;
        var main = ui.panelMain = Obj(canvas, "panelMain");
        // btnOrder carries a MultiLangImage whose LangItemId the order-badge test reads.
        ui.btnOrder = Obj(main, "btnOrder", typeof(Image), typeof(Button), typeof(MultiLangImage));
        ui.btnOrder.AddComponent<UIbtnOrder>().imgRedSign = Hidden(Obj(ui.btnOrder, "imgRedSign"));
        ui.btnCustomized = Btn(main, "btnCustomized");
        ui.textLanguage = Obj(main, "txtLanguage", typeof(Text), typeof(Button)).GetComponent<Text>();
        ui.menu = Obj(main, "Menu", typeof(RectTransform));
        // Buttons are created at the paths that Click later uses, such as "Menu/Entry/btnMake".
        foreach (var b in new[] { "btnSetting", "Money/btnSell", "Entry/btnMake", "Entry/btnTech", "Entry/btnKnowledge", "Entry/btnHistory", "Entry/btnWorkshop" })
            Btn(ui.menu, b);
        ui.textPanelMainMoney = C<Text>(ui.menu, "Money/textMoney");
        ui.imgRedPoint = Hidden(Obj(ui.menu, "Money/imgRedPoint"));
        // Both guiding hands start hidden; the first-run test expects the scene to show one of
        // them.
        ui.imgHandForMakeProcess = Hidden(Obj(ui.menu, "Entry/btnMake/imgHand"));
        ui.imgHandForWorkshop = Hidden(Obj(ui.menu, "Entry/btnWorkshop/imgHand"));
        ui.pageBeifBg = Obj(canvas, "pageBeifBg", typeof(Image));
        ui.panelSetting = Obj(canvas, "panelSetting");
        ui.pageSettingMain = Obj(ui.panelSetting, "main");
        foreach (var b in new[] { "btnBack", "btnShare", "btnLang", "btnMute/On", "btnMute/Off", "btnFeedback", "btnRating", "btnAbout" })
            Btn(ui.pageSettingMain, b);
        ui.pageSettingLangSelect = Obj(ui.panelSetting, "lang");
        Btn(ui.pageSettingLangSelect, "btnBack");
        // Child order matters: Mark(i) in the settings test takes the i-th child, so
        // ChineseSimplified is 0 and Portuguese is 4.
        foreach (var l in "ChineseSimplified ChineseTraditional Japanese English Portuguese French".Split(' '))
            Btn(ui.pageSettingLangSelect, "langs/btn" + l);
        // The feedback and about pages are the parents of their back buttons.
        ui.pageSettingFeedback = Btn(ui.panelSetting, "feedback/btnBack").transform.parent.gameObject;
        ui.pageSettingAbout = Btn(ui.panelSetting, "about/btnBack").transform.parent.gameObject;
        ui.pageCustomized = Hidden(Obj(canvas, "pageCustomized"));

        var panel = ui.panelDisplayModel = Obj(canvas, "panelDisplayModel", typeof(AudioSource));
        var d = panel.AddComponent<DisplayUIManager>();
        Btn(panel, "btnBack");
        d.pageBrief = Obj(panel, "pageBrief");
        d.btnShowDetail = Btn(d.pageBrief, "btnShowDetail");
        d.textBriefTitle = Label(d.pageBrief, "title");
        d.pageDetail = Obj(panel, "pageDetail", typeof(RectTransform));
        foreach (var b in new[] { "btnSeeMore", "btnHideDetail" }) Btn(d.pageDetail, b);
        d.textDetailTitle = Label(d.pageDetail, "title");
        d.textDetailSubtitle = Label(d.pageDetail, "subtitle");
        d.textDetailContent = Label(d.pageDetail, "content");
        d.pageBriefBg = Obj(panel, "pageBriefBg", typeof(Image));
        // The display panel's order page is the same object as the Customized page.
        d.pageOrder = ui.pageCustomized;
        d.btnOrder = Btn(panel, "btnOrder");
        d.btnRemove = Btn(panel, "btnRemove");
        d.btnShare = Btn(panel, "btnShare");
        // IndexMain sits outside the canvas and is what loads the shelf, so it is awake as soon as
        // the scene is.
        new GameObject("IndexMain").AddComponent<IndexMain>();
        Show(ui);
        return ui;
    }

    /// <summary>A finished order piece as the Order scene leaves it: order lists, mesh files, thumbnail.</summary>
    static void SavePiece(string name, int color, int shape, int stars)
    {
        // Serialization setup runs before the mesh files are written.
        SerializeConfig.Init();
        // 12 floors take 13 radii (floors + 1); with 20 divisions per ring, the shelf test expects
        // (12 + 1) × (20 + 1) = 273 vertices on the outer mesh.
        int floors = 12;
        SimpleManualMeshData.SerializeOut(new SimpleManualMeshData
        {
            mName = name, mFloorCnt = floors, mFloorHeight = 2f, mCyclotomicCnt = 20,
            mFloorRadius = Enumerable.Repeat(1f, floors + 1).ToArray()
        });
        // One texture entry per floor.
        TexedManualMeshData.SerializeOut(new TexedManualMeshData { mName = name, glazeColorID = color, narrowTextures = new TextureDrawData[floors] });
        // A 32×32 thumbnail saved under the piece's name; sharing uploads this file, and deleting
        // it makes a share fail.
        ScreenShot.SaveRenderTextureToPNG(new RenderTexture(32, 32, 24), qhConsts.Path.ModelShotPath, name);
        // The four order lists are parallel: the same index in each describes one piece.
        Char.AddOrderModel(name);
        Char.AddOrderColorID(color);
        Char.AddOrderShapeID(shape);
        Char.AddOrderStars(stars);
    }

    /// <summary>
    /// The shelf singleton that holds the loaded pieces.
    /// </summary>
    static DisplayModelInfo Shelf() { return Singleton<DisplayModelInfo>.Instance; }
    /// <summary>
    /// Latest is saved second and is expected to come first on the shelf.
    /// </summary>
    const string First = "mesh_2024-03-15-10-00-00", Latest = "mesh_2024-04-01-09-30-00";

    /// <summary>Two finished pieces, then the Index scene once the shelf has loaded.</summary>
    static IndexUIManager BuildWithShelf()
    {
        SavePiece(First, 56, 3, 5);
        SavePiece(Latest, 60, 7, 4);
        var ui = BuildIndex();
        // Waits up to 3 s for the shelf prefab; the 0.6 s that follow let the pieces settle before
        // any tap.
        Assert.True(TestWorld.RunUntil(() => IndexMain.modelsPrefab != null, 3f));
        Player.Run(0.6f);
        return ui;
    }

    /// <summary>
    /// The screen point at which taps, drags and pinches on the shelf piece are made.
    /// </summary>
    static readonly Vector2 Centre = new Vector2(540, 960);

    // ---------------------------------------------------------------- J13 main menu

    [Fact]
    public void J13_MainMenu_EachButtonLoadsItsSceneAndLogsIt()
    {
        var server = TestWorld.Server;
        // Each entry is (button path, expected scene, expected statistics event), where null means
        // no event is expected.
        var buttons = new[] {
            ("btnOrder", "Order", null), ("Menu/Money/btnSell", "Sell2", null),
            ("Menu/Entry/btnMake", "MakeProcess", "enter_make"), ("Menu/Entry/btnTech", "MakeProcess2", "enter_tech"),
            ("Menu/Entry/btnKnowledge", "Knowledge", "enter_know"), ("Menu/Entry/btnHistory", "History", "enter_history"),
            ("Menu/Entry/btnWorkshop", "WorkShop", "enter_shop") };
        foreach (var (path, scene, log) in buttons)
        {
            // Every click leaves the Index scene, so each button gets a freshly built scene.
            var ui = BuildIndex();
            Click(ui.panelMain, path);
            Player.Frame();
            Assert.Equal(scene, SceneManager.GetActiveScene().name);
            // The entry event is expected in the unity.statistics messages sent to the native
            // side.
            if (log != null) Assert.Contains(log, TestWorld.Sent("unity.statistics").Select(m => m.p1));
        }
        string[] logged = { "enter_make", "enter_tech", "enter_know", "enter_history", "enter_shop" };
        // Each logged entry must also reach the server as an ack with "-1" within 3 s.
        Assert.True(TestWorld.RunUntil(() => logged.All(e => server.ClickAcks.Contains((e, "-1"))), 3f));
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void J13_MainMenu_OrderRefusedAfterThreeToday_GoldLabel_SellDot()
    {
        // Three orders finished today, plus one piece put on sale.
        Char.RefreshTime();
        for (int i = 0; i < 3; i++) Char.IncFinishedOrderNum();
        Char.AddSoldModelTime();
        Char.AddSellModelStatus();
        var ui = BuildIndex();
        // The money label starts at 10000 and follows IncGold at once.
        Assert.Equal("10000", ui.textPanelMainMoney.text);
        Char.IncGold(250);
        Assert.Equal("10250", ui.textPanelMainMoney.text);

        Click(ui.panelMain, "btnOrder");
        Player.Frame();
        Assert.Equal(LangManager.GetTextItem((int)TextItem.MsgBoxOrderMax), Box().txtContent.text);
        // At the daily limit, the Order button shows the limit box and stays on Index.
        Assert.NotEqual("Order", SceneManager.GetActiveScene().name);

        // A piece on sale is ready once it has waited longer than the sell duration; checked every 2 s.
        Assert.False(ui.imgRedPoint.activeSelf);
        // The sale time is set 5 s past the sell duration, so the piece is ready at the next
        // check.
        Char.ChangeSoldModelTime(0, DateTime.Now.AddSeconds(-Char.SellDuration - 5).ToString("yyyyMMddHHmmss"));
        Player.Run(1f);
        // At 1 s the next check has not run; by 2.1 s it has.
        Assert.False(ui.imgRedPoint.activeSelf);
        Player.Run(1.1f);
        Assert.True(ui.imgRedPoint.activeSelf);

        // Sell2 marks a piece whose time has passed as waiting to be collected (2): still ready.
        Char.ChangeSellModelStatus(0, 2);
        Player.Frame();
        // The frame lets the change be stored before the restart and rebuild.
        TestWorld.Restart();
        ui = BuildIndex();
        // 2.1 s covers one check on the new scene.
        Player.Run(2.1f);
        Assert.True(ui.imgRedPoint.activeSelf);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void J13_MainMenu_FirstRunGuidesInTurn()
    {
        var ui = BuildIndex();
        // On a first run, the Customized button is hidden, the hand points at Make, and no box
        // appears.
        Assert.False(ui.btnCustomized.activeSelf);
        Assert.True(ui.imgHandForMakeProcess.activeSelf);
        Assert.Null(Box());

        // Once Make has been entered, the next run points the hand at the Workshop instead.
        Char.MarkEnteredMakeProcess();
        Player.Frame();
        TestWorld.Restart();
        ui = BuildIndex();
        Assert.False(ui.imgHandForMakeProcess.activeSelf);
        Assert.True(ui.imgHandForWorkshop.activeSelf);

        // With a finished piece, the customized-order guide comes first; OK opens that page.
        SavePiece(First, 56, 3, 5);
        Player.Frame();
        TestWorld.Restart();
        ui = BuildIndex();
        Assert.True(ui.btnCustomized.activeSelf);
        Assert.False(ui.imgHandForWorkshop.activeSelf);
        Assert.Equal(LangManager.GetTextItem((int)TextItem.MsgBoxGuideCustomized), Box().txtContent.text);
        Player.Frame();
        // btnList[0] is the box's OK button.
        Box().btnList[0].onClick.Invoke();
        Assert.True(ui.pageCustomized.activeSelf);

        // The Order button hides while the shelf's display is open and shows again once it closes.
        Assert.True(TestWorld.RunUntil(() => IndexMain.modelsPrefab != null, 3f));
        Player.Run(0.6f);
        // A tap on the centre hits the shelf piece and opens the display panel.
        TestWorld.Tap(Centre);
        Assert.False(ui.btnOrder.activeSelf);
        Click(ui.panelDisplayModel, "btnBack");
        Assert.True(ui.btnOrder.activeSelf);
        Assert.Empty(Player.Exceptions);
    }

    // ---------------------------------------------------------------- J14 settings

    [Fact]
    public void J14_Settings_ShareRatingMuteLanguageAboutBack()
    {
        var ui = BuildIndex();
        GameObject main = ui.pageSettingMain, lang = ui.pageSettingLangSelect;
        // Settings replaces the main panel.
        Click(ui.panelMain, "Menu/btnSetting");
        Assert.True(ui.panelSetting.activeSelf);
        Assert.False(ui.panelMain.activeSelf);

        Click(main, "btnShare");
        Click(main, "btnRating");
        // Share sends one unity.share message carrying the share link, and Rating sends one
        // unity.rating message.
        Assert.Equal("http://share.example/cn_free", TestWorld.Sent("unity.share").Single().p1);
        Assert.Single(TestWorld.Sent("unity.rating"));

        GameObject on = main.transform.Find("btnMute/On").gameObject, off = main.transform.Find("btnMute/Off").gameObject;
        Assert.True(on.activeSelf && !off.activeSelf);
        Click(main, "btnMute/On");
        // Muting sets AudioListener.volume to 0 and swaps which mute button is shown.
        Assert.Equal(0f, AudioListener.volume);
        Assert.True(off.activeSelf && !on.activeSelf);
        Click(main, "btnMute/Off");
        Assert.Equal(1f, AudioListener.volume);

        // The language page marks the current language, switches and goes back to the settings.
        Click(main, "btnLang");
        // The current language's button is tinted green and the others white.
        Image Mark(int i) { return lang.transform.Find("langs").GetChild(i).GetComponent<Image>(); }
        Assert.Equal(Color.green, Mark(0).color);
        Click(lang, "langs/btnPortuguese");
        Assert.Equal(LanguageID.Portuguese, LangSetting.Current);
        // The choice is reported to the native side, and the main label shows the new language's
        // name.
        Assert.Equal("Portuguese", TestWorld.Sent("unity.language").Last().p1);
        Assert.Equal("Language : Português", ui.textLanguage.text);
        // Picking a language from the settings returns to the settings main page.
        Assert.True(main.activeSelf && !lang.activeSelf);
        Click(main, "btnLang");
        Assert.Equal(Color.green, Mark(4).color);
        Assert.Equal(Color.white, Mark(0).color);
        Click(lang, "btnBack");
        Click(main, "btnShare");
        // After the switch, the share link changes with the language.
        Assert.Equal("http://share.example/cn_free/en.html", TestWorld.Sent("unity.share").Last().p1);

        // About and Feedback each open in place of the settings page, and Back returns to it.
        foreach (var (button, page) in new[] { ("btnAbout", ui.pageSettingAbout), ("btnFeedback", ui.pageSettingFeedback) })
        {
            Click(main, button);
            Assert.True(page.activeSelf && !main.activeSelf);
            Click(page, "btnBack");
            Assert.True(main.activeSelf && !page.activeSelf);
        }
        Click(main, "btnBack");
        // Back on the settings page returns to the main panel.
        Assert.True(ui.panelMain.activeSelf && !ui.panelSetting.activeSelf);

        // From the main panel's language label, a pick returns straight to the main panel.
        Click(ui.panelMain, "txtLanguage");
        Assert.True(lang.activeSelf && ui.panelSetting.activeSelf);
        Click(lang, "langs/btnEnglish");
        Assert.Equal("Language : English", ui.textLanguage.text);
        Assert.True(ui.panelMain.activeSelf && !ui.panelSetting.activeSelf);
        Assert.Empty(Player.Exceptions);
    }

    // ---------------------------------------------------------------- J15 order badge

    [Fact]
    public void J15_OrderBadge_NewDayResetsFinishedOrders_BadgeFollowsCount()
    {
        // Three orders finished on an earlier day (the stored day is older): the count starts again.
        for (int i = 0; i < 3; i++) Char.IncFinishedOrderNum();
        // Two tutorial steps are counted before the scene is built.
        Char.IncCurrentTutorialProgress();
        Char.IncCurrentTutorialProgress();
        var ui = BuildIndex();
        var badge = ui.btnOrder.GetComponent<UIbtnOrder>().imgRedSign;
        // The count reads 0 on a new day, and the badge shows while orders remain for the day.
        Assert.Equal(0, Char.GetFinishedOrderNum());
        Assert.True(badge.activeSelf);
        Assert.Equal(5, ui.btnOrder.GetComponent<MultiLangImage>().LangItemId);

        // Three finished today: no badge, and the count stays.
        for (int i = 0; i < 3; i++) Char.IncFinishedOrderNum();
        Player.Frame();
        TestWorld.Restart();
        ui = BuildIndex();
        Assert.Equal(3, Char.GetFinishedOrderNum());
        Assert.False(ui.btnOrder.GetComponent<UIbtnOrder>().imgRedSign.activeSelf);
        Assert.Empty(Player.Exceptions);
    }

    // ---------------------------------------------------------------- J16 display shelf

    [Fact]
    public void J16_DisplayShelf_SavedPiecesOnShelf_TapSwipeFreeMode()
    {
        var ui = BuildWithShelf();
        var shelf = Shelf();
        var display = ui.panelDisplayModel.GetComponent<DisplayUIManager>();
        // Three entries: the two saved pieces plus the shelf's own piece at index 2.
        Assert.Equal(3, shelf.Count);
        var latest = (DisplayModelInfo.OrderNode)shelf.Infos[0];
        // The node's fields map to the saved piece as id2 = colour 60, id3 = shape 7 and id1 =
        // stars 4.
        Assert.Equal(("20240401", 60, 7, 4), (latest.title, latest.id2, latest.id3, latest.id1));
        // The piece's colour maker reports the colour it was saved with.
        var maker = latest.model.transform.Find("RTCamera/grid").GetComponent<ColorMakeUtil>();
        Assert.Equal(60, maker.GetCurrentColorID());
        Assert.Equal(13 * 21, latest.model.transform.Find("outer").GetComponent<MeshFilter>().mesh.vertices.Length);
        // The brief title is three text items joined.
        Assert.Equal(LangManager.GetTextItem(330) + LangManager.GetTextItem(163) + LangManager.GetTextItem(190), Shown(display.textBriefTitle));
        string detail = Shown(display.textDetailContent).Replace("\n", "");
        // The detail starts with two full-width spaces and the lunar-calendar date string of the
        // piece's day, and ends with its shape number.
        Assert.StartsWith("　　" + new ChineseCalendar(new DateTime(2024, 4, 1)).GanZhiDateString, detail);
        Assert.EndsWith("此为第7号器型。", detail);

        // A tap on the piece opens display mode.
        TestWorld.Tap(Centre);
        Assert.True(ui.panelDisplayModel.activeSelf);
        Assert.False(ui.btnOrder.activeSelf);
        // A swipe to the left shows the next piece, then the shelf's own piece.
        TestWorld.Drag(new Vector2(900, 960), new Vector2(200, 960));
        // Swiping changes the piece, not the shelf's rotation.
        Assert.Equal(Quaternion.identity, shelf.transform.localRotation);
        Assert.Equal(1, shelf.CurModelIdx);
        Assert.Equal(1, Char.LastDisplayModelIdx);
        Assert.Equal(BuildWordsUtil.getName(56, 3), Shown(display.textBriefTitle));
        Player.Run(1f);
        // After 1 s the new piece has slid into place at x 0.
        Assert.Equal(0f, shelf.CurModel.model.transform.localPosition.x);
        // Order pieces do not turn: a tap leaves display mode as it is.
        TestWorld.Tap(Centre);
        Assert.True(ui.panelDisplayModel.activeSelf);
        TestWorld.Drag(new Vector2(900, 960), new Vector2(200, 960));
        Player.Run(1f);
        // A second swipe reaches the shelf's own piece, which has its own texts and no Remove
        // button.
        Assert.Equal(2, shelf.CurModelIdx);
        Assert.Equal(LangManager.GetTextItem(431), Shown(display.textBriefTitle));
        Assert.Equal(LangManager.GetTextItem(433), Shown(display.textDetailContent));
        Assert.False(display.btnRemove.activeSelf);

        // A tap on the shelf's piece enters free rotate and zoom; the next tap leaves it.
        var zoom = shelf.GetComponent<StoneZoomCtrl>();
        TestWorld.Tap(Centre);
        Assert.False(ui.panelDisplayModel.activeSelf);
        Assert.True(zoom.enabled);
        // Pinching apart and then dragging scale the shelf above 1.2 and turn it.
        TestWorld.Pinch(Centre, 200, 300);
        Assert.True(shelf.transform.localScale.x > 1.2f);
        TestWorld.Drag(new Vector2(400, 960), new Vector2(600, 900));
        Assert.NotEqual(Quaternion.identity, shelf.transform.localRotation);
        Player.Run(0.6f);
        // The next tap leaves free mode and resets the shelf's scale and rotation.
        TestWorld.Tap(Centre);
        Assert.True(ui.panelDisplayModel.activeSelf);
        Assert.False(zoom.enabled);
        Assert.Equal(Vector3.one, shelf.transform.localScale);
        Assert.Equal(Quaternion.identity, shelf.transform.localRotation);
        Click(ui.panelDisplayModel, "btnBack");
        Assert.False(ui.panelDisplayModel.activeSelf);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void J16_DisplayShelf_ShareUploadsPicture_CustomizedOrder_RemoveAfterConfirmation()
    {
        var server = TestWorld.Server;
        // Marking the guide as done keeps the customized-order guide box from appearing over the
        // shelf.
        Char.MarkGuideCustomized();
        var ui = BuildWithShelf();
        var display = ui.panelDisplayModel.GetComponent<DisplayUIManager>();
        // Opens the display panel on the latest piece.
        TestWorld.Tap(Centre);

        Press(display.btnShare);
        Assert.True(TestWorld.RunUntil(() => TestWorld.Sent("unity.share").Count == 1, 3f));
        string share = TestWorld.Sent("unity.share")[0].p1;
        // The shared link carries a bgpic parameter, an address on the fake server.
        Assert.StartsWith("http://api.share-page.example/cn_free?bgpic=http://", share);
        byte[] png = File.ReadAllBytes(qhConsts.Path.ModelShotPath + Latest + ".png");
        using (var http = new HttpClient())
            Assert.Equal(png, http.GetByteArrayAsync(share.Substring(share.IndexOf("bgpic=") + 6)).Result);
        // No loading overlay may be left behind once the share is done.
        Assert.Null(Object.FindObjectOfType<Loading>());

        Press(display.btnOrder);
        Assert.True(ui.pageCustomized.activeSelf);

        // Remove asks first: Cancel keeps the piece, OK takes it off the shelf and out of the save.
        Press(display.btnRemove);
        Assert.Equal(LangManager.GetTextItem(332), Box().txtContent.text);
        Player.Frame();
        // btnList[1] is Cancel; the shelf still holds three pieces afterwards.
        Box().btnList[1].onClick.Invoke();
        Player.Run(1f);
        Assert.Equal(3, Shelf().Count);
        var latest = Shelf().Infos[0];
        DisplayModelInfo.Node removed = null;
        // Records the node passed with the removal event; the handler returns true.
        qhEvent.GlobalEvent.subscribe<DisplayModelInfo.Node>(qhEvent.ID.display_model_remove, (o, n) => (removed = n) != null);
        Press(display.btnRemove);
        Player.Frame();
        // btnList[0] is OK: the removed node must be the one that was showing.
        Box().btnList[0].onClick.Invoke();
        Player.Run(1f);
        Assert.Same(latest, removed);
        // The removal also takes the piece out of the save's parallel order lists.
        Assert.Equal(new[] { First }, Char.OrderModels);
        Assert.Equal(new[] { 56 }, Char.OrderColorID);
        Assert.Equal(2, Shelf().Count);
        // Two children remain in the shelf prefab, and the display moves on to the next piece.
        Assert.Equal(2, IndexMain.modelsPrefab.transform.childCount);
        Assert.Equal(BuildWordsUtil.getName(56, 3), Shown(display.textBriefTitle));

        // Sharing a piece whose picture is gone: the network-error toast, nothing shared.
        File.Delete(qhConsts.Path.ModelShotPath + First + ".png");
        Press(display.btnShare);
        Assert.True(TestWorld.RunUntil(() => Toasts().Contains(LangManager.GetTextItem(177)), 3f));
        // The failed share sends nothing: the one earlier share is still the only one.
        Assert.Single(TestWorld.Sent("unity.share"));
        Assert.Empty(Player.Exceptions);
    }

    // ---------------------------------------------------------------- J18 feedback

    /// <summary>After the boot (its native bridge answers the photo album), the settings' feedback page.</summary>
    static feedbackController BuildFeedback()
    {
        // Boots until the Welcome scene, as the summary requires, before building the page.
        GamePlayer.FirstScene.Build();
        Assert.True(TestWorld.RunUntil(() => SceneManager.GetActiveScene().name == "Welcome", 10f));
        var page = Page("feedback");
        var f = page.AddComponent<feedbackController>();
        // The settings main page is a hidden sibling that closing the feedback page is expected to
        // show.
        f.pageMain = Hidden(Obj(page.transform.parent.gameObject, "main"));
        f.btnSubmit = C<Button>(page, "btnSubmit");
        f.txtSumbit = C<Text>(page, "btnSubmit/text");
        f.btnBack = C<Button>(page, "btnBack");
        f.btnAddImage = C<Button>(page, "btnAddImage");
        f.txtWordCount = C<Text>(page, "wordCount");
        f.txtPhotoCount = C<Text>(page, "photoCount");
        f.inputFeedback = C<InputField>(page, "inputFeedback");
        // A 200-character limit gives the "n/200" counter.
        f.inputFeedback.characterLimit = 200;
        f.inputContact = C<InputField>(page, "inputContact");
        // Three photo slots.
        f.displayPhotos = Enumerable.Range(0, 3).Select(i => C<Image>(page, "photo" + i)).ToArray();
        Show(f);
        return f;
    }

    [Fact]
    public void J18_Feedback_TextThenThreePhotos_UploadsPostsThenConfirms()
    {
        var server = TestWorld.Server;
        // Feedbacks already on the server are counted so this test reads only its own.
        int before = server.Feedbacks.Count;
        var f = BuildFeedback();
        // Submit is disabled while the feedback text is empty.
        Assert.False(f.btnSubmit.interactable);
        f.inputFeedback.Type("The kiln is too slow");
        f.inputContact.Type("mei@example.org");
        // "The kiln is too slow" is 20 characters long, hence "20/200".
        Assert.Equal("20/200", f.txtWordCount.text);
        Player.Frame();
        // Submit becomes clickable after a frame.
        Assert.True(f.btnSubmit.interactable);
        f.btnSubmit.onClick.Invoke();
        Assert.True(TestWorld.RunUntil(() => Box() != null, 3f));
        var fb = server.Feedbacks[before];
        // A text-only feedback is posted with type "9" and no pictures.
        Assert.Equal(("9", "The kiln is too slow", "mei@example.org", 0), (fb.Type, fb.Content, fb.Contact, fb.Pictures.Count));
        Assert.Equal(LangManager.GetTextItem(171), Box().txtContent.text);
        // The feedback text is cleared once it is sent.
        Assert.Equal("", f.inputFeedback.text);
        Player.Frame();
        // OK closes the feedback page and shows the settings main page.
        Box().btnList[0].onClick.Invoke();
        Player.Run(1f);
        Assert.True(!f.gameObject.activeSelf && f.pageMain.activeSelf);

        // Three album photos: the album is asked for the slots left; the uploads go first, then the post.
        f.gameObject.SetActive(true);
        var photos = Enumerable.Range(0, 3).Select(i => Path.Combine(Application.persistentDataPath, "album" + i + ".png")).ToList();
        foreach (var photo in photos)
        {
            // Each photo is 8 + i pixels wide (8, 9, 10), so each slot's picture can be identified
            // by width.
            File.WriteAllBytes(photo, new Texture2D(8 + photos.IndexOf(photo), 8).EncodeToPNG());
            AndroidMessageCenter.SetChosenPhoto(photo);
            f.btnAddImage.onClick.Invoke();
            Player.Frame();
        }
        // With every slot taken the album is asked for none and gives none.
        f.btnAddImage.onClick.Invoke();
        Player.Frame();
        // The album is asked for the slots left each time: 3, 2, 1, and 0 once all are full.
        Assert.Equal(new[] { "3", "2", "1", "0" }, TestWorld.Sent("unity.get_photo_album").Select(m => m.p1));
        Assert.Equal("3/3", f.txtPhotoCount.text);
        Assert.Equal(new[] { 8, 9, 10 }, f.displayPhotos.Select(p => p.sprite.texture.width));
        f.inputFeedback.Type("A crack after firing");
        Player.Frame();
        f.btnSubmit.onClick.Invoke();
        // Nothing to confirm (and so no OK to stop the uploads) before the post is answered.
        Assert.Null(Box());
        Assert.True(TestWorld.RunUntil(() => Box() != null, 3f));
        fb = server.Feedbacks[before + 1];
        Assert.Equal("A crack after firing", fb.Content);
        var uploads = server.Uploads.Values.ToList();
        // Each posted picture's "l" address contains an upload's id; the uploaded data, sorted by
        // length, must match the album files sorted by length.
        Assert.Equal(photos.Select(File.ReadAllBytes).OrderBy(b => b.Length), fb.Pictures.Select(p => uploads.Single(u => p["l"].Contains("/uploads/" + u.Id + "_L.")).Data).OrderBy(b => b.Length));
        // All photo slots are emptied after the send.
        Assert.All(f.displayPhotos, p => Assert.Null(p.sprite));
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void J18_Feedback_NetworkOrUploadError_WarnsAndKeepsIt_ThenSends()
    {
        var server = TestWorld.Server;
        int before = server.Feedbacks.Count;
        var f = BuildFeedback();
        // The empty file is saved as a photo but is one the upload refuses.
        string good = Path.Combine(Application.persistentDataPath, "good.png"), empty = Path.Combine(Application.persistentDataPath, "empty.png");
        File.WriteAllBytes(good, new Texture2D(8, 8).EncodeToPNG());
        File.WriteAllBytes(empty, new byte[0]);
        // Picks one album photo for the next add and presses the add button.
        void Attach(string photo) { AndroidMessageCenter.SetChosenPhoto(photo); f.btnAddImage.onClick.Invoke(); Player.Frame(); }
        // Sends, waits for the network-error toast, and then waits 3.5 s to check that no
        // confirmation box follows.
        void SendWarned()
        {
            f.btnSubmit.onClick.Invoke();
            Assert.True(TestWorld.RunUntil(() => Toasts().Contains(LangManager.GetTextItem(177)), 3f));
            Player.Run(3.5f);
            Assert.Null(Box());
        }
        f.inputFeedback.Type("The glaze ran");
        Player.Frame();
        // No network: the post, or with a photo the upload token, fails; then an upload the server
        // refuses (an empty file). Each time the feedback and its photos stay.
        TestWorld.Offline(() => { SendWarned(); Attach(good); SendWarned(); });
        // Back online, the empty photo is attached and its upload is refused.
        Attach(empty);
        SendWarned();
        // After three failures the text stays, two photos are attached, and the server has no
        // feedback from this test.
        Assert.Equal(("The glaze ran", "2/3", before), (f.inputFeedback.text, f.txtPhotoCount.text, server.Feedbacks.Count));
        // Back drops the photos; sent again with one, the feedback goes with that one.
        f.btnBack.onClick.Invoke();
        f.gameObject.SetActive(true);
        f.inputFeedback.Type("The glaze ran");
        Attach(good);
        f.btnSubmit.onClick.Invoke();
        Assert.True(TestWorld.RunUntil(() => Box() != null, 3f));
        // Only the one photo attached after Back goes with the feedback.
        Assert.Single(server.Feedbacks[before].Pictures);
        Assert.Empty(Player.Exceptions);
    }

    // ---------------------------------------------------------------- J19 personal page

    static UIPagePersonal BuildPersonal()
    {
        var page = Page("personal");
        var p = page.AddComponent<UIPagePersonal>();
        // All three parts start hidden; the page decides which to show from the login state.
        p.pageSignUp = Hidden(Obj(page, "signUp"));
        p.btnSignUp = Btn(p.pageSignUp, "btnSignUp");
        p.pageLocalAccount = Hidden(Obj(page, "local"));
        p.accountName = C<Text>(p.pageLocalAccount, "name");
        p.btnPassword = Btn(p.pageLocalAccount, "btnPassword");
        p.pagePayInfo = Hidden(Obj(page, "payInfo"));
        p.txtName = C<InputField>(p.pagePayInfo, "name");
        p.txtContact = C<InputField>(p.pagePayInfo, "contact");
        p.txtAddress = C<InputField>(p.pagePayInfo, "address");
        p.btnSave = Btn(p.pagePayInfo, "btnSave");
        Show(p);
        return p;
    }

    /// <summary>An account registered on the server and stored as the logged-in user.</summary>
    static void LogIn(string name)
    {
        // Registers the account through the server's user handler, then stores the server's record
        // as the current user.
        using (var http = new HttpClient())
            http.Send(new HttpRequestMessage(HttpMethod.Post, TestWorld.Server.BaseUrl + "/handler/User/UserHandler.ashx") { Content = new FormUrlEncodedContent(
                new Dictionary<string, string> { ["method"] = "Register", ["account"] = name, ["password"] = "x" }) }).Dispose();
        var a = TestWorld.Server.Accounts[name];
        UserStore.SynCurrentUser(new User { Id = a.Id, Type = a.Type, LoginAccount = a.LoginAccount, UserName = a.UserName, Token = a.Token });
    }

    static void Submit(Button ok, params (InputField field, string text)[] fields)
    {
        // Types each value into its field, then clicks the given button.
        foreach (var (field, text) in fields) field.Type(text);
        ok.onClick.Invoke();
    }

    [Fact]
    public void J19_PersonalPage_SignUp_ThenPasswordChange_MismatchRefused()
    {
        var server = TestWorld.Server;
        var p = BuildPersonal();
        // With no user logged in, only the sign-up part shows.
        Assert.True(p.pageSignUp.activeSelf);
        Assert.False(p.pagePayInfo.activeSelf);
        Press(p.btnSignUp);
        var reg = Object.FindObjectOfType<RegisterBox>();
        Submit(reg.btnRegist, (reg.inputRegisterName, "wheelwright"), (reg.inputRegisterPwd, "secret1"), (reg.inputRegisterPwdRe, "secret1"));
        // Registration logs the user in within 5 s, and the stored id matches the server account.
        Assert.True(TestWorld.RunUntil(UserStore.IsLogin, 5f));
        Assert.Equal(server.Accounts["wheelwright"].Id, UserStore.GetUserId());
        // Once logged in, sign-up gives way to the account and buyer-info parts.
        Assert.True(p.pagePayInfo.activeSelf && p.pageLocalAccount.activeSelf && !p.pageSignUp.activeSelf);
        Assert.Equal("wheelwright", p.accountName.text);

        // The new password must be typed the same twice; only then is UpdatePassword sent.
        int sent = server.Requests.Count(r => r.Method == "UpdatePassword");
        Press(p.btnPassword);
        var box = Object.FindObjectOfType<PasswordBox>();
        Submit(box.btnRegist, (box.inputRegisterName, "secret1"), (box.inputRegisterPwd, "newpass"), (box.inputRegisterPwdRe, "newpasz"));
        // A mismatched repeat shows this toast.
        Assert.Contains("Password is atypism", Toasts());
        Player.Run(1f);
        // After the mismatch, no UpdatePassword request reaches the server.
        Assert.Equal(sent, server.Requests.Count(r => r.Method == "UpdatePassword"));
        box.inputRegisterPwdRe.text = "newpass";
        box.btnRegist.onClick.Invoke();
        // With the repeat matching, the box closes (Unity treats it as null once destroyed), and
        // the server records one change.
        Assert.True(TestWorld.RunUntil(() => box == null, 3f));
        Assert.Equal(1, server.Accounts["wheelwright"].PasswordChanges);
        // The caller's callback hears of the change.
        bool told = false;
        // PasswordBox.Show opens a box with the caller's callback, which is expected to run once
        // the change succeeds.
        box = PasswordBox.Show(() => told = true);
        Submit(box.btnRegist, (box.inputRegisterName, "newpass"), (box.inputRegisterPwd, "third3"), (box.inputRegisterPwdRe, "third3"));
        Assert.True(TestWorld.RunUntil(() => told, 3f));
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void J19_BuyerInfo_SavedOnServerAndInStoredUser_EmptyFieldRefused()
    {
        var server = TestWorld.Server;
        LogIn("buyer3");
        var p = BuildPersonal();
        // The address is left empty, so the save is refused with a single toast.
        p.txtName.Type("Mei Lin");
        p.txtContact.Type("555-0101");
        Press(p.btnSave);
        Assert.True(TestWorld.RunUntil(() => Toasts().Count == 1, 3f));
        Assert.Equal("", server.Accounts["buyer3"].ShopName);
        // Nothing is saved, either on the server or in the stored user.
        Assert.Equal("", UserStore.GetShopName());

        p.txtAddress.Type("1 Kiln Lane");
        Press(p.btnSave);
        Assert.True(TestWorld.RunUntil(() => Box() != null, 3f));
        // With every field filled, the success box shows text item 325 after four spaces.
        Assert.Equal("    " + LangManager.GetTextItem(325), Box().txtContent.text);
        var a = server.Accounts["buyer3"];
        Assert.Equal(("Mei Lin", "555-0101", "1 Kiln Lane"), (a.ShopName, a.ShopPhone, a.ShopAddress));
        // The stored user holds the same three values as the server.
        Assert.Equal(("Mei Lin", "555-0101", "1 Kiln Lane"), (UserStore.GetShopName(), UserStore.GetShopPhone(), UserStore.GetShopAddress()));

        // The next run fills the fields from the stored user.
        Player.Frame();
        // After a restart, the page fills its fields from the stored user.
        TestWorld.Restart();
        p = BuildPersonal();
        Assert.Equal(("Mei Lin", "555-0101", "1 Kiln Lane"), (p.txtName.text, p.txtContact.text, p.txtAddress.text));
        Assert.Empty(Player.Exceptions);
    }
}

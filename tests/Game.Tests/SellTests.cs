using System.Linq;
using dorlaTor;
using qhInput;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static TestWorld;

public class SellTests : GameTest
{
    static CharInfo Char { get { return Singleton<CharInfo>.Instance; } }
    static void Near(Vector3 expected, Vector3 actual) { Assert.True((expected - actual).magnitude < 0.01f, expected + " != " + actual); }
    static void Press(GameObject button) { button.GetComponent<Button>().onClick.Invoke(); Player.Frame(); }

    /// <summary>A finished piece as the game saves it: shape and decoration files, thumbnail.</summary>
    static void SavePiece(string name, int glaze, int kilnChange)
    {
        SerializeConfig.Init();
        SimpleManualMeshData.SerializeOut(new SimpleManualMeshData
        {
            mName = name, mFloorCnt = 12, mFloorHeight = 2f, mCyclotomicCnt = 20, mFloorRadius = Enumerable.Repeat(1f, 13).ToArray()
        });
        TexedManualMeshData.SerializeOut(new TexedManualMeshData { mName = name, glazeColorID = glaze, kilnChangeType = kilnChange, narrowTextures = new TextureDrawData[12] });
        ScreenShot.SaveRenderTextureToPNG(new RenderTexture(32, 32, 24), qhConsts.Path.ModelShotPath, name);
    }

    /// <summary>A piece put on sale as the kiln's photo step does it (BurnCurve, ScreenShot), its sale started at time.</summary>
    static string OnSale(int i, int money, string time = null)
    {
        string name = "mesh_2024-05-01-10-00-" + i.ToString("00");
        SavePiece(name, 64, 44);
        Char.AddSellModelStatus();
        Char.AddSoldModelTime();
        Char.AddSoldModelMoney(money);
        Char.MarkModelSold(name);
        if (time != null) Char.ChangeSoldModelTime(i, time);
        return name;
    }

    const string Long = "20181031174054";

    /// <summary>The Sell2 scene: input, camera with SellController, the shelf with its slots, the money label.</summary>
    sealed class Sell2
    {
        public DisplaySellModel Shelf;
        public Camera Cam;
        public Transform Canvas;
        public Text Money;

        public Sell2()
        {
            Go("ConfigManager", null, typeof(ConfigManager));
            Go("InputMgr", null, typeof(InputMgr));
            Go("music", null, typeof(AudioSource), typeof(MusicControl));
            Canvas = Go("Canvas", null, typeof(Canvas)).transform;
            Cam = Go("Main Camera", null, typeof(Camera), typeof(SellController)).GetComponent<Camera>();
            Cam.tag = "MainCamera";
            Cam.transform.position = new Vector3(0, 13, 23.04f);
            Shelf = Go("shelf", null, typeof(DisplaySellModel)).GetComponent<DisplaySellModel>();
            Shelf.slots = Enumerable.Range(0, 26).Select(i => Go("slot" + i, Shelf.transform)).ToArray();
            for (int i = 0; i < 26; i++) Shelf.slots[i].transform.position = new Vector3(-8 + 3.2f * (i % 6), 2 + 4 * (i / 6), 50);
            Shelf.btnBack = Go("btnBack", Canvas, typeof(Image), typeof(Button)).GetComponent<Button>();
            Shelf.txtMoney = Money = Go("txtMoney", Canvas, typeof(Text)).GetComponent<Text>();
            Shelf.audioMoney = AudioClip.Create("money", 4410, 1, 44100, false);
            Player.Frame();
        }

        public GameObject Piece(int slot) { return Shelf.slots[slot].transform.GetChild(0).gameObject; }
        /// <summary>The money label of the piece made n-th (labels live on the Canvas).</summary>
        public Transform Label(int n) { return Canvas.Cast<Transform>().Where(t => t.name.StartsWith("sellMoney")).ElementAt(n); }
        public void Tap(int slot) { TestWorld.Tap(Cam.WorldToScreenPoint(Shelf.slots[slot].transform.position + new Vector3(0, 1.5f, 0))); }
        public void Back() { Press(Shelf.btnBack.gameObject); }
    }

    [Fact]
    public void J28_SaleShelf_TimersReadyPiecePaysPanZoomBackToIndex()
    {
        OnSale(0, 108, Long);
        string waiting = OnSale(1, 44);
        int gold = Char.Gold;
        var s = new Sell2();

        // the first visit explains the shelf
        Assert.Equal(Text(266), Object.FindObjectOfType<msgBox>().txtContent.text);
        Assert.True(Char.EverEnteredSell);
        // the pieces stand in their slots with their saved shapes and prices; the one whose time is up waits to be collected
        Assert.Equal(new[] { "0", "1" }, new[] { s.Piece(0).name, s.Piece(1).name });
        Assert.Equal(64, s.Piece(0).transform.Find("RTCamera/grid").GetComponent<ColorMakeUtil>().GetCurrentTexedData().glazeColorID);
        Assert.NotEmpty(s.Piece(0).transform.Find("outer").GetComponent<MeshFilter>().mesh.vertices);
        Assert.Equal(new[] { "108", "44" }, new[] { 0, 1 }.Select(i => s.Label(i).Find("txtMoney").GetComponent<Text>().text));
        Assert.Equal(new[] { 2, 1 }, Char.SellModelStatus);
        Assert.False(s.Label(0).Find("imgWait").gameObject.activeSelf);
        Assert.True(s.Label(1).Find("imgWait").gameObject.activeSelf);
        Assert.Equal(gold.ToString(), s.Money.text);

        // the ready piece tapped pays its coins and leaves the shelf
        s.Tap(0);
        Assert.Equal(gold + 108, Char.Gold);
        Assert.Equal((gold + 108).ToString(), s.Money.text);
        Assert.False(s.Piece(0).activeSelf);
        Player.Run(1.6f);
        Assert.False(s.Label(0).gameObject.activeSelf);

        // a drag pans the camera within its bounds; a pinch out zooms to the far end, a pinch in back
        var cam = s.Cam.transform;
        TestWorld.Drag(new Vector2(500, 500), new Vector2(800, 600));
        Near(new Vector3(3, 12, 23.04f), cam.position);
        TestWorld.Drag(new Vector2(500, 500), new Vector2(-2000, 500));
        Assert.Equal(-13f, cam.position.x, 3);
        TestWorld.Pinch(new Vector2(540, 960), 200, 400);
        Player.Run(1.1f);
        Near(new Vector3(-13, 13, 37.75f), cam.position);
        TestWorld.Drag(new Vector2(500, 500), new Vector2(500, 800));
        Assert.Equal(13.62f, cam.position.y, 3);
        TestWorld.Pinch(new Vector2(540, 960), 400, 200);
        Player.Run(1.1f);
        Assert.Equal(23.04f, cam.position.z, 3);

        // back removes the sold piece and goes to Index
        s.Back();
        Assert.Equal("Index", SceneManager.GetActiveScene().name, ignoreCase: true);
        Assert.Equal(new[] { waiting }, Char.GetModelSoldNames);
        Assert.Equal(new[] { 1 }, Char.SellModelStatus);
        Assert.Equal(new[] { 44 }, Char.SoldModelMoney);

        // a piece auctioned in the photo album joins the sold names with no shelf entry; the shelf still opens and pays its own piece when ready
        string auctioned = "mesh_2024-05-02-09-00-00";
        SavePiece(auctioned, 0, 0);
        var album = new Album().Page;
        Press(album.btnAuction.gameObject);
        Assert.True(TestWorld.RunUntil(() => !album.btnAuction.gameObject.activeSelf, 15f));
        Player.Run(1f);
        Press(album.btnBack.gameObject);
        Assert.Equal(new[] { waiting, auctioned }, Char.GetModelSoldNames);
        Char.ChangeSoldModelTime(0, Long);
        gold = Char.Gold;
        s = new Sell2();
        s.Tap(0);
        Assert.Equal(gold + 44, Char.Gold);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void J28_WaitingPiecePaysNothing_CollectedStaysCollected_OldestSoldPast26_BackToMakeProcess()
    {
        // 27 pieces: the 6th has been on sale longest, the 1st is ready, the rest wait
        var names = Enumerable.Range(0, 27).Select(i => OnSale(i, 10 + i, i == 5 ? Long : i == 0 ? "20190101000000" : null)).ToList();
        Char.MarkEnteredSell();
        int gold = Char.Gold;
        var s = new Sell2();
        // the shelf holds 26: the oldest is sold for its coins and the last takes its slot
        Assert.Equal(gold + 15, Char.Gold);
        Assert.Equal(26, Char.GetModelSoldNames.Count);
        Assert.Equal(names[26], Char.GetModelSoldNames[5]);
        Assert.Equal(36, Char.SoldModelMoney[5]);
        Assert.Equal(26, s.Shelf.slots.Count(slot => slot.transform.childCount == 1));

        // a piece still waiting pays nothing
        s.Tap(1);
        Assert.Equal(gold + 15, Char.Gold);
        Assert.Equal(1, Char.SellModelStatus[1]);
        Assert.True(s.Piece(1).activeSelf);

        // a collected piece pays once, also when the game was closed before leaving the shelf
        s.Tap(0);
        Assert.Equal(gold + 25, Char.Gold);
        Player.Frame();
        TestWorld.Restart();
        DisplaySellModel.enteredFromMakeProcess = true;
        s = new Sell2();
        Assert.Equal(3, Char.SellModelStatus[0]);
        Assert.True(s.Piece(0).transform.Find("imgSold").gameObject.activeSelf);
        s.Tap(0);
        Player.Frame();
        Assert.Equal(gold + 25, Char.Gold);

        // entered from the kiln's photo step, back returns there without the sold piece
        s.Back();
        Assert.Equal("MakeProcess", SceneManager.GetActiveScene().name);
        Assert.Equal(25, Char.GetModelSoldNames.Count);
        Assert.DoesNotContain(names[0], Char.GetModelSoldNames);

        // three more since: 28, the two oldest are sold for their coins and the shelf holds 26
        for (int i = 27; i < 30; i++) OnSale(i, 50);
        Char.ChangeSoldModelTime(2, Long);
        Char.ChangeSoldModelTime(3, "20190101000000");
        gold = Char.Gold;
        s = new Sell2();
        Assert.Equal(gold + 13 + 14, Char.Gold);
        Assert.Equal(26, Char.GetModelSoldNames.Count);
        Assert.Equal(26, s.Shelf.slots.Count(slot => slot.transform.childCount == 1));
        Assert.Empty(Player.Exceptions);
    }

    /// <summary>The photo album page: thumbnail template, content row, the piece on show and its sale panel.</summary>
    sealed class Album
    {
        public UIPhotoAlbumDisplay Page;

        public Album()
        {
            Go("ConfigManager", null, typeof(ConfigManager));
            Go("music", null, typeof(AudioSource), typeof(MusicControl));
            var canvas = Go("Canvas", null, typeof(Canvas));
            canvas.SetActive(false);
            var p = Page = Go("album", canvas.transform, typeof(RectTransform), typeof(CanvasGroup), typeof(UIPhotoAlbumDisplay)).GetComponent<UIPhotoAlbumDisplay>();
            GameObject Ui(string name, params System.Type[] types) { return Go(name, p.transform, types.Prepend(typeof(RectTransform)).ToArray()); }
            p.imgHand = Ui("imgHand");
            p.imgHand.SetActive(false);
            p.contentRect = Ui("content").GetComponent<RectTransform>();
            p.contentRect.sizeDelta = new Vector2(300, 400);
            p.IncMoney = Ui("incMoney", typeof(Text));
            p.panelMoney = Ui("panelMoney");
            p.txtMoney = Go("txtMoney", p.panelMoney.transform, typeof(Text)).GetComponent<Text>();
            p.Date = Ui("date");
            for (int i = 0; i < 6; i++) Go("t" + i, p.Date.transform, typeof(Text));
            p.imgSuccess = Ui("imgSuccess");
            foreach (var b in new[] { "btnShare", "btnAuction", "btnBack" }) typeof(UIPhotoAlbumDisplay).GetField(b).SetValue(p, Ui(b, typeof(Image), typeof(Button)).GetComponent<Button>());
            var tn = (p.element = Ui("element", typeof(Image), typeof(Button))).AddComponent<UIModelTN>();
            p.element.SetActive(false);
            tn.btnSold = Go("btnSold", p.element.transform);
            (tn.imgSuccess, tn.txtDate, tn.panelMoney, tn.btnAuction) = (p.imgSuccess, p.Date, p.panelMoney, p.btnAuction.gameObject);
            var outer = Go("outer", null, typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider), typeof(MeshMaker));
            var util = (p.displayedModel = Go("grid", null, typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshTiledDecal))).AddComponent<ColorMakeUtil>();
            (util.meshMaker, util.meshDecal, util.mOuter) = (outer.GetComponent<MeshMaker>(), util.GetComponent<MeshTiledDecal>(), outer);
            canvas.SetActive(true);
            Player.Frame();
        }
    }

    [Fact]
    public void J29_PhotoAlbum_ThumbnailsListed_AuctionPaysOnce_SharePicture()
    {
        string older = "mesh_2024-05-01-09-00-00", newer = "mesh_2024-05-02-09-00-00";
        SavePiece(older, 64, 44);
        SavePiece(newer, 0, 0);
        int gold = Char.Gold;
        var p = new Album().Page;
        var content = p.contentRect.transform;

        // the thumbnails, newest first, with their pictures; the row is as wide as they are; the hand points the first time
        Assert.Equal(2, content.childCount);
        Assert.All(content.Cast<Transform>(), t => Assert.Equal(32, t.GetComponent<Image>().sprite.texture.width));
        Assert.Equal(600, p.contentRect.sizeDelta.x);
        Assert.True(p.imgHand.activeSelf && p.btnAuction.gameObject.activeSelf);
        Assert.False(p.imgSuccess.activeSelf);
        Assert.Equal(newer, p.displayedModel.GetComponent<ColorMakeUtil>().meshMaker.Name);

        // the older piece picked and auctioned: its value (with its kiln change) twice, once
        Press(content.GetChild(1).gameObject);
        Press(p.btnAuction.gameObject);
        Press(p.btnAuction.gameObject);
        Assert.Equal(gold + 432, Char.Gold);
        Assert.True(TestWorld.RunUntil(() => !p.btnAuction.gameObject.activeSelf, 15f));
        Assert.True(p.imgSuccess.activeSelf && p.Date.activeSelf);
        Assert.InRange(int.Parse(p.txtMoney.text), 428, 432);
        Assert.Equal(System.DateTime.Now.ToString("MM"), p.Date.transform.GetChild(1).GetComponent<Text>().text);
        Assert.Equal(new[] { 432 }, Char.ModelSoldMoney);
        Assert.True(Char.IsModelSold(older) && !Char.IsModelSold(newer));
        Assert.True(content.GetChild(1).Find("btnSold").gameObject.activeSelf);
        Assert.False(p.imgHand.activeSelf);

        // the share sends its picture
        Press(p.btnShare.gameObject);
        Assert.Equal(qhConsts.Path.ScreenShotPath + older + ".png", TestWorld.Sent("unity.sharePic").Single().p1);

        // a piece photographed for the sale shelf is listed too; shown, it has no auction record
        string shelved = OnSale(0, 108);
        Player.Run(1f);
        Press(p.btnBack.gameObject);
        p = new Album().Page;
        Press(p.contentRect.GetChild(1).gameObject);
        Assert.Equal(shelved, p.displayedModel.GetComponent<ColorMakeUtil>().meshMaker.Name);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void J29_PhotoAlbum_NoPieceYet_EmptyAuctionPaysNothing_Back()
    {
        System.IO.Directory.CreateDirectory(qhConsts.Path.ModelShotPath);
        int gold = Char.Gold;
        var p = new Album().Page;
        Assert.Equal(0, p.contentRect.transform.childCount);
        Press(p.btnAuction.gameObject);
        Assert.Equal(gold, Char.Gold);
        Assert.Empty(Char.GetModelSoldNames);
        Press(p.btnBack.gameObject);
        Assert.Equal("MakeProcess", SceneManager.GetActiveScene().name);
        Assert.Empty(Player.Exceptions);
    }
}

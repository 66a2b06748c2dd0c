using System.IO;
using System.Linq;
using qhInput;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using zenvino.sd.com.zenvino;
using static TestWorld;

public class MakeProcessTests : GameTest
{
    static Color Swatch(int i) { return Resources.Load<Texture2D>("texture_test_with_alpha").GetPixel(64 * i + 1, 1); }

    [Fact]
    public void J21_Throwing_DragsWidenNarrowRaiseAndSaveTheShape()
    {
        new GameObject("input").AddComponent<InputMgr>();
        var cam = MakeScene.MainCamera(new Vector3(0, 1.5f, -8));
        var lapei = MakeScene.Wheel(null);
        Player.Frame();
        var maker = lapei.mOutter;
        Assert.Equal(2f, maker.FloorHeight);
        Assert.All(maker.FloorRadius, r => Assert.Equal(1f, r));

        // right side dragged outwards: the rings under the finger widen, the meshes follow
        Vector2 right = cam.WorldToScreenPoint(new Vector3(0.9f, 1f, -0.5f)), left = cam.WorldToScreenPoint(new Vector3(-0.9f, 1f, -0.5f));
        TestWorld.Drag(right, right + new Vector2(300, 0));
        var r0 = maker.FloorRadius;
        int mid = r0.ToList().IndexOf(r0.Max());
        Assert.InRange(mid, 9, 15);
        Assert.True(r0[mid] > 1.1f && r0[0] < r0[mid] - 0.1f);
        Assert.Equal(r0[mid], maker.mMeshFilter.mesh.vertices[mid * 31].x, 3);
        Assert.Equal(r0[mid] - 0.135f, maker.mInner.GetComponent<MeshFilter>().mesh.vertices[mid * 31].x, 3);
        // mirrored on the left side; inwards narrows, down to the limit
        float before = r0[mid];
        TestWorld.Drag(left, left - new Vector2(200, 0));
        Assert.True(maker.FloorRadius[mid] > before);
        for (int i = 0; i < 8; i++) TestWorld.Drag(right, right - new Vector2(600, 0));
        Assert.Equal(Lapei.cMinRadius, maker.FloorRadius.Min(), 3);

        // up and down drags move the height, which Update eases toward
        Vector2 low = cam.WorldToScreenPoint(new Vector3(0.5f, 0.2f, -1f)), high = cam.WorldToScreenPoint(new Vector3(0.5f, 1.9f, -1f));
        TestWorld.Drag(low, high);
        TestWorld.Drag(low, high);
        Player.Run(3f);
        float raised = maker.FloorHeight;
        Assert.True(raised > 2.3f);
        Assert.Equal(raised, maker.mMeshFilter.mesh.vertices.Max(v => v.y), 3);
        TestWorld.Drag(high, low);
        Player.Run(1f);
        Assert.True(maker.FloorHeight < raised);

        lapei.SerializeOut();
        var saved = JsonUtility.FromJson<SimpleManualMeshData>(Saved("SimpleManualMesh", maker.Name + ".txt"));
        Assert.Equal(maker.FloorHeight, saved.mFloorHeight, 3);
        Assert.Equal(maker.FloorRadius[mid], saved.mFloorRadius[mid], 3);

        // a reset brings back the first shape, and its height stays
        lapei.ResetShape();
        Player.Run(1f);
        Assert.Equal(Lapei.cMeshInitHeight, maker.FloorHeight, 3);
        // with no mesh collider, a drag off the touch area shapes nothing
        maker.mMeshCollider = null;
        Vector2 above = cam.WorldToScreenPoint(new Vector3(0, 5.8f, 0));
        TestWorld.Drag(above, above + new Vector2(300, 0));
        Assert.All(maker.FloorRadius, r => Assert.Equal(1f, r));
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void J22_PresetShapes_ListBuyWithGoldAfterConfirmLoadShape()
    {
        var s = new MakeScene();
        var info = CharInfo.Instance;
        int gold = info.Gold;
        s.Click("btnSetModel");
        Assert.True(s.On("preModelPanel"));
        var cells = s.O["modelContent"].transform;
        Text Label(int i) { return cells.GetChild(i).Find("Text").GetComponent<Text>(); }
        Assert.Equal(5, cells.childCount);
        Assert.Equal("model_01", cells.GetChild(0).Find("Button").GetComponent<Image>().sprite.name);
        Assert.Equal(Text(403), Label(2).text);
        Assert.Equal(Color.red, Label(2).color);

        // a free shape loads at once in place of the wheel
        s.Pick("modelContent", 1);
        Player.Frame();
        var maker = s.O["preModel"].GetComponentInChildren<ProModelMaker>();
        Assert.Equal(2, maker.modelID);
        Assert.Equal("shape_02", maker.GetComponent<MeshFilter>().sharedMesh.name);
        Assert.False(s.On("lapei"));

        // a locked one asks first; OK takes the gold and unlocks it, to be picked again
        s.Pick("modelContent", 2);
        Assert.Contains("300", s.Shows);
        s.Press(1);
        Assert.Equal(gold, info.Gold);
        s.Pick("modelContent", 2);
        s.Press(0);
        Assert.Equal(gold - 300, info.Gold);
        Assert.True(info.IsModelBought(3));
        Assert.Equal(Color.black, Label(2).color);
        s.Pick("modelContent", 2);
        Player.Frame();
        Assert.Equal(3, s.O["preModel"].GetComponentsInChildren<ProModelMaker>().Single().modelID);

        // decorating then works on the preset shape, saved with its id
        s.Click("btnDraw");
        Assert.True(s.On("decalPreModel") && s.Off("decalModel"));
        Assert.Equal("shape_03", s.Util.meshMaker.GetComponent<MeshFilter>().sharedMesh.name);
        Assert.Equal(3, JsonUtility.FromJson<SimpleManualMeshData>(Saved("SimpleManualMesh", s.Util.meshMaker.Name + ".txt")).modelID);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void J23_Decorating_GlazeStripesPictureAlbumUndoAndCoins()
    {
        var s = new MakeScene();
        s.Click("btnDraw");
        var info = CharInfo.Instance;
        int gold = info.Gold;

        // a glaze from the colour panel, for 5
        s.Click("btnColor");
        Assert.Equal(12, s.O["colorContent"].transform.childCount);
        s.Pick("colorContent", 1);
        Assert.Equal("glaze_white", s.Mat.GetTexture("_BackTex").name);
        Assert.Equal(54, s.Util.GetCurrentColorID());
        Assert.Equal(gold - 5, info.Gold);

        // stripe 3 in red: a tap paints the ring group under it, for 5; the same again is free
        s.Click("btnTexture");
        Assert.True(s.On("narrowTexturePanel"));
        s.Pick("narrowTextureContent", 2);
        var stripes = s.O["narrowTextureContent"].transform;
        Assert.Equal(new[] { false, false, true }, Enumerable.Range(0, 3).Select(i => stripes.GetChild(i).Find("BackImage").gameObject.activeSelf));
        s.Pick("narrowColorContent", 5);
        Assert.Equal(Swatch(5), stripes.GetChild(2).Find("Image").GetComponent<Image>().color);
        Vector2 ring = s.Cam.WorldToScreenPoint(new Vector3(0, 1.05f, -1));
        TestWorld.Tap(ring);
        TestWorld.Tap(ring);
        var decal = s.Util.GetComponent<MeshFilter>().mesh;
        Assert.Equal(Swatch(5), decal.colors[4 * 12]);
        Assert.Equal(new Vector2(0, 256 / 1024f), decal.uv2[4 * 12]);
        var rings = s.Util.GetCurrentTexedData().narrowTextures;
        Assert.Equal((3, 5), (rings[12].textureID, rings[12].colorID));
        Assert.Equal(gold - 10, info.Gold);
        // a drag up the pot paints each group it crosses, 5 each
        TestWorld.Drag(s.Cam.WorldToScreenPoint(new Vector3(0, 0.1f, -1)), s.Cam.WorldToScreenPoint(new Vector3(0, 0.9f, -1)), 20);
        Assert.Equal(new[] { 0, 3, 6, 9, 12 }, Enumerable.Range(0, 24).Where(i => rings[i].textureID == 3));
        Assert.Equal(gold - 30, info.Gold);

        // the second press swaps to the pictures; a picture costs 5, a drag pans it, a pinch zooms it
        s.Click("btnTexture");
        Player.Run(0.5f);
        Assert.True(s.On("mainTexturePanel"));
        s.Pick("mainTextureContent", 1);
        Assert.Equal("picture_01", s.Mat.GetTexture("_BigTex").name);
        Assert.Equal(gold - 35, info.Gold);
        Vector2 mid = s.Cam.WorldToScreenPoint(new Vector3(0, 1, -1));
        TestWorld.Drag(mid, mid + new Vector2(100, 0), 5);
        Assert.Equal(-0.2f, s.Mat.GetFloat("_BigTex_Offset_X"), 3);
        TestWorld.Pinch(mid, 200, 400, 1);
        Assert.Equal(0.5f, s.Mat.GetFloat("_BigTex_Scale"), 3);
        // a picture picked anew starts unpanned and unzoomed, on screen and in the saved data
        s.Pick("mainTextureContent", 1);
        var data = s.Util.GetCurrentTexedData();
        Assert.Equal((1f, 1f, Vector2.zero), (s.Mat.GetFloat("_BigTex_Scale"), data.mainTextureScale, data.mainTextureOffset));
        TestWorld.Pinch(mid, 200, 400, 1);

        // the album photo becomes the picture, free
        string photo = Path.Combine(TestWorld.DataDir, "photo.png");
        File.WriteAllBytes(photo, new Texture2D(6, 3).EncodeToPNG());
        AndroidMessageCenter.SetChosenPhoto(photo);
        s.Pick("mainTextureContent", 0);
        Player.Run(0.2f);
        Assert.Single(TestWorld.Sent("unity.get_photo_album"));
        Assert.Equal(6, s.Mat.GetTexture("_BigTex").width);
        Assert.Equal((1f, gold - 40), (s.Util.GetCurrentTexedData().mainTextureScale, info.Gold));

        // a swipe left on the history bar undoes the last step
        int steps = s.Util.GetHistoryCount();
        Assert.True(s.Ui.historyLightIcon[steps].activeSelf);
        Vector2 bar = new Vector2(700, 100);
        TestWorld.Drag(bar, bar - new Vector2(500, 0));
        Assert.Equal("picture_01", s.Mat.GetTexture("_BigTex").name);
        Assert.Equal(13, s.Util.GetCurrentTexedData().mainTexture.textureID);
        Assert.False(s.Ui.historyLightIcon[steps].activeSelf);
        // with no step left, the swipe asks before it clears the piece
        while (s.Util.GetHistoryCount() > 0) TestWorld.Drag(bar, bar - new Vector2(500, 0));
        TestWorld.Drag(bar, bar - new Vector2(500, 0));
        Assert.Equal(Text(126), s.Shows);
        s.Press(0);
        Assert.False(s.Util.HasTexture());
        Assert.Equal(0, s.Util.GetCurrentColorID());
        Assert.Equal("defaultBackTexture", s.Mat.GetTexture("_BackTex").name);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void J23_Decorating_UnbuiltUnlockTapsWhileTheBarSlidesRedragAndTopRings()
    {
        // 20 rings in rows of 3: the top 2 rings have no decal row
        var s = new MakeScene(more: m => m.Lapei.cMeshFloorCnt = 20);
        s.Click("btnDraw");
        // an unlock for a stripe whose panel is not built yet shows nothing
        s.Click("btnColor");
        qhEvent.GlobalEvent.fire(10108, null, 0);

        // taps while the money bar slides back start no second slide: it ends where it began
        var bar = s.O["money"].transform;
        float y0 = bar.position.y;
        s.Click("btnTexture");
        Player.Run(0.5f);
        s.Click("btnTexture");
        Player.Run(0.1f);
        s.O["btnTexture"].GetComponent<Button>().OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
        s.Click("btnColor");
        Player.Run(0.5f);
        Assert.Equal(y0, bar.position.y, 1);

        // a new drag on the ring where the last one ended paints it in the new colour
        s.Pick("narrowTextureContent", 2);
        s.Pick("narrowColorContent", 5);
        Vector2 ring = s.Cam.WorldToScreenPoint(new Vector3(0, 1.05f, -1));
        TestWorld.Drag(ring, ring + new Vector2(60, 0), 3);
        s.Pick("narrowColorContent", 6);
        TestWorld.Drag(ring, ring + new Vector2(60, 0), 3);
        var rings = s.Util.GetCurrentTexedData().narrowTextures;
        Assert.Equal((3, 6), (rings[9].textureID, rings[9].colorID));
        // a top ring takes the stripe though no decal row shows it
        TestWorld.Tap(s.Cam.WorldToScreenPoint(new Vector3(0, 1.95f, -1)));
        Assert.Equal(3, rings[18].textureID);
        Assert.Empty(Player.Exceptions);
    }

    /// <summary>Decorated with the pink glaze (kiln change 44 at 100%), then into the kiln.</summary>
    static MakeScene ToKiln()
    {
        var s = new MakeScene();
        s.Click("btnDraw");
        s.Click("btnColor");
        s.Pick("colorContent", 11);
        s.Click("btnDecalBurn");
        return s;
    }

    [Fact]
    public void J24_Kiln_CountdownMicrophoneBellowsSuccessKilnChange()
    {
        var s = ToKiln();
        var bar = s.Burn.tempBar;
        Assert.True(s.On("hand") && s.Off("btnBack"));
        Assert.Single(TestWorld.Sent("microphone.start"));
        s.Click("hand");
        Assert.True(s.On("count2"));
        Player.Run(1.05f);
        Assert.True(s.On("count1"));
        s.Click("btnPilaohu");
        Player.Run(0.3f);
        Assert.Equal(300f, bar.value);

        // after the countdown the kiln cools by itself; the bellows add heat
        Player.Run(2f);
        float cooling = bar.value;
        Assert.True(s.On("timer"));
        Assert.InRange(cooling, 100f, 290f);
        s.Click("btnPilaohu");
        Player.Run(0.3f);
        Assert.InRange(bar.value, cooling - 5, cooling + 35);

        // blowing into the microphone heats it to success; the glaze's kiln change comes out
        AndroidMessageCenter.SetMicrophoneLevel(100);
        Assert.True(TestWorld.RunUntil(() => s.On("pageSuccess"), 6f));
        Assert.True(bar.value >= 950f && s.On("btnBack"));
        Assert.Single(TestWorld.Sent("microphone.stop"));
        Assert.Equal("kiln_44", s.Mat.GetTexture("_YaobianTex").name);
        Assert.Equal("glaze_pink", s.Mat.GetTexture("_BackTex").name);

        s.Click("btnFinish");
        Assert.True(s.On("pagePhoto", "lightBurned"));
        Assert.Equal("mBurnedMaterial", s.Sw.mDecalModelRender.sharedMaterial.name);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void J24_Kiln_ColdKilnFailsAndRetryStartsAgain()
    {
        var s = ToKiln();
        s.Click("hand");
        Assert.True(TestWorld.RunUntil(() => s.On("pageFail"), 6f));
        Assert.Equal(0f, s.Burn.tempBar.value);
        Assert.Null(s.Mat.GetTexture("_YaobianTex"));
        Assert.Single(TestWorld.Sent("microphone.stop"));

        s.Click("btnRetry");
        Assert.True(s.Off("pageFail", "hand") && s.On("count2"));
        Assert.Equal(300f, s.Burn.tempBar.value);
        Assert.Equal(2, TestWorld.Sent("microphone.start").Count);
        s.Fire();
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void J25_Photo_SaleDataThumbnailAndSell2()
    {
        var s = ToKiln();
        s.Click("hand");
        s.Fire();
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
        Assert.NotEmpty(Saved("thumbnails", name + ".png"));
        Assert.NotEmpty(Saved("ScreenShot", name + ".png"));
        var texed = JsonUtility.FromJson<TexedManualMeshData>(Saved("TexedManualMesh", name + ".txt"));
        Assert.Equal((64, 44), (texed.glazeColorID, texed.kilnChangeType));
        Assert.True(DisplaySellModel.enteredFromMakeProcess);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void J22_J23_NoGold_ShapeNotBought_DecoratingRefusedWithMessage()
    {
        var s = new MakeScene();
        var info = CharInfo.Instance;
        int gold = info.Gold;
        s.Click("btnSetModel");
        s.Pick("modelContent", 4);
        s.Press(0);
        Assert.Equal(Text(129), s.Shows);
        Assert.False(info.IsModelBought(5));
        Assert.Equal(gold, info.Gold);
        s.Pick("modelContent", 4);
        Assert.Null(s.O["preModel"].GetComponentInChildren<ProModelMaker>());

        // with 3 coins left a stripe tap is refused with a message: the piece and the gold stay as they were
        s.Click("btnDraw");
        s.Click("btnTexture");
        s.Pick("narrowTextureContent", 0);
        TestWorld.Tap(s.Cam.WorldToScreenPoint(new Vector3(0, 1.05f, -1)));
        info.IncGold(3 - info.Gold);
        var rings = s.Util.GetCurrentTexedData().narrowTextures.Select(r => r.textureID).ToArray();
        TestWorld.Tap(s.Cam.WorldToScreenPoint(new Vector3(0, 0.55f, -1)));
        Assert.Equal(Text(268), s.Shows);
        s.Press(0);
        Assert.Equal(rings, s.Util.GetCurrentTexedData().narrowTextures.Select(r => r.textureID));
        Assert.Equal(3, info.Gold);

        // a glaze over stripes asks first; on OK the refused charge leaves the stripes
        s.Click("btnColor");
        s.Pick("colorContent", 2);
        Assert.Equal(Text(131), s.Shows);
        s.Press(1);
        Assert.True(s.Util.HasTexture());
        s.Pick("colorContent", 2);
        s.Press(0);
        Assert.Equal(Text(268), s.Shows);
        Assert.Equal(3, info.Gold);
        Assert.True(s.Util.HasTexture());
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void J26_Stages_HintsGyroDecalKilnBookBackAndSellDot()
    {
        CharInfo info = null;
        var s = new MakeScene(firstVisit: true, before: () => { info = CharInfo.Instance; info.AddSellModelStatus(); info.AddSoldModelTime(); });
        Assert.Equal(Text(264), s.Shows);
        s.Press(0);
        Assert.True(s.On("imgBookHand", "imgHand", "imgRedPoint"));
        // the sell dot: a piece waiting (status 1) or sold and not collected (2) past the sell time; not a fresh one
        info.ChangeSellModelStatus(0, 2);
        Player.Frame();
        Assert.True(s.On("imgRedPoint"));
        info.ChangeSoldModelTime(0, System.DateTime.Now.ToString("yyyyMMddHHmmss"));
        Player.Frame();
        Assert.True(s.Off("imgRedPoint"));

        // throwing: the gyro turns the camera about the wheel and moves the back camera
        Assert.True(s.On("lapeiUI", "lapeiMesh") && s.Off("editUI", "editMesh"));
        Assert.Equal("mCommonTurnTableMaterial", s.Sw.mLapeiTurntable.sharedMaterial.name);
        Input.gyro.attitude = Quaternion.Euler(10, 20, 0);
        Player.Frame();
        Assert.Equal(4f, s.Cam.transform.eulerAngles.x, 2);
        Assert.Equal(2f / 6, s.Sw.backUICamera.transform.position.x, 3);
        // a tilt back across 0/360 turns it back the short way
        Input.gyro.attitude = Quaternion.Euler(10, 358, 0);
        Player.Frame();
        Assert.Equal(359.6f, s.Cam.transform.eulerAngles.x, 2);

        // decorating: the thrown shape is saved and copied onto the decorated model; the gyro stops
        s.Click("btnDraw");
        Assert.True(s.On("editUI", "editMesh", "backPanel") && s.Off("lapeiUI", "lapeiMesh", "imgBookHand"));
        Assert.False(Input.gyro.enabled);
        Assert.Equal(s.Lapei.mOutter.FloorRadius, s.DecalOuter.FloorRadius);
        Assert.NotEmpty(Saved("SimpleManualMesh", s.DecalOuter.Name + ".txt"));

        // the book: the first opening explains it; pages turn; a touch closes it
        s.Click("btnBookDecal");
        Assert.True(s.On("book"));
        Assert.Equal(Text(265), s.Shows);
        s.Press(0);
        Assert.True(info.EverEnterBook);
        s.Click("next");
        Assert.Equal(1, s.O["bookPages"].GetComponent<BookPro>().currentPaper);
        Assert.True(s.On("last"));
        s.O["book"].GetComponent<BookBox>().OnPointerDown(new UnityEngine.EventSystems.PointerEventData(null));
        Player.Run(0.6f);
        Assert.True(s.Off("book"));

        // the kiln, and back to decorating from its success page
        s.Click("btnDecalBurn");
        Assert.True(s.On("burnUI") && s.Off("editUI", "commonUI", "btnBack"));
        s.Click("btnDraw2");
        Assert.True(s.On("editUI", "commonUI") && s.Off("burnUI"));

        // back asks first: cancel stays, OK goes to Index
        s.Click("btnBack");
        Assert.Equal(Text(132), s.Shows);
        s.Press(1);
        Assert.Equal("MakeProcess", SceneManager.GetActiveScene().name);
        s.Click("btnBack");
        s.Press(0);
        Assert.Equal("Index", SceneManager.GetActiveScene().name);
        Assert.Empty(Player.Exceptions);
    }
}

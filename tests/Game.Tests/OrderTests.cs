/*
 * Plays the Order scene, built on MakeScene, through its main paths. These are the first and
 * second tutorial orders, skipping, random orders kept in CharInfo, star scoring, and the tutorial
 * pointer layout on a wider screen. Each test builds the scene with Order, adjusting CharInfo
 * first through the before callback where needed. It then drives the scene with throws, clicks,
 * picks and taps, and checks stars, active flags, gold, the saved order and the active scene.
 * Stars always waits a frame and checks that the star count matches the number of active star
 * objects.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static TestWorld;

public class OrderTests : GameTest
{
    /// <summary>
    /// The Order scene: MakeScene's throwing, decorating and kiln parts, then (started after them) the order UI with
    /// the tutorial hints, the stars and the order's model (aside from the wheel).
    /// </summary>
    static MakeScene Order(Action before = null)
    {
        return new MakeScene(before: before, scene: "Order", more: s =>
        {
            // orderCanvas is a root of its own, so it is made inactive and listed in ExtraRoots.
            // It is then switched on after the MakeScene roots, once all of its fields are wired.
            var root = s.Add("orderCanvas", null, typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
            root.SetActive(false);
            s.ExtraRoots.Add(root);
            // The 1080 by 1920 reference resolution is what
            // J20_SecondTutorial_StripePointerOnAWideScreen measures a wider screen against.
            root.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1080, 1920);
            s.Ui_("ImageModel", "orderCanvas", typeof(Image), typeof(UIOrderZoom));
            foreach (var n in new[] { "title", "txtDes" }) s.Ui_(n, "orderCanvas", typeof(Text));
            var hidden = "imgBackgroundBurn txtT1Des p1 p2 p3 p4 p5 p6 toDraw toGlaze toColor hit0 hit1 hit2 hit3 hit4".Split(' ');
            // Only imgHeader and imgBackground start active. Every name in hidden is created
            // inactive.
            foreach (var n in hidden.Concat(new[] { "imgHeader", "imgBackground" })) s.Ui_(n, "orderCanvas", typeof(Image)).SetActive(!hidden.Contains(n));
            s.Btn("btnSkip", "orderCanvas");
            var stars = s.Ui_("stars", "orderCanvas").AddComponent<UIStarDisplay>();
            // The display holds ten star objects, star0 to star9, which is why Stars never exceeds
            // 10.
            stars.stars = Enumerable.Range(0, 10).Select(i => s.Ui_("star" + i, "stars")).ToArray();

            // The order's model is placed at x 30, away from the wheel at the origin.
            s.Add("preOrderModel", "scene3d").transform.position = new Vector3(30, 0, 0);
            s.Add("orderOuter", "preOrderModel", typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider), typeof(MeshMaker));
            s.Add("orderInner", "orderOuter", typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshInner));
            s.Wire(s.O["orderOuter"].GetComponent<MeshMaker>(), "mInner=orderInner");
            var shown = s.Add("orderDecal", "preOrderModel", typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshTiledDecal), typeof(ColorMakeUtil)).GetComponent<ColorMakeUtil>();
            s.Wire(shown, "meshDecal=orderDecal meshMaker=orderOuter mOuter=orderOuter mInner=orderInner");
            shown.defaultNarrowTexture2D = Resources.Load<Texture2D>("texture_test_with_alpha");
            // The wheel's outer maker was created inside Wheel without Add, so it is entered here
            // by hand for Wire to find.
            s.O["lapeiOuter"] = s.Lapei.mOutter.gameObject;

            var order = root.AddComponent<UIOrder>();
            order.imgsForRandom = new[] { Resources.Load<Sprite>("order_bg_1"), Resources.Load<Sprite>("order_bg_2") };
            s.Wire(order, "canvas=orderCanvas imgRect=ImageModel btnBack btnBurn=btnLapeiBurn btnDraw btnFinish btnSkip txtTitle=title imgHeader imgBackgroundBurn "
                + "preOrderModel screenShotCamera=shotCamera meshOuter=lapeiOuter Model_ColorMakeUtil=decal displayedMesh=orderDecal Stars=stars imgBackground");
            // Both tutorial components share the pointers p1 to p4 and the stage buttons.
            s.Wire(root.AddComponent<UITutorial2>(), "imgPointer1=p1 imgPointer2=p2 imgPointer3=p3 imgPointer4=p4 btnBurn=btnLapeiBurn btnDecalBurn btnDraw _starDisplay=stars");
            s.Wire(root.AddComponent<UITutorial3>(), "imgPointerToDraw=toDraw imgPointerToGlaze=toGlaze imgPointerToColor=toColor imgPointer1=p1 imgPointer2=p2 imgPointer3=p3 "
                + "imgPointer4=p4 imgPointer5=p5 imgPointer6=p6 txtDes btnSumbit=btnDecalBurn btnBurn=btnLapeiBurn btnDraw");
            var hints = s.Ui_("tutorial", "orderCanvas").AddComponent<UITutorial>();
            // Gives five hint objects, hit0 to hit4, in index order.
            hints.tutorialHits = Enumerable.Range(0, 5).Select(i => s.O["hit" + i]).ToArray();
            s.Wire(hints, "txtT1Des");
        });
    }

    /// <summary>
    /// The check against active star objects catches a display whose count and visible stars have
    /// drifted apart.
    /// </summary>
    static int Stars(MakeScene s) { Player.Frame(); var d = s.O["stars"].GetComponent<UIStarDisplay>(); Assert.Equal(d.currentDisplayedStars, d.stars.Count(o => o.activeSelf)); return d.currentDisplayedStars; }
    static bool Enabled(MakeScene s, string button) { return s.O[button].GetComponent<Button>().interactable; }
    /// <summary>
    /// Projects the world point (0, y, -1) to the screen. Taps at y 0.55 and 1.05 are where the
    /// tests lay stripes.
    /// </summary>
    static Vector2 At(MakeScene s, float y) { return s.Cam.WorldToScreenPoint(new Vector3(0, y, -1)); }

    /// <summary>Horizontal drags on the wheel's right side, each "y,dx" (the moves the t orders were thrown with).</summary>
    static void Throw(MakeScene s, string moves)
    {
        // Moves are separated by ';' and each holds "y,dx". For example, "0.6,300;1.6,-300" is two
        // drags: 300 px right at height 0.6, then 300 px left at height 1.6.
        foreach (var m in moves.Split(';').Select(m => m.Split(',').Select(float.Parse).ToArray()))
        {
            // Each drag starts at world (0.9, y, -0.5), projected through the scene camera, and
            // moves dx pixels along screen x.
            Vector2 from = s.Cam.WorldToScreenPoint(new Vector3(0.9f, m[0], -0.5f));
            TestWorld.Drag(from, from + new Vector2(m[1], 0));
        }
    }

    /// <summary>In the kiln: fired by blowing, and finished (the message that pays).</summary>
    static void FireAndFinish(MakeScene s)
    {
        // The hand is clicked only if it shows, so this works with or without a kiln hint.
        if (s.On("hand")) s.Click("hand");
        s.Fire();
        s.Click("btnFinish");
    }

    /// <summary>Progress as after both tutorials were skipped in this run; kept: the order CharInfo holds.</summary>
    static void AfterTutorial(Order kept = null)
    {
        // Two increments move progress past both tutorials. A kept order then replaces the saved
        // one.
        CharInfo.Instance.IncCurrentTutorialProgress();
        CharInfo.Instance.IncCurrentTutorialProgress();
        if (kept != null) CharInfo.Instance.ChangeSavedOrder(kept);
    }

    /// <summary>Stars of the un-thrown pot against r1..r11, whose shapes lie at distances 100, 125, 140, 165, 190, 225, 320, 420, 280, 450, 350 from it.</summary>
    static readonly int[] CylinderStars = { 8, 7, 6, 5, 4, 3, 2, 0, 2, 0, 2 };

    static TexedManualMeshData SavedPiece(MakeScene s)
    {
        // Reads back the piece saved under TexedManualMesh, named after the wheel outer's Name
        // plus ".txt".
        return JsonUtility.FromJson<TexedManualMeshData>(Saved("TexedManualMesh", s.Lapei.mOutter.Name + ".txt"));
    }

    [Fact]
    public void J20_TutorialOrder_ThrowDecorateFireFinishPaysSavesAndGoesToIndex()
    {
        var s = Order();
        var info = CharInfo.Instance;
        // The first message on entering the first tutorial. Press(0) dismisses it.
        Assert.Equal(Text(233), s.Shows);
        s.Press(0);
        Assert.Equal(Text(209) + Text(157) + Text(189), s.O["title"].GetComponent<Text>().text);
        Assert.True(s.On("btnSkip", "preOrderModel") && s.Off("btnBack", "btnLapeiBurn"));
        // The order starts at 6 stars before any throw.
        Assert.Equal(6, Stars(s));
        Assert.False(Enabled(s, "btnDraw"));
        Assert.True(s.On("hit1", "txtT1Des") && s.Off("hit2", "p1"));

        // throwing toward the order's shape: the stars rise past 6, Draw unlocks with its pointer; the touch hints go
        Throw(s, "1,300");
        Assert.Equal(8, Stars(s));
        Assert.True(s.On("p1", "hit2") && s.Off("hit1") && Enabled(s, "btnDraw"));
        Throw(s, "1,300");
        Assert.True(s.Off("hit2", "txtT1Des") && s.On("hit0"));

        // Draw: decorating, the order model hides; the pointers lead on to the stripe and the kiln
        s.Click("btnDraw");
        Assert.True(s.On("editUI", "p2") && s.Off("lapeiUI", "preOrderModel", "p1", "btnDecalBurn"));
        s.Click("btnColor");
        s.Pick("colorContent", 1);
        Assert.Equal(9, Stars(s));
        s.Click("btnTexture");
        Assert.True(s.On("p3") && s.Off("p2"));
        s.Pick("narrowTextureContent", 2);
        s.Pick("narrowColorContent", 5);
        TestWorld.Tap(At(s, 1.05f));
        Assert.True(s.On("p4", "btnDecalBurn") && s.Off("p3"));
        Assert.Equal(10, Stars(s));

        // the first tutorial's kiln always changes the glaze, which doubles the pay: 10 stars = 100 x 2 x 2
        int gold = info.Gold;
        // Gold is read just before the kiln, so the assertion isolates the pay of this order.
        s.Click("btnDecalBurn");
        Assert.True(s.On("imgBackgroundBurn") && s.Off("p4", "ImageModel", "title", "btnDraw", "imgHeader"));
        FireAndFinish(s);
        Assert.Equal(gold + 400, info.Gold);
        Assert.Equal(string.Format(Text(213), 400), s.Shows);
        string name = s.Lapei.mOutter.Name;
        Assert.Equal(new[] { name }, info.OrderModels);
        // The finished order is recorded with colour 54, shape 1 and 10 stars. Colour 54 is
        // colour-grid index 1 plus 53, matching the Pick above.
        Assert.Equal((54, 1, 10), (info.OrderColorID.Single(), info.OrderShapeID.Single(), info.OrderStars.Single()));
        Assert.Equal((54, 48), (SavedPiece(s).glazeColorID, SavedPiece(s).kilnChangeType));
        Assert.NotEmpty(Saved("thumbnails", name + ".png"));
        s.Press(0);
        // Pressing the pay message moves progress to the second tutorial and leaves for Index.
        Assert.Equal(2, info.GetCurrentTutorial());
        Assert.Equal("Index", SceneManager.GetActiveScene().name);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void J20_SecondTutorial_HintsFollowEachStepAndEveryStripeCounts()
    {
        // One increment before building makes the scene open on the second tutorial.
        var s = Order(() => CharInfo.Instance.IncCurrentTutorialProgress());
        var info = CharInfo.Instance;
        var des = s.O["txtDes"].GetComponent<Text>();
        Assert.Equal(Text(263), s.Shows);
        s.Press(0);
        Assert.Equal(Text(209) + Text(157) + Text(186), s.O["title"].GetComponent<Text>().text);
        Assert.Equal(3, Stars(s));
        Assert.False(Enabled(s, "btnDraw"));
        Throw(s, "0.6,300;1.6,-300");
        Assert.Equal(8, Stars(s));
        Assert.True(s.On("toDraw") && Enabled(s, "btnDraw"));

        s.Click("btnDraw");
        Assert.True(s.On("toGlaze") && s.Off("toDraw", "btnDecalBurn"));
        s.Click("btnColor");
        Assert.True(s.On("toColor") && s.Off("toGlaze"));
        s.Pick("colorContent", 1);
        Assert.True(s.On("p1") && s.Off("toColor"));
        // the glaze matches, the order's two stripes are still missing: one colour star of two
        Assert.Equal(9, Stars(s));
        s.Click("btnTexture");
        Assert.True(s.On("p2") && s.Off("p1"));
        // On the 1080 by 1920 reference screen, p2 sits at (576, 1500). The wide-screen test
        // expects a different x.
        Assert.Equal((Text(218), new Vector2(576, 1500)), (des.text, s.O["p2"].GetComponent<RectTransform>().anchoredPosition));
        s.Pick("narrowTextureContent", 2);
        Assert.True(s.On("p3") && s.Off("p2") && des.text == Text(219));
        s.Pick("narrowColorContent", 5);
        Assert.True(s.On("p4") && s.Off("p3") && des.text == Text(220));
        // The first stripe, at height 0.55, leaves the score at 9. The second, at 1.05, brings it
        // to 10.
        TestWorld.Tap(At(s, 0.55f));
        Assert.True(s.On("p5", "btnDecalBurn") && s.Off("p4") && des.text == Text(221));
        Assert.Equal(9, Stars(s));
        TestWorld.Tap(At(s, 1.05f));
        Assert.Equal(10, Stars(s));
        // After 5.6 seconds the p5 pointer is expected to have gone by itself.
        Player.Run(5.6f);
        Assert.True(s.Off("p5"));

        int gold = info.Gold;
        s.Click("btnDecalBurn");
        Assert.True(s.On("p6"));
        Player.Run(3.5f);
        Assert.True(s.Off("p6"));
        FireAndFinish(s);
        // The pay doubles from 200 to 400 when the saved piece has a non-zero kilnChangeType.
        int pay = SavedPiece(s).kilnChangeType != 0 ? 400 : 200;
        Assert.Equal((gold + pay, string.Format(Text(234), pay)), (info.Gold, s.Shows));
        Assert.Equal((54, 3, 10), (info.OrderColorID.Single(), info.OrderShapeID.Single(), info.OrderStars.Single()));
        s.Press(0);
        Assert.True(info.IsTutorialEnd());
        // After the second tutorial, the saved order's namePath is cleared to an empty string.
        Assert.Equal("", info.SavedOrder.namePath);
        Assert.Equal("Index", SceneManager.GetActiveScene().name);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void J20_Skip_AsksThenLeavesEachTutorial_ThenARandomOrder()
    {
        var s = Order();
        var info = CharInfo.Instance;
        s.Press(0);
        // Skip does not leave at once. It opens a box with its own title and text.
        s.Click("btnSkip");
        Assert.Equal((Text(335), Text(336)), (s.Box.txtTitle.text, s.Shows));
        // Button 1 turns the skip down: the scene stays Order and progress stays at 1.
        s.Press(1);
        Assert.Equal(("Order", 1), (SceneManager.GetActiveScene().name, info.GetCurrentTutorial()));
        s.Click("btnSkip");
        // Button 0 accepts the skip, moving progress to 2 and going to Index.
        s.Press(0);
        Assert.Equal(("Index", 2), (SceneManager.GetActiveScene().name, info.GetCurrentTutorial()));

        // the next visit brings the second tutorial; skipped too, the tutorial ends and the next order is a random one
        s = Order();
        Assert.Equal(Text(263), s.Shows);
        s.Press(0);
        s.Click("btnSkip");
        s.Press(0);
        Assert.True(info.IsTutorialEnd());
        Assert.Equal("Index", SceneManager.GetActiveScene().name);
        s = Order();
        Assert.Equal(Text(267), s.Shows);
        // Once the tutorial has ended, the saved order is a random one named r followed by digits.
        Assert.Matches("^r[0-9]+$", info.SavedOrder.namePath);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void J20_RandomOrder_KeptInCharInfo_PictureDragsAndZooms_TheGlazedPiecePays()
    {
        var s = Order(() => AfterTutorial());
        var info = CharInfo.Instance;
        Assert.Equal(Text(267), s.Shows);
        s.Press(0);
        Assert.True(info.EverEnteredQuest);
        var order = info.SavedOrder;
        // k is the number after the leading r, so r3 gives 3. It indexes CylinderStars and the
        // title text.
        int k = int.Parse(order.namePath.Substring(1));
        Assert.Equal("r" + k, order.namePath);
        // The title joins three text items. The middle one is the order's colorId plus 103 and the
        // last is 183 plus k.
        Assert.Equal(Text(209) + Text(order.colorId + 103) + Text(183 + k), s.O["title"].GetComponent<Text>().text);
        Assert.True(s.On("btnBack") && s.Off("btnSkip"));
        Assert.Equal(CylinderStars[k - 1], Stars(s));

        // the order picture follows the finger, eases back inside the left edge, and a pinch zooms it (at most 2x)
        var img = s.O["ImageModel"].GetComponent<RectTransform>();
        var ui = s.O["orderCanvas"].GetComponent<UIOrder>();
        PointerEventData At(float x, float y) { return new PointerEventData(null) { position = new Vector2(x, y), pointerEnter = img.gameObject }; }
        img.anchoredPosition = new Vector2(500, 900);
        // The press at (520, 950) on a picture at (500, 900) gives an offset of (20, 50).
        ui.OnPointerDown(At(520, 950));
        ui.OnDrag(At(30, 850));
        Assert.Equal(new Vector2(10, 800), img.anchoredPosition);
        // The drag to (30, 850) minus that offset puts the picture at (10, 800). After release,
        // 1.1 seconds later, it is expected to have eased to (20, 800).
        ui.OnEndDrag(At(30, 850));
        Player.Run(1.1f);
        Assert.Equal(new Vector2(20, 800), img.anchoredPosition);
        // Spreading from 200 to 500 is a ratio of 2.5, so the scale is expected to stop at the 2x
        // limit.
        TestWorld.Pinch(new Vector2(540, 300), 200, 500);
        Assert.Equal(2f, img.localScale.x, 3);
        // while two fingers are down the picture does not follow a drag
        Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(440, 300), phase = TouchPhase.Began }, new Touch { fingerId = 1, position = new Vector2(640, 300), phase = TouchPhase.Began });
        Player.Frame();
        ui.OnDrag(At(300, 850));
        Assert.Equal(new Vector2(20, 800), img.anchoredPosition);
        Input.SetTouches();
        Player.Frame();

        // the order's glaze adds 2 stars; fired and finished, the gold follows the stars, doubled for a kiln change
        s.Click("btnDraw");
        s.Click("btnColor");
        // Colour-grid index is colorId minus 53, the same mapping that gave colour 54 from index 1
        // in the first tutorial.
        s.Pick("colorContent", order.colorId - 53);
        int stars = Stars(s);
        Assert.Equal(CylinderStars[k - 1] + 2, stars);
        int gold = info.Gold;
        s.Click("btnDecalBurn");
        FireAndFinish(s);
        // Fewer than 6 stars pays a flat 10, otherwise 10 per star. That sum is doubled, then
        // doubled again for a kiln change. For example, 7 stars with no change pays 7 x 10 x 2 =
        // 140.
        int pay = (stars < 6 ? 10 : stars * 10) * 2 * (SavedPiece(s).kilnChangeType != 0 ? 2 : 1);
        Assert.Equal((gold + pay, string.Format(Text(212), pay)), (info.Gold, s.Shows));
        Assert.Equal((order.colorId, k, stars), (info.OrderColorID.Single(), info.OrderShapeID.Single(), info.OrderStars.Single()));
        s.Press(0);
        // A finished random order counts once and clears the saved order.
        Assert.Equal((1, ""), (info.GetFinishedOrderNum(), info.SavedOrder.namePath));
        Assert.Equal("Index", SceneManager.GetActiveScene().name);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void J20_Stars_ShapeBandsAndColourMatch()
    {
        // the shape: the un-thrown pot against kept orders r1..r8, one per band (8, 7, 6, 5, 4, 3, 2, 0 stars)
        MakeScene s = null;
        for (int k = 1; k <= 8; k++)
        {
            // Each band is checked in a fresh world, with order rk kept in CharInfo before the
            // scene is built.
            TestWorld.Reset();
            var kept = new Order("r" + k, "?");
            s = Order(() => AfterTutorial(kept));
            Assert.Equal(Text(209) + Text(kept.colorId + 103) + Text(183 + k), s.O["title"].GetComponent<Text>().text);
            Assert.Equal(CylinderStars[k - 1], Stars(s));
            Assert.Empty(Player.Exceptions);
        }

        // a coloured order: another glaze 0, its glaze 2, its glaze with a stripe the order has not 1
        int colour = CharInfo.Instance.SavedOrder.colorId;
        s.Press(0);
        s.Click("btnDraw");
        s.Click("btnColor");
        // Picks a glaze that is not the order's. Index 11 is colour 64, so an order of colour 64
        // gets index 10 instead.
        s.Pick("colorContent", colour == 64 ? 10 : 11);
        Assert.Equal(0, Stars(s));
        // The order's own glaze, at colour minus 53, gives 2 stars. A stripe the order lacks then
        // drops the score to 1.
        s.Pick("colorContent", colour - 53);
        Assert.Equal(2, Stars(s));
        s.Click("btnTexture");
        s.Pick("narrowTextureContent", 2);
        TestWorld.Tap(At(s, 1.05f));
        Assert.Equal(1, Stars(s));

        // an uncoloured order: 2 until Draw resets the glaze, then 1 while the stripes match (none), 0 with a stripe
        TestWorld.Reset();
        // Passing false as the third argument keeps r8 as an uncoloured order.
        s = Order(() => AfterTutorial(new Order("r8", "?", false)));
        Assert.Equal(2, Stars(s));
        s.Click("btnDraw");
        // Draw resets the glaze, and the score falls from 2 to 1.
        Assert.Equal(1, Stars(s));
        s.Click("btnTexture");
        s.Pick("narrowTextureContent", 2);
        TestWorld.Tap(At(s, 1.05f));
        Assert.Equal(0, Stars(s));

        // stars added several at once stop at ten
        var shown = s.O["stars"].GetComponent<UIStarDisplay>();
        // Adding 3 to 9 would give 12, but the display is expected to stop at 10.
        shown.DisplayStars(9);
        shown.AddStar(3);
        Assert.Equal(10, shown.currentDisplayedStars);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void J20_SecondTutorial_StripePointerOnAWideScreen()
    {
        // a 3:4 screen against the 1080x1920 reference: the pointer is placed by the larger ratio, 4/3
        var s = Order(() => { CharInfo.Instance.IncCurrentTutorialProgress(); Screen.SetResolution(1440, 1920, true); });
        s.Press(0);
        Throw(s, "0.6,300;1.6,-300");
        s.Click("btnDraw");
        s.Click("btnColor");
        s.Pick("colorContent", 1);
        s.Click("btnTexture");
        // x becomes 576 x 3/4 = 432, while y stays 1500.
        Assert.Equal(new Vector2(432, 1500), s.O["p2"].GetComponent<RectTransform>().anchoredPosition);
        Assert.Empty(Player.Exceptions);
    }
}

/*
 * Drives the game's purchase pages in xUnit tests against an in-process test server, covering the
 * customized order and the glaze shop. Each test boots the first scene, builds a page's UI tree by
 * hand with the small Add helpers, wires the page component's fields while the page is inactive,
 * then activates it. From there it clicks buttons and types into inputs, while TestWorld.RunUntil
 * pumps frames until a condition holds or the time runs out. Payments go through PayPal(), which
 * matches the newest "unity.pay" message to a server order by its trade info and waits for the
 * reply to be handled. In these flows an unapproved payment ends "cancelled", and one preceded by
 * AndroidMessageCenter.ApproveNextPayment ends "paid".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using dorlaTor;
using Models;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using zenvino.sd.com.zenvino;
using Object = UnityEngine.Object;
using static TestWorld;

/// <summary>Real-money purchases: the customized order (J17) and the glaze shop (J32).</summary>
public class PayingTests : GameTest
{
    /// <summary>
    /// Shorthand for the shared test server, whose accounts, orders, uploads and request log the
    /// tests read and count before and after actions.
    /// </summary>
    static GameServer.Server Server { get { return TestWorld.Server; } }

    /// <summary>A new object named name under parent, with the given components.</summary>
    static GameObject Add(Transform parent, string name, params Type[] types)
    {
        // SetParent with worldPositionStays false keeps the new object's local transform as
        // created instead of adjusting it to the parent.
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        foreach (var t in types) go.AddComponent(t);
        return go;
    }

    /// <summary>
    /// Returns the component of type T that Add just put on the new object.
    /// </summary>
    static T Add<T>(Transform parent, string name) where T : Component { return Add(parent, name, typeof(T)).GetComponent<T>(); }
    /// <summary>
    /// The Image is added before the Button so the button has a graphic to drive.
    /// </summary>
    static Button Button(Transform parent, string name) { return Add(parent, name, typeof(Image), typeof(Button)).GetComponent<Button>(); }
    static GameObject Btn(Transform parent, string name) { return Button(parent, name).gameObject; }
    /// <summary>
    /// Deactivates and returns the same object so creation and hiding can be chained in one
    /// expression.
    /// </summary>
    static GameObject Off(GameObject go) { go.SetActive(false); return go; }
    /// <summary>
    /// Returns null when no active PayBox exists, which the tests use to tell whether the pay box
    /// is open or closed.
    /// </summary>
    static PayBox Pay() { return Object.FindObjectOfType<PayBox>(); }

    /// <summary>The server, the boot (its GameMain hands the native replies on), then a Canvas holding an inactive page.</summary>
    static GameObject Boot(string page)
    {
        // Reads the server property before anything else and discards the value.
        _ = Server;
        // The scene name is taken before the build so the wait below can detect the change to a
        // different scene.
        string first = SceneManager.GetActiveScene().name;
        GamePlayer.FirstScene.Build();
        Assert.True(TestWorld.RunUntil(() => SceneManager.GetActiveScene().name != first, 10f));
        // Created after the scene change, so the ConfigManager lives in the newly active scene.
        new GameObject("ConfigManager").AddComponent<ConfigManager>();
        // The page starts inactive under a fresh Canvas, so callers can wire its fields before
        // activation starts the page's own setup.
        return Off(Add(new GameObject("Canvas", typeof(Canvas)).transform, page));
    }

    /// <summary>An account registered on the server, stored as the logged-in user.</summary>
    static void LogIn(string name, string shop = "")
    {
        // The form post blocks on Result until the server replies, so the account exists in
        // Server.Accounts by the next line.
        using (var http = new HttpClient())
            http.PostAsync(Server.BaseUrl + "/handler/User/UserHandler.ashx", new FormUrlEncodedContent(
                new Dictionary<string, string> { ["method"] = "Register", ["account"] = name, ["password"] = "x" })).Result.Dispose();
        var a = Server.Accounts[name];
        // Name, phone and address all get the shop value; LogIn("pay-potter", "Mei") stores "Mei"
        // in each, which the order form then shows pre-filled.
        UserStore.SynCurrentUser(new User { Id = a.Id, Type = 1, UserName = name, Token = a.Token, ShopName = shop, ShopPhone = shop, ShopAddress = shop });
    }

    static void Register(string name)
    {
        // Needs a RegisterBox already in the scene; the name field gets the account name and both
        // password fields get "secret".
        var reg = Object.FindObjectOfType<RegisterBox>();
        foreach (var f in new[] { reg.inputRegisterName, reg.inputRegisterPwd, reg.inputRegisterPwdRe }) f.Type(f == reg.inputRegisterName ? name : "secret");
        reg.btnRegist.onClick.Invoke();
        // Registration counts as done only once UserStore reports a login, within 5 seconds.
        Assert.True(TestWorld.RunUntil(UserStore.IsLogin, 5f));
    }

    /// <summary>PayPal in the open PayBox: the order created, its trade info to billing, the reply handled.</summary>
    static GameServer.Order PayPal()
    {
        // The count is taken before the click so the wait below reacts to a new message, not to
        // one from an earlier PayPal call in the same test.
        int sent = TestWorld.Sent("unity.pay").Count;
        Player.Frame();
        Pay().btnPayPal.onClick.Invoke();
        Assert.True(TestWorld.RunUntil(() => TestWorld.Sent("unity.pay").Count > sent, 5f));
        var pay = TestWorld.Sent("unity.pay").Last();
        // The message's first parameter must be "1"; its second is the trade info, which Single
        // matches to exactly one server order and throws on none or several.
        Assert.Equal("1", pay.p1);
        string id = Server.Orders.Values.Single(o => o.TradeInfo == pay.p2).Id;
        // Waits until the native reply has been handled and the order has left "unpaid", then
        // returns the order as the server now holds it.
        Assert.True(TestWorld.RunUntil(() => Server.Orders[id].State != "unpaid", 5f));
        return Server.Orders[id];
    }

    // ---------------------------------------------------------------- J17 customized order

    /// <summary>A finished piece's picture, the "customized" page of the Index scene, shown.</summary>
    static IndexUIOrder BuildOrderPage()
    {
        var page = Boot("customized").transform;
        // A 24 by 24 PNG stands in for the finished piece; the thumbnail width check and the
        // uploaded bytes are compared against this file.
        Directory.CreateDirectory(qhConsts.Path.ModelShotPath);
        File.WriteAllBytes(qhConsts.Path.ModelShotPath + "mesh_1.png", new Texture2D(24, 24).EncodeToPNG());
        Singleton<CharInfo>.Instance.AddOrderModel("mesh_1");
        var o = page.gameObject.AddComponent<IndexUIOrder>();
        o.imgThumbnail = Add<Image>(page, "thumbnail");
        o.btnBack = Button(page, "btnBack");
        o.btnAddNum = Button(page, "btnAdd");
        o.btnReduceNum = Button(page, "btnReduce");
        o.btnSubmit = Button(page, "btnSubmit");
        o.btnAgreement = Button(page, "btnAgreement");
        o.agreement = Off(Add(page, "agreement"));
        o.textNum = Add<Text>(page, "num");
        o.textNickname = Add<Text>(page, "nickname");
        o.textTotalMoney = Add<Text>(page, "total");
        o.textAdvance = Add<Text>(page, "advance");
        o.inputName = Add<InputField>(page, "name");
        o.inputPhone = Add<InputField>(page, "phone");
        o.inputFacebook = Add<InputField>(page, "facebook");
        o.inputAddress = Add<InputField>(page, "address");
        o.toggleAgreement = Add<Toggle>(page, "agree");
        o.tgToggles = Add<ToggleGroup>(page, "studios");
        var detail = o.sutdioDetail = Off(Add(page, "studioDetail"));
        o.detailContent = Add(detail.transform, "content");
        o.scrollbar = Add<Scrollbar>(detail.transform, "scrollbar");
        o.imgDetailThumbnail = Add<Image>(detail.transform, "head");
        o.textDetailTitle = Add<Text>(detail.transform, "title");
        // Activation starts the page loading; the wait needs three studio toggles and a filled
        // advance text before the page is handed back.
        page.gameObject.SetActive(true);
        Assert.True(TestWorld.RunUntil(() => o.tgToggles.transform.childCount == 3 && o.textAdvance.text != "", 5f));
        return o;
    }

    [Fact]
    public void J17_CustomizedOrder_UnpaidMarksOrderKeepsForm_ThenPaidVerifiesAndClears()
    {
        // Logging in with shop "Mei" gives the stored user info that fills name, phone and
        // address.
        LogIn("pay-potter", "Mei");
        var o = BuildOrderPage();
        var studios = o.tgToggles.GetComponentsInChildren<Toggle>();
        Assert.Equal(new[] { "青瓷窑工作室", "青花工坊", "红泥小屋" }, studios.Select(t => t.GetComponentInChildren<Text>().text));
        // The first studio is selected by default, and its advance text is checked next.
        Assert.True(studios[0].isOn);
        Assert.Equal("￥50", o.textAdvance.text);
        Assert.Equal(("Mei", "Mei", "Mei"), (o.inputName.text, o.inputPhone.text, o.inputAddress.text));
        Assert.Equal(LangManager.GetTextItem(281) + LangManager.GetTextItem(282), o.textNickname.text);
        Assert.Equal(24, o.imgThumbnail.sprite.texture.width);
        // The cover pictures arrive by WWW and go into the image cache.
        Assert.True(TestWorld.RunUntil(() => o.tgToggles.GetComponentsInChildren<Image>().All(i => i.sprite != null && i.sprite.texture.width == 64), 5f));
        Assert.True(File.Exists(qhConsts.Path.OrderImagePathName + "studio3_cover.png"));

        // The second studio: chosen by its toggle; its detail with its two pictures.
        studios[1].isOn = true;
        Assert.Equal("￥80<size=50> +</size>", o.textTotalMoney.text);
        // The detail opens through the "bg" button inside the toggle, not through the toggle
        // itself.
        o.tgToggles.transform.GetChild(1).Find("bg").GetComponent<Button>().onClick.Invoke();
        Assert.True(TestWorld.RunUntil(() => o.detailContent.transform.childCount == 2 && o.imgDetailThumbnail.sprite != null, 5f));
        Assert.True(o.sutdioDetail.activeSelf);
        Assert.Equal("青花工坊", o.textDetailTitle.text);
        Assert.True(File.Exists(qhConsts.Path.OrderImagePathName + "studio2_pic2.png"));
        // Shown again, the pictures come from the cache.
        int fetched = Server.Requests.Count(r => r.Path.StartsWith("/img/"));
        o.btnBack.onClick.Invoke();
        o.tgToggles.transform.GetChild(1).Find("bg").GetComponent<Button>().onClick.Invoke();
        Player.Run(0.5f);
        Assert.Equal((2, fetched), (o.detailContent.transform.childCount, Server.Requests.Count(r => r.Path.StartsWith("/img/"))));
        // The first studio left while its pictures load, the third opened: only the third's picture is listed.
        o.btnBack.onClick.Invoke();
        // The first studio's detail opens and is left as soon as its title appears, while its
        // pictures may still be loading.
        o.tgToggles.transform.GetChild(0).Find("bg").GetComponent<Button>().onClick.Invoke();
        Assert.True(TestWorld.RunUntil(() => o.textDetailTitle.text == "青瓷窑工作室", 5f));
        o.btnBack.onClick.Invoke();
        o.tgToggles.transform.GetChild(2).Find("bg").GetComponent<Button>().onClick.Invoke();
        Player.Run(2f);
        // After 2 seconds the third studio's detail holds one picture, so late pictures from the
        // first studio have not been added to it.
        Assert.Equal(("红泥小屋", 1), (o.textDetailTitle.text, o.detailContent.transform.childCount));
        o.btnBack.onClick.Invoke();
        Assert.False(o.sutdioDetail.activeSelf);
        Assert.True(o.gameObject.activeSelf);

        // Quantity stays within 1..100.
        for (int i = 0; i < 101; i++) o.btnAddNum.onClick.Invoke();
        Assert.Equal("100", o.textNum.text);
        for (int i = 0; i < 101; i++) o.btnReduceNum.onClick.Invoke();
        Assert.Equal("1", o.textNum.text);
        o.btnAddNum.onClick.Invoke();
        o.btnAddNum.onClick.Invoke();
        Assert.Equal(("3", "￥240<size=50> +</size>"), (o.textNum.text, o.textTotalMoney.text));

        // Name, phone and address are already filled from the login, so the Facebook field and the
        // agreement are all the submit button still needs.
        o.inputFacebook.Type("mei.fb");
        Assert.False(o.btnSubmit.interactable);
        o.toggleAgreement.isOn = true;
        Assert.True(o.btnSubmit.interactable);
        o.btnSubmit.onClick.Invoke();
        Assert.True(TestWorld.RunUntil(() => Pay() != null, 5f));
        var unpaid = PayPal();
        // The recorded total is 50, the advance shown earlier, not 3 × 80; ItemId 2 is the second
        // studio chosen above.
        Assert.Equal(("customized", 2, 3, 50m, "mei.fb"), (unpaid.Kind, unpaid.ItemId, unpaid.Count, unpaid.Total, unpaid.Facebook));
        // The upload key is the part of the product picture's file name before the first
        // underscore, and its data must equal the piece's PNG bytes.
        Assert.Equal(File.ReadAllBytes(qhConsts.Path.ModelShotPath + "mesh_1.png"), Server.Uploads[Path.GetFileName(unpaid.ProductPic).Split('_')[0]].Data);
        Assert.Equal("cancelled", unpaid.State);
        // After a cancelled payment the form keeps its input and stays submittable, and the pay
        // box stays open for another try.
        Assert.Equal(("Mei", "mei.fb", "3", true), (o.inputName.text, o.inputFacebook.text, o.textNum.text, o.btnSubmit.interactable));
        Assert.NotNull(Pay());

        // Paid this time: a second order, verified with its signature; the form is cleared.
        AndroidMessageCenter.ApproveNextPayment("PAYID-1");
        var paid = PayPal();
        Assert.Equal(("paid", "PAYID-1"), (paid.State, paid.PayId));
        // A paid order clears the form: the inputs are emptied, the quantity goes back to 1, and
        // the agreement and submit are off.
        Assert.Equal(("", "", "1", false, false), (o.inputName.text, o.inputFacebook.text, o.textNum.text, o.toggleAgreement.isOn, o.btnSubmit.interactable));
        Assert.Equal(LangManager.GetTextItem(331), Box().txtContent.text);
        Player.Frame();
        // The message box's first button closes it, and the pay box must then be gone within 3
        // seconds.
        Box().btnList[0].onClick.Invoke();
        Assert.True(TestWorld.RunUntil(() => Pay() == null, 3f));
        // Any exception logged by the game during the test fails it here.
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void J17_IncompleteFormKeepsSubmitOff_LoggedOutUserRegistersBeforeUpload()
    {
        var o = BuildOrderPage();
        o.inputName.Type("Mei");
        o.inputPhone.Type("555-0101");
        o.inputAddress.Type("1 Kiln Lane");
        o.toggleAgreement.isOn = true;
        // With everything but Facebook filled, submit stays off.
        Assert.False(o.btnSubmit.interactable);
        o.inputFacebook.Type("mei.fb");
        Assert.True(o.btnSubmit.interactable);
        // Unticking the agreement turns submit off again.
        o.toggleAgreement.isOn = false;
        Assert.False(o.btnSubmit.interactable);
        o.toggleAgreement.isOn = true;
        // Clearing the address by assignment rather than typing must also turn submit off.
        o.inputAddress.text = "";
        Assert.False(o.btnSubmit.interactable);
        o.inputAddress.Type("1 Kiln Lane");
        Assert.True(o.btnSubmit.interactable);

        // Nothing is logged in, so the submit must neither upload the picture nor open the pay
        // box.
        int uploads = Server.Uploads.Count;
        o.btnSubmit.onClick.Invoke();
        Player.Run(1f);
        Assert.Equal(uploads, Server.Uploads.Count);
        Assert.Null(Pay());
        // Registering through the box continues the submit, producing one upload and then the pay
        // box.
        Register("pay-newcomer");
        Assert.True(TestWorld.RunUntil(() => Pay() != null, 5f));
        Assert.Equal(uploads + 1, Server.Uploads.Count);
        var order = PayPal();
        // ItemId 1 because the first studio stayed selected; the order belongs to the newly
        // registered account.
        Assert.Equal((Server.Accounts["pay-newcomer"].Id, 1, "Mei", "cancelled"), (order.UserId, order.ItemId, order.Buyer, order.State));

        // Shown again once the piece's picture is gone: the studios are asked for again all the same.
        o.gameObject.SetActive(false);
        // The piece's picture is deleted while the page is hidden, so showing it again runs setup
        // without that file.
        File.Delete(qhConsts.Path.ModelShotPath + "mesh_1.png");
        int lists = Server.Requests.Count(r => r.Method == "GetStudioList");
        o.gameObject.SetActive(true);
        // The studio list request must be counted again even though the picture is missing.
        Assert.True(TestWorld.RunUntil(() => Server.Requests.Count(r => r.Method == "GetStudioList") > lists, 5f));
        Assert.Empty(Player.Exceptions);
    }

    // ---------------------------------------------------------------- J32 glaze shop

    /// <summary>The WorkShop scene: list, detail, buyer info and confirm pages; shown once the list is in.</summary>
    static UIWorkShop BuildShop()
    {
        // Each of the four pages is created inactive with its component added, so only the list
        // shows once the page is activated.
        var page = Boot("workshop").transform;
        var w = page.gameObject.AddComponent<UIWorkShop>();
        var list = (w.pageList = Add(page, "list")).transform;
        w.txtNoproduct = Off(Add(list, "noProduct"));
        w.btnBack = Btn(page, "btnBack");
        w.btnOrder = Btn(page, "btnOrder");
        Add<Text>(w.btnOrder.transform, "text");
        w.btnRefresh = Off(Btn(list, "btnRefresh"));
        w.transContect = Add<RectTransform>(list, "content");
        // The content starts 1000 by 400; the shop resizes its height from the item count, which
        // later checks read.
        w.transContect.GetComponent<RectTransform>().sizeDelta = new Vector2(1000, 400);
        w.tabs = Add(list, "tabs");
        // The tab template stays inactive outside the list; the keyword tabs that appear under
        // tabs are counted by the wait below.
        w.objTab = Off(Add(page, "tab", typeof(Toggle)));
        Add<Text>(w.objTab.transform, "label");
        w.btnPriceSort = Button(list, "btnPrice");
        w.btnSaleSort = Button(list, "btnSale");
        w.priceValue = Add<CanvasGroup>(list, "priceValue");
        w.saleValue = Add<CanvasGroup>(list, "saleValue");
        w.priceAsc = Add(list, "priceAsc"); w.priceDesc = Add(list, "priceDesc");
        w.saleAsc = Add(list, "saleAsc"); w.saleDesc = Add(list, "saleDesc");

        var d = Off(w.pageDetail = Add(page, "detail")).AddComponent<UIWorkShopItemDetail>();
        d.btnBack = Btn(d.transform, "btnBack");
        d.btnBuy = Btn(d.transform, "btnBuy");
        d.btnCustomService = Btn(d.transform, "btnService");
        d.imgPics = Off(Add(d.transform, "pic"));
        Add<Image>(d.imgPics.transform, "img");
        d.imgHomePage = Add(d.transform, "home", typeof(Image));
        d.txtName = Add<Text>(d.transform, "name");
        d.txtPrice = Add<Text>(d.transform, "price");
        d.transContent = Add<RectTransform>(d.transform, "content");

        var i = Off(w.pageInfo = Add(page, "info")).AddComponent<UIWorkShopInfo>();
        i.btnBack = Btn(i.transform, "btnBack");
        i.btnFinish = Btn(i.transform, "btnFinish");
        i.txtUser = Add<InputField>(i.transform, "user");
        i.txtphoneNum = Add<InputField>(i.transform, "phone");
        i.txtEmail = Add<InputField>(i.transform, "email");
        i.txtAddress = Add<InputField>(i.transform, "address");

        var c = Off(w.pageConfirm = Add(page, "confirm")).AddComponent<UIWorkShopComfirm>();
        c.btnBack = Btn(c.transform, "btnBack");
        c.btnConfirm = Btn(c.transform, "btnConfirm");
        c.txtUserName = Add<Text>(c.transform, "user");
        c.txtUserAddress = Add<Text>(c.transform, "address");
        c.txtItemName = Add<Text>(c.transform, "item");
        c.txtTotalPriceTop = Add<Text>(c.transform, "totalTop");
        c.txtTotalPirceBot = Add<Text>(c.transform, "totalBottom");
        c.txtMessage = Add<InputField>(c.transform, "message");
        c.itemThumbnail = Add<Image>(c.transform, "thumbnail");
        c.btnPlus = Btn(c.transform, "btnPlus");
        c.btnMins = Btn(c.transform, "btnMinus");
        // The plus and minus images are the buttons' own Image components.
        c.imgPlus = c.btnPlus.GetComponent<Image>();
        c.imgMins = c.btnMins.GetComponent<Image>();
        c.txtNumber = Add<Text>(c.transform, "number");
        page.gameObject.SetActive(true);
        // Activation loads the list; the wait needs at least one item and one tab, then one more
        // frame passes before the shop is returned.
        Assert.True(TestWorld.RunUntil(() => w.transContect.childCount > 0 && w.tabs.transform.childCount > 0, 5f));
        Player.Frame();
        return w;
    }

    static UIWorkShopItem[] Items(UIWorkShop w) { return w.transContect.GetComponentsInChildren<UIWorkShopItem>(); }
    /// <summary>
    /// Single means the item names on the list must be unique.
    /// </summary>
    static UIWorkShopItem Item(UIWorkShop w, string name) { return Items(w).Single(i => i.txtItemName.text == name); }
    /// <summary>
    /// Price("98") gives "￥&lt;color=#d36325&gt;98&lt;/color&gt;", the rich text used for current
    /// prices.
    /// </summary>
    static string Price(string p) { return "￥<color=#d36325>" + p + "</color>"; }

    [Fact]
    public void J32_GlazeShop_LoginGate_BuyerInfo_Quantity_UnpaidStays_ThenPaidBackToList()
    {
        var w = BuildShop();
        // Buying while logged out shows message 324 instead of opening buyer info.
        Item(w, "天青开片釉").btnBuy.onClick.Invoke();
        Assert.Equal(LangManager.GetTextItem(324), Box().txtContent.text);
        Player.Frame();
        // The box's first button must lead to the RegisterBox that Register finds next.
        Box().btnList[0].onClick.Invoke();
        Register("pay-glazer");
        // After registering, the flow goes straight on to the buyer info page.
        Assert.True(w.pageInfo.activeSelf);
        Player.Frame();

        // The buyer info: the email is required too; a new account has none stored, so it is saved.
        var info = w.pageInfo.GetComponent<UIWorkShopInfo>();
        Assert.Equal("", info.txtUser.text);
        info.txtUser.Type("Mei Lin");
        info.txtphoneNum.Type("555-0101");
        info.txtAddress.Type("1 Kiln Lane");
        // Without an email, finishing shows message 320 with leading spaces, and the confirm page
        // stays closed.
        Press(info.btnFinish);
        Assert.Equal("       " + LangManager.GetTextItem(320), Box().txtContent.text);
        Assert.False(w.pageConfirm.activeSelf);
        Player.Frame();
        Box().btnList[0].onClick.Invoke();
        info.txtEmail.Type("mei@example.org");
        Press(info.btnFinish);
        // With the email filled, the info is saved: the stored shop name becomes "Mei Lin" and the
        // message box is gone.
        Assert.True(TestWorld.RunUntil(() => UserStore.GetShopName() == "Mei Lin" && Box() == null, 5f));
        var a = Server.Accounts["pay-glazer"];
        // The server account holds the saved name, phone and address.
        Assert.Equal(("Mei Lin", "555-0101", "1 Kiln Lane"), (a.ShopName, a.ShopPhone, a.ShopAddress));

        var c = w.pageConfirm.GetComponent<UIWorkShopComfirm>();
        Assert.True(w.pageConfirm.activeSelf);
        Player.Frame();
        // The confirm page joins name and phone with a space and shows the price for one piece.
        Assert.Equal(("Mei Lin 555-0101", "1 Kiln Lane", "天青开片釉", Price("98")), (c.txtUserName.text, c.txtUserAddress.text, c.txtItemName.text, c.txtTotalPriceTop.text));
        // Minus at one piece leaves the count at 1, and two pluses give 3; 3 × 98 = 294 then shows
        // in both total texts.
        Press(c.btnMins);
        Press(c.btnPlus);
        Press(c.btnPlus);
        Assert.Equal(("3", Price("294"), Price("294")), (c.txtNumber.text, c.txtTotalPriceTop.text, c.txtTotalPirceBot.text));
        c.txtMessage.Type("Gift wrap");
        Press(c.btnConfirm);
        var unpaid = PayPal();
        // Unlike the customized order, the glaze order's total is the full 294, and the buyer's
        // message is stored with it.
        Assert.Equal(("glaze", 2, 3, 294m, "Gift wrap", "cancelled"), (unpaid.Kind, unpaid.ItemId, unpaid.Count, unpaid.Total, unpaid.Message, unpaid.State));
        // After a cancelled payment the confirm and info pages stay open.
        Assert.True(w.pageConfirm.activeSelf && w.pageInfo.activeSelf);

        AndroidMessageCenter.ApproveNextPayment("PAYID-2");
        var paid = PayPal();
        Assert.Equal(("paid", "PAYID-2", 3), (paid.State, paid.PayId, paid.Count));
        // After a paid order every page but the list is closed.
        Assert.True(w.pageList.activeSelf && !w.pageInfo.activeSelf && !w.pageConfirm.activeSelf && !w.pageDetail.activeSelf);
        Assert.Equal(LangManager.GetTextItem(331), Box().txtContent.text);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void J32_GlazeShop_KeywordsSortAndListHeight_CachedThumbnails_Detail_ConfirmAnotherItem()
    {
        // The stored shop info from LogIn is what fills buyer info later without saving it again.
        LogIn("pay-browser", "Mei");
        var w = BuildShop();
        Assert.Equal(new[] { "青瓷", "蓝色", "开片", "哑光", "亮光" }, w.tabs.GetComponentsInChildren<Text>().Select(t => t.text));
        Assert.Equal(new[] { "钧红釉", "天青开片釉", "冰裂青瓷釉", "梅子青釉", "钴蓝釉", "草木灰哑光釉" }, Items(w).Select(i => i.txtItemName.text));
        var sky = Item(w, "天青开片釉");
        // Only the current price uses the colored format; the original price is plain.
        Assert.Equal((Price("98"), "￥128"), (sky.txtPrice.text, sky.txtOrgPrice.text));
        var height = w.transContect.GetComponent<RectTransform>();
        // Six items give 1200 and two items give 400, matching three rows of two and one row at
        // 400 each.
        Assert.Equal(1200f, height.sizeDelta.y);
        Assert.True(TestWorld.RunUntil(() => Items(w).All(i => i.LoadComplete), 5f));
        // Thumbnails are written to the workshop image folder as they load.
        Assert.True(File.Exists(qhConsts.Path.WorkshopImagePathName + "glaze6_thumb.png"));

        // Price (ascending now), then sales; the list keeps three rows of two.
        w.btnPriceSort.onClick.Invoke();
        // The wait covers the list being rebuilt after the sort press, and ends when the expected
        // item is first.
        Assert.True(TestWorld.RunUntil(() => Items(w).FirstOrDefault()?.txtItemName.text == "草木灰哑光釉", 5f));
        Assert.Equal(new[] { "草木灰哑光釉", "钴蓝釉", "梅子青釉", "冰裂青瓷釉", "天青开片釉", "钧红釉" }, Items(w).Select(i => i.txtItemName.text));
        Assert.Equal(1200f, height.sizeDelta.y);
        w.btnSaleSort.onClick.Invoke();
        // The wait needs all six items back and the expected second item, so a half-rebuilt list
        // is not read.
        Assert.True(TestWorld.RunUntil(() => Items(w).Length == 6 && Items(w)[1].txtItemName.text == "冰裂青瓷釉", 5f));
        Assert.Equal(new[] { "草木灰哑光釉", "冰裂青瓷釉", "天青开片釉", "梅子青釉", "钧红釉", "钴蓝釉" }, Items(w).Select(i => i.txtItemName.text));
        Assert.Equal(1200f, height.sizeDelta.y);

        // Keywords narrow the list: celadon gives two, with crackle one, with matte none.
        var tabs = w.tabs.GetComponentsInChildren<Toggle>();
        // Keyword tabs combine: the first alone gives two items, adding the third leaves one,
        // adding the fourth leaves none.
        tabs[0].isOn = true;
        Assert.True(TestWorld.RunUntil(() => Items(w).Length == 2, 5f));
        Assert.Equal(400f, height.sizeDelta.y);
        tabs[2].isOn = true;
        Assert.True(TestWorld.RunUntil(() => Items(w).Length == 1, 5f));
        tabs[3].isOn = true;
        Assert.True(TestWorld.RunUntil(() => Items(w).Length == 0, 5f));
        // With no items left, the no-product notice is shown.
        Assert.True(w.txtNoproduct.activeSelf);
        // Turning the first four tabs off restores all six items.
        foreach (var t in tabs.Take(4)) t.isOn = false;
        Assert.True(TestWorld.RunUntil(() => Items(w).Length == 6, 5f));
        Player.Frame();

        // The detail: name, price and the pictures under the home picture.
        Item(w, "梅子青釉").btnShowDetail.onClick.Invoke();
        var d = w.pageDetail.GetComponent<UIWorkShopItemDetail>();
        // The detail is ready when two images under its content have sprites.
        Assert.True(TestWorld.RunUntil(() => d.transContent.GetComponentsInChildren<Image>().Count(i => i.sprite != null) == 2, 5f));
        // The content height is asserted as 3 × 820 for this item.
        Assert.Equal(("梅子青釉", Price("68"), 3 * 820f), (d.txtName.text, d.txtPrice.text, d.transContent.GetComponent<RectTransform>().sizeDelta.y));
        Assert.True(File.Exists(qhConsts.Path.WorkshopImageDetailPathName + "glaze1_pic2.png") && d.imgHomePage.GetComponent<Image>().sprite.texture.width == 64);

        // Buy from the detail: the stored buyer info is filled in and not sent again.
        Press(d.btnBuy);
        var info = w.pageInfo.GetComponent<UIWorkShopInfo>();
        Player.Frame();
        // The stored shop name fills the user field, so only the email must be typed.
        Assert.Equal("Mei", info.txtUser.text);
        info.txtEmail.Type("mei@example.org");
        Press(info.btnFinish);
        var c = w.pageConfirm.GetComponent<UIWorkShopComfirm>();
        Player.Frame();
        Press(c.btnPlus);
        Press(c.btnPlus);
        // Two pluses from one piece give 3 × 68 = 204.
        Assert.Equal(("3", Price("204")), (c.txtNumber.text, c.txtTotalPriceTop.text));
        Assert.True(TestWorld.RunUntil(() => c.itemThumbnail.sprite != null, 5f));
        var thumbnail = c.itemThumbnail.sprite;
        // The server's shop name stays empty, so finishing did not send the stored info again.
        Assert.Equal("", Server.Accounts["pay-browser"].ShopName);

        // Back to the list, another item: its confirm page starts again at one piece.
        Press(c.btnBack);
        Press(info.btnBack);
        Press(d.btnBack);
        Item(w, "钴蓝釉").btnBuy.onClick.Invoke();
        // Finishing works without typing, since the info page kept the email entered before.
        Press(info.btnFinish);
        // The confirm page starts again at one piece with the new item's price.
        Assert.Equal(("钴蓝釉", "1", Price("45")), (c.txtItemName.text, c.txtNumber.text, c.txtTotalPriceTop.text));
        // The thumbnail must change to the new item's picture.
        Assert.True(TestWorld.RunUntil(() => c.itemThumbnail.sprite != thumbnail, 5f));

        // The next run takes the thumbnails from the cache.
        int fetched = Server.Requests.Count(r => r.Path.EndsWith("_thumb.png"));
        // After a restart the shop is built again; the thumbnail request count stays the same
        // because the thumbnails are read from the disk cache.
        TestWorld.Restart();
        w = BuildShop();
        Assert.True(TestWorld.RunUntil(() => Items(w).All(i => i.LoadComplete), 5f));
        Assert.Equal(fetched, Server.Requests.Count(r => r.Path.EndsWith("_thumb.png")));
        Assert.Empty(Player.Exceptions);
    }
}

/*
 * Drives the Welcome scene through an object tree built by hand, then checks the results.
 * BuildWelcome wires every WelcomeUIManager field while the Canvas is inactive, then switches it
 * on. Each test invokes button onClick handlers and types into fields. It then advances the player
 * with Player.Run or TestWorld.RunUntil until a condition holds, and checks UserStore, the test
 * server's recorded requests and click acks, live toasts and the active scene. Every test except
 * the policy one ends by asserting that Player.Exceptions is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using dorlaTor;
using Models;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using zenvino.sd.com.zenvino;
using Object = UnityEngine.Object;

public class WelcomeTests : GameTest
{
    /// <summary>A page of any scene that sends a request.</summary>
    class Page : MonoBehaviour { }

    /// <summary>
    /// Creates a child with the given components and sets its active state. Because types follow
    /// the bool, a caller must pass active explicitly to add components.
    /// </summary>
    static GameObject Child(GameObject parent, string name, bool active = true, params Type[] types)
    {
        var go = new GameObject(name, types);
        // Passing false keeps the child's local position, rotation and scale instead of adjusting
        // them to preserve its world placement.
        go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }

    static Button Btn(GameObject parent, string name) { return Child(parent, name, true, typeof(Button)).GetComponent<Button>(); }

    /// <summary>
    /// The Welcome scene: config, Canvas with the name panel over the story pane (active beneath
    /// it, so its typewriter has started before the story is asked to type) and the policy pane.
    /// </summary>
    static WelcomeUIManager BuildWelcome()
    {
        new GameObject("ConfigManager").AddComponent<ConfigManager>();
        var canvas = new GameObject("Canvas", typeof(Canvas));
        canvas.SetActive(false);
        // These child names are the paths that J12 looks up with Transform.Find, so renaming one
        // breaks those lookups.
        var story = Child(canvas, "paneStory");
        Child(story, "textStory", true, typeof(ShrinkText), typeof(Typewriter));
        Btn(story, "imgClose");
        Child(story, "imgGuide", false, typeof(Image));
        // imgOpen starts hidden with an active text child. J12 still reads it through the path
        // imgOpen/text, because Find also searches inactive children.
        Child(Child(story, "imgOpen", false, typeof(Image)), "text", true, typeof(Text));
        Child(story, "textNext", false, typeof(Text));
        Child(story, "textContinue", false, typeof(Text));
        story.AddComponent<StoryUIManager>();
        var name = Child(canvas, "panelName");
        var w = Child(canvas, "welcome").AddComponent<WelcomeUIManager>();
        w.panelName = name;
        w.paneStory = story;
        w.panePolicy = Child(canvas, "panePolicy");
        w.inputName = Child(name, "inputName", true, typeof(InputField)).GetComponent<InputField>();
        w.inputPassword = Child(name, "inputPassword", true, typeof(InputField)).GetComponent<InputField>();
        w.btnLogin = Btn(name, "btnLogin");
        // The login button starts disabled; J9 checks that it is enabled only once both the name
        // and the password are typed.
        w.btnLogin.interactable = false;
        w.btnGuest = Btn(name, "btnGuest");
        w.btnOpenRegist = Btn(name, "btnOpenRegist");
        w.btnFacebook = Btn(name, "btnFacebook");
        w.btnGoogle = Btn(name, "btnGoogle");
        w.btnQQ = Btn(name, "btnQQ");
        w.btnWeChat = Btn(name, "btnWeChat");
        w.btnSina = Btn(name, "btnSina");
        w.btnAllowPolicy = Btn(w.panePolicy, "btnAllowPolicy");
        w.btnRefusePolicy = Btn(w.panePolicy, "btnRefusePolicy");
        canvas.SetActive(true);
        // The caller gets the manager only after one frame has passed since activation.
        Player.Frame();
        return w;
    }

    /// <summary>
    /// Returns the text of every live Toast, or an empty list when there are none. Callers use
    /// Contains or Any, so order and duplicates do not matter.
    /// </summary>
    static List<string> Toasts() { return Object.FindObjectsOfType<Toast>().Select(t => t.content.text).ToList(); }

    /// <summary>
    /// Finds the RegisterBox, so it must run after btnOpenRegist has been clicked.
    /// </summary>
    static RegisterBox Fill(string name, string pwd, string pwdRe)
    {
        var box = Object.FindObjectOfType<RegisterBox>();
        box.inputRegisterName.Type(name);
        box.inputRegisterPwd.Type(pwd);
        box.inputRegisterPwdRe.Type(pwdRe);
        return box;
    }

    /// <summary>
    /// Counts the server's recorded requests by method. A test takes this count before acting and
    /// compares it after, so requests from earlier tests are ignored.
    /// </summary>
    static int Requests(string method) { return TestWorld.Server.Requests.Count(r => r.Method == method); }

    [Fact]
    public void J7_Policy_AcceptIsSaved_RefuseQuits()
    {
        var w = BuildWelcome();
        Assert.True(w.panePolicy.activeSelf);
        w.btnAllowPolicy.onClick.Invoke();
        Assert.False(w.panePolicy.activeSelf);
        Player.Frame();
        TestWorld.Restart();
        Assert.False(BuildWelcome().panePolicy.activeSelf);

        TestWorld.Reset();
        w = BuildWelcome();
        Assert.True(w.panePolicy.activeSelf);
        Assert.False(Player.HasQuit);
        // Refusing the policy makes the player quit, which the HasQuit check confirms.
        w.btnRefusePolicy.onClick.Invoke();
        Assert.True(Player.HasQuit);
    }

    [Fact]
    public void J8_Register_NewName_RegistersLogsInStoresUserAndOpensStory()
    {
        var server = TestWorld.Server;
        var w = BuildWelcome();
        w.btnOpenRegist.onClick.Invoke();
        var box = Fill("claymaker", "secret1", "secret1");
        Assert.True(box.btnRegist.interactable);
        box.btnRegist.onClick.Invoke();
        // RunUntil advances the player until the condition holds and returns false if the 5-second
        // limit passes first.
        Assert.True(TestWorld.RunUntil(UserStore.IsLogin, 5f));

        // The server keys username accounts by the plain name; compare this with the prefixed key
        // in J11.
        var account = server.Accounts["claymaker"];
        Assert.Equal(account.Id, UserStore.GetUserId());
        Assert.Equal(account.Token, UserStore.GetToken());
        Assert.True(w.paneStory.activeSelf);
        Assert.False(w.panelName.activeSelf);
        // In Unity, a destroyed component compares equal to null. This waits until the register
        // box has closed and the login click ack has arrived.
        Assert.True(TestWorld.RunUntil(() => box == null && server.ClickAcks.Contains(("login", account.Id.ToString())), 3f));
        Assert.Contains(("register", account.Id.ToString()), server.ClickAcks);
        Assert.Null(Object.FindObjectOfType<Loading>());
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void J8_Register_MismatchedPasswordsAndBannedWord_RefusedWithToast()
    {
        int sent = Requests("Register");
        BuildWelcome().btnOpenRegist.onClick.Invoke();
        var box = Fill("glazer", "secret1", "secret2");
        box.btnRegist.onClick.Invoke();
        // Text item 333 is the toast for mismatched passwords.
        Assert.Contains(LangManager.GetTextItem(333), Toasts());

        box.inputRegisterPwdRe.text = "secret1";
        // The field is emptied before typing so the new name does not build on the old one.
        box.inputRegisterName.text = "";
        box.inputRegisterName.Type("theIdiotKing");
        box.btnRegist.onClick.Invoke();
        // A banned word raises toast 274, empties the name field and disables the register button.
        Assert.Contains(LangManager.GetTextItem(274), Toasts());
        Assert.Equal("", box.inputRegisterName.text);
        Assert.False(box.btnRegist.interactable);
        // A banned word after an earlier letter of it is refused too.
        box.inputRegisterName.Type("pi_idiot");
        box.btnRegist.onClick.Invoke();
        Assert.Equal("", box.inputRegisterName.text);

        // After a second with no new Register requests counted, neither refused attempt reached
        // the server.
        Player.Run(1f);
        Assert.Equal(sent, Requests("Register"));
        Assert.Null(UserStore.GetCurrentUser());
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void J9_AccountLogin_EnabledWhenBothFilled_LogsIn()
    {
        // Registers wheelhand with the server directly over HTTP, so the account exists before the
        // UI logs in. The response is disposed at once.
        using (var http = new HttpClient())
            http.Send(new HttpRequestMessage(HttpMethod.Post, TestWorld.Server.BaseUrl + "/handler/User/UserHandler.ashx") { Content = new FormUrlEncodedContent(
                new Dictionary<string, string> { ["method"] = "Register", ["account"] = "wheelhand", ["password"] = "x" }) }).Dispose();
        var w = BuildWelcome();
        w.inputName.Type("wheelhand");
        Assert.False(w.btnLogin.interactable);
        w.inputPassword.Type("pw");
        Assert.True(w.btnLogin.interactable);
        w.btnLogin.onClick.Invoke();
        Assert.True(TestWorld.RunUntil(UserStore.IsLogin, 5f));
        Assert.Equal(TestWorld.Server.Accounts["wheelhand"].Id, UserStore.GetUserId());
        Assert.True(w.paneStory.activeSelf);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void J9_AccountLogin_UnknownNameOrNetworkError_ToastAndNoUser()
    {
        var server = TestWorld.Server;
        var w = BuildWelcome();
        w.inputName.Type("nobody");
        w.inputPassword.Type("pw");
        w.btnLogin.onClick.Invoke();
        // For an unknown name, the toast text comes from the server's reply, which contains the
        // word wrong.
        Assert.True(TestWorld.RunUntil(() => Toasts().Any(t => t.Contains("wrong")), 5f));

        // Offline runs the block with the network cut; the failed request surfaces as toast 177.
        TestWorld.Offline(() =>
        {
            w.btnLogin.onClick.Invoke();
            Assert.True(TestWorld.RunUntil(() => Toasts().Contains(LangManager.GetTextItem(177)), 5f));
        });
        Assert.Null(UserStore.GetCurrentUser());
        // After both failures, the name panel is still showing and no Loading overlay is left
        // behind.
        Assert.True(w.panelName.activeSelf);
        Assert.Null(Object.FindObjectOfType<Loading>());
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void J10_GuestLogin_StoresGuestWithIdZero_OpensStory()
    {
        int acks = TestWorld.Server.ClickAcks.Count(a => a.Event == "guest_login");
        var w = BuildWelcome();
        w.btnGuest.onClick.Invoke();
        // A guest is stored with id 0 and nickname item 281, yet IsLogin still reports false.
        Assert.Equal(0, UserStore.GetUserId());
        Assert.False(UserStore.IsLogin());
        Assert.Equal(LangManager.GetTextItem(281), UserStore.GetNickname());
        Assert.True(w.paneStory.activeSelf);
        Assert.True(TestWorld.RunUntil(() => TestWorld.Server.ClickAcks.Count(a => a.Event == "guest_login") == acks + 1, 5f));
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void J11_ThirdPartyLogin_SignInReplyThenThirdLogin()
    {
        var server = TestWorld.Server;
        // Builds the real first scene and waits for it to load Welcome before adding the test's
        // own Welcome objects.
        GamePlayer.FirstScene.Build();
        Assert.True(TestWorld.RunUntil(() => SceneManager.GetActiveScene().name == "Welcome", 10f));
        var w = BuildWelcome();
        // Sets the account the message center will hand back when the game asks the platform to
        // sign in.
        AndroidMessageCenter.SetSignInAccount("Facebook", "fb-42", "Mei", "fb-token", "android");
        w.btnFacebook.onClick.Invoke();
        // The Facebook button sends exactly one unity.otherLogin message, with the platform name
        // as p1.
        Assert.Equal("Facebook", TestWorld.Sent("unity.otherLogin").Single().p1);
        Assert.True(TestWorld.RunUntil(UserStore.IsLogin, 5f));

        var account = server.Accounts["2:fb-42"];
        Assert.Equal(account.Id, UserStore.GetUserId());
        Assert.Equal(2, UserStore.GetLoginType());
        Assert.True(w.paneStory.activeSelf);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void J12_Story_TypesTapShowsAllLetterOpens_ContinueToOrderElseIndex()
    {
        var w = BuildWelcome();
        w.btnGuest.onClick.Invoke();
        var story = w.paneStory.GetComponent<StoryUIManager>();
        Transform pane = w.paneStory.transform;
        var text = pane.Find("textStory").GetComponent<Text>();
        var close = pane.Find("imgClose").GetComponent<Button>();
        string full = LangManager.GetTextItem(244);
        Player.Run(0.5f);
        // After half a second the typewriter has shown some text but not all of it. Closing at
        // that point leaves the letter unopened.
        Assert.InRange(text.text.Length, 1, full.Length - 1);
        close.onClick.Invoke();
        Assert.False(pane.Find("imgOpen").gameObject.activeSelf);

        // The first tap shows the full story at once and reveals imgGuide. Only after that does
        // close open the letter and hide the guide.
        story.OnPointerDown(new PointerEventData(null));
        Assert.Equal(full, text.text);
        Assert.True(pane.Find("imgGuide").gameObject.activeSelf);
        close.onClick.Invoke();
        Assert.True(pane.Find("imgOpen").gameObject.activeSelf);
        Assert.False(pane.Find("imgGuide").gameObject.activeSelf);
        // Item 245 stores newlines as a literal backslash-n, which the letter shows as real line
        // breaks.
        Assert.Equal(LangManager.GetTextItem(245).Replace("\\n", "\n"), pane.Find("imgOpen/text").GetComponent<Text>().text);
        Assert.Equal(LangManager.GetTextItem(269), pane.Find("textContinue").GetComponent<Text>().text);
        // When the continue text is showing, a tap followed by one frame loads Order.
        story.OnPointerDown(new PointerEventData(null));
        Player.Frame();
        Assert.Equal("Order", SceneManager.GetActiveScene().name);

        // The story is seen once; with the tutorial moved on, the next login goes to Index.
        Singleton<CharInfo>.Instance.IncCurrentTutorialProgress();
        w = BuildWelcome();
        w.btnGuest.onClick.Invoke();
        Player.Frame();
        Assert.Equal("Index", SceneManager.GetActiveScene().name);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void HttpUtils_Code1000_ClearsStoredUserAndLoadsWelcome()
    {
        var server = TestWorld.Server;
        // The minimal scene is a config object, a Canvas for the toast and a Page component to
        // host the request.
        new GameObject("ConfigManager").AddComponent<ConfigManager>();
        new GameObject("Canvas", typeof(Canvas));
        var page = new GameObject("page").AddComponent<Page>();
        UserStore.SynCurrentUser(new User { Id = 7, Token = "stale" });
        // The server answers with code 1000 for the stale token.
        HttpUtils.Post<BaseModel>(page, "https://api.shop.example/handler/User/UserHandler.ashx",
            new Dictionary<string, string> { { "method", "UpdatePassword" }, { "uid", "7" }, { "token", "stale" } });
        Assert.True(TestWorld.RunUntil(() => Toasts().Count == 1, 5f));
        // While the toast is showing, the user is still stored. It is cleared only once Welcome
        // has loaded.
        Assert.Equal(7, UserStore.GetUserId());
        Assert.True(TestWorld.RunUntil(() => SceneManager.GetActiveScene().name == "Welcome", 5f));
        Assert.Null(UserStore.GetCurrentUser());

        // A background request clears the user at once, without a toast.
        UserStore.SynCurrentUser(new User { Id = 7, Token = "stale" });
        page = new GameObject("page").AddComponent<Page>();
        HttpUtils.PostBg<BaseModel>(page, "https://api.shop.example/handler/User/UserHandler.ashx",
            new Dictionary<string, string> { { "method", "UpdatePassword" }, { "uid", "7" }, { "token", "stale" } });
        // The shorter 1-second limit checks that a background request clears the user promptly,
        // with no toast and no wait for a scene load.
        Assert.True(TestWorld.RunUntil(() => UserStore.GetCurrentUser() == null, 1f));
        Assert.Empty(Toasts());
        Assert.Empty(Player.Exceptions);
    }
}

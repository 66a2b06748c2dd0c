/*
 * Drives the login screen: account login, guest login, registration, third-party login through the
 * native plugin, and the one-time policy prompt. Every successful path ends in OpenStory. On first
 * entry, OpenStory swaps the name panel for the story panel and starts its typewriter; otherwise
 * it loads the Order or Index scene by tutorial state. Third-party buttons only send a request to
 * the plugin, and the result comes back through injectOtherLogin, which finishes the login with a
 * RegisterBox. The login button is enabled only while both fields are non-empty.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Net.Sockets;
using qhUtil;

public class WelcomeUIManager : ModelController
{
    public GameObject panelName;
    public GameObject paneStory;
    public GameObject panePolicy;

    public InputField inputName;
    public InputField inputPassword;

    public Button btnAllowPolicy;//同意
    public Button btnRefusePolicy;//拒绝
    public Button btnLogin;//登录
    public Button btnGuest;
    public Button btnOpenRegist;
    public Button btnFacebook;
    public Button btnGoogle;
    public Button btnQQ;
    public Button btnWeChat;
    public Button btnSina;


    private void Start()
    {
        init();
    }

    //接收其他登录方式的回调
    public override void injectOtherLogin(WB_OtherLogin t)
    {
        // Each callback builds its own RegisterBox wired to OpenStory.
        var registerBox = new RegisterBox();
        registerBox.AddLoginSuccessListener(OpenStory);
        registerBox.OtherLogin(this, t.type, t.userId, t.nickname, t.token, t.pf);
    }

    void init()
    {
        // Both fields share one handler that rereads both texts, so its argument is not used.
        inputName.onValueChanged.AddListener(CheckLoginData);
        inputPassword.onValueChanged.AddListener(CheckLoginData);

        btnGuest.onClick.AddListener(() =>
        {
            StatisticsUtils.GLogGuestLogin(this);
            // The guest path opens the story at once, without waiting for any callback.
            UserStore.GuestLogin();
            OpenStory();
        });

        btnOpenRegist.onClick.AddListener(() =>
        {
            RegisterBox.Show(OpenStory);
        });

        btnLogin.onClick.AddListener(() =>
        {
            // Values are trimmed before the check, so whitespace-only input sends nothing even
            // though CheckLoginData, which checks the untrimmed text, enabled the button.
            string account = inputName.text.Trim();
            string password = inputPassword.text.Trim();
            if (!string.IsNullOrEmpty(account) && !string.IsNullOrEmpty(password))
            {
                var registerBox = new RegisterBox();
                registerBox.AddLoginSuccessListener(OpenStory);
                registerBox.Login(this, account, password, false);
            }
        });

        btnFacebook.onClick.AddListener(() =>
        {
            PluginInterface.SendMessageToPlugin("unity.otherLogin", "Facebook", string.Empty);
        });

        btnGoogle.onClick.AddListener(() =>
        {
            PluginInterface.SendMessageToPlugin("unity.otherLogin", "Google", string.Empty);

        });

        btnQQ.onClick.AddListener(() =>
        {
            PluginInterface.SendMessageToPlugin("unity.otherLogin", "QQ", string.Empty);
        });

        btnWeChat.onClick.AddListener(() =>
        {
            PluginInterface.SendMessageToPlugin("unity.otherLogin", "WeChat", string.Empty);
        });

        btnSina.onClick.AddListener(() =>
        {
            PluginInterface.SendMessageToPlugin("unity.otherLogin", "Sina", string.Empty);
        });

        btnAllowPolicy.onClick.AddListener(() =>
        {
            Singleton<CharInfo>.Instance.MarkAllowPolicy();
            panePolicy.SetActive(false);
        });

        btnRefusePolicy.onClick.AddListener(() => 
        {
            // Refusing the policy quits the application.
            Application.Quit();
        });

        // The policy panel keeps appearing on this screen until it has been accepted once.
        panePolicy.SetActive(!Singleton<CharInfo>.Instance.EverAllowPolicy);
    }

    void CheckLoginData(string content)
    {
        string account = inputName.text;
        string password = inputPassword.text;

        btnLogin.interactable = !string.IsNullOrEmpty(account) && !string.IsNullOrEmpty(password);
    }

    void OpenStory()
    {
        // The first entry is marked before the story is shown, so later logins go straight to a
        // scene.
        if (!Singleton<CharInfo>.Instance.EverEnterStory)
        {
            Singleton<CharInfo>.Instance.MarkEnterStory();
            panelName.SetActive(false);
            paneStory.SetActive(true);
            paneStory.GetComponent<StoryUIManager>().StartWrite();
        }
        else
        {
            if (Singleton<CharInfo>.Instance.IsTutorialInit()) 
            {
                Misc.LoadScene("Order");
            }
            else
            {
                Misc.LoadScene("Index");
            }
        }
    }

}

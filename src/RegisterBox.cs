/*
 * Shows a registration popup, built by the static Show under the object named "Canvas". Awake
 * enables the submit button only while all three fields hold text. A click passes the name through
 * the word filter in IsLegal and then calls Register. Register checks that the passwords match and
 * posts the encrypted account. On success it runs regSuccessAction and then logs in with the same
 * credentials through Login, flagged as a registration. Login stores the user, records statistics,
 * runs loginSuccessAction and closes the box if it still exists. OtherLogin posts a third-party
 * login and runs the same store-and-callback steps, but never closes the box.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using Models;

public class RegisterBox : MonoBehaviour
{
    public InputField inputRegisterName;
    public InputField inputRegisterPwd;
    public InputField inputRegisterPwdRe;
    public Button btnRegist;
    public Button btnBg;
    public CanvasGroup canvasGrop;
    private UnityAction regSuccessAction;
    private UnityAction loginSuccessAction;
    /// <summary>
    /// True from Start until OnDestroy. Login closes the box only while this flag is true.
    /// </summary>
    private bool isUnDestory = false;

    /// <summary>
    /// 弹窗类使用静态方法实例化
    /// </summary>
    /// <returns></returns>
    public static RegisterBox Show(UnityAction callBack = null)
    {
        GameObject canvas = GameObject.Find("Canvas");
        if (canvas != null)
        {
            var prefab = Singleton<AssetMgr>.Instance.LoadAsset<GameObject>("Assets/Prefabs/shared/registerBox.prefab");
            GameObject go = Instantiate(prefab, canvas.transform);
            RegisterBox mb = go.GetComponent<RegisterBox>();
            mb.AddLoginSuccessListener(callBack);
            return mb;
        }
        return null;
    }

    /// <summary>
    /// Replaces any earlier callback, so only one is kept. AddLoginSuccessListener works the same
    /// way.
    /// </summary>
    public void AddRegSuccessListener(UnityAction callBack)
    {
        regSuccessAction = callBack;
    }

    public void AddLoginSuccessListener(UnityAction callBack)
    {
        loginSuccessAction = callBack;
    }

    public void Close()
    {
        DOTween.CompleteAll();
        canvasGrop.alpha = 1;
        DOTween.To(() => canvasGrop.alpha, x => canvasGrop.alpha = x, 0, 0.5f).OnComplete(() =>
        {
            GameObject.Destroy(gameObject);
        });
    }

    void Awake()
    {
        inputRegisterName.onValueChanged.AddListener(CheckRegisterData);
        inputRegisterPwd.onValueChanged.AddListener(CheckRegisterData);
        inputRegisterPwdRe.onValueChanged.AddListener(CheckRegisterData);

        btnBg.onClick.AddListener(Close);
        btnRegist.onClick.AddListener(() =>
        {
            var name = inputRegisterName.text.Trim();
            var pwd = inputRegisterPwd.text.Trim();
            var pwdRe = inputRegisterPwdRe.text.Trim();
            // Because of short-circuiting, IsLegal runs only when the name and password are
            // non-empty. IsLegal can also clear the name field and show a toast.
            if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(pwd) && IsLegal(name))
            {
                Register(this, name, pwd, pwdRe);
            }
        });
    }

    void Start()
    {
        isUnDestory = true;
    }

    void OnDestroy()
    {
        isUnDestory = false;
    }

    void CheckRegisterData(string content)
    {
        string name = inputRegisterName.text;
        string pwd = inputRegisterPwd.text;
        string pwdRe = inputRegisterPwdRe.text;

        // Uses the untrimmed text, so spaces alone enable the button. The click handler trims the
        // text again before it checks.
        btnRegist.interactable = !string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(pwd) && !string.IsNullOrEmpty(pwdRe);
    }

    //判断username合法
    private bool IsLegal(string outString)
    {
        // Any "*" in the filtered output rejects the name. This includes a name that the user
        // typed with "*" in it.
        ShielUtil.filter(inputRegisterName.text.Trim(), out outString, 1, false, false, "*");
        if (outString.Contains("*"))
        {
            inputRegisterName.text = null;
            Toast.Show(dorlaTor.LangManager.GetTextItem(274));
            return false;
        }
        return true;
    }
    
    /// <summary>
    /// The password is RSA-encrypted here, so callers pass it in plain text. When isRegister is
    /// true, the registration events are logged before the login events.
    /// </summary>
    public void Login(MonoBehaviour context, string username, string password,bool isRegister)
    {
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("method", "Login");
        param.Add("type", "1");
        param.Add("account", username);
        param.Add("password", RSAEncryptUtils.Encrypt(password));
        HttpUtils.Post<UserModel>(context, "https://api.shop.example/handler/User/UserHandler.ashx", param,
            (model) =>
            {
                UserStore.SynCurrentUser(model.User);
                string uid = model.User.Id.ToString();
                //统计打点
                if (isRegister)
                {
                    StatisticsUtils.GLogRegister(context,uid);
                    StatisticsUtils.UMRegisterEvent(uid);
                }
                StatisticsUtils.GLogLogin(context, uid);
                StatisticsUtils.UMLoginEvent(uid);
                if (loginSuccessAction != null) loginSuccessAction();
                // A Login call on a box that has been destroyed, or whose Start has not run yet,
                // skips Close.
                if (isUnDestory)
                {
                    Close();
                }
            });
    }

    public void Register(MonoBehaviour context, string username, string password, string confirmPwd)
    {
        // Compares the trimmed password with the trimmed confirmation. A mismatch shows a
        // localized toast and sends nothing.
        if (password != confirmPwd)
        {
            Toast.Show(dorlaTor.LangManager.GetTextItem(333));
            return;
        }
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("method", "Register");
        param.Add("account", username);
        param.Add("password", RSAEncryptUtils.Encrypt(password));
        param.Add("confirmPwd", RSAEncryptUtils.Encrypt(confirmPwd));
        HttpUtils.Post<BaseModel>(context, "https://api.shop.example/handler/User/UserHandler.ashx", param,
            (model) =>
            {
                // The registration callback runs before the follow-up login request is sent.
                if (regSuccessAction != null) regSuccessAction();
                // Passes the plain trimmed password, which Login encrypts again for its own
                // request.
                Login(context, username, password,true);
            });
    }

    /// <summary>
    /// Logs in through a third-party account. GLogOtherLogin receives the server's user id, while
    /// UMLoginEvent receives the third-party userId argument. The box is not closed here.
    /// </summary>
    public void OtherLogin(MonoBehaviour context, string type,string userId, string nickname, string token, string pf)
    {
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("method", "ThirdLogin");
        param.Add("type", type);
        param.Add("nickname", nickname);
        param.Add("userid", userId);
        param.Add("input_token", token);
        param.Add("pf", pf);
        HttpUtils.Post<UserModel>(context, "https://api.shop.example/handler/User/UserHandler.ashx", param,
            (model) =>
            {
                UserStore.SynCurrentUser(model.User);
                //统计打点
                StatisticsUtils.GLogOtherLogin(context,model.User.Id.ToString());
                StatisticsUtils.UMLoginEvent(userId);
                    
                if (loginSuccessAction != null) loginSuccessAction();
            });
    }
}

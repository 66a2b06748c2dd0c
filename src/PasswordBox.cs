/*
 * Shows a popup for changing the signed-in user's password. The static Show builds it from a
 * prefab under the scene object named "Canvas". Awake keeps the submit button enabled only while
 * all three fields hold text, and wires a click to Register, which receives the first field's text
 * as the old password. Register checks that the two new passwords match, RSA-encrypts all three
 * values and posts them with the user id and token. On success the box closes and the callback
 * given to Show runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using Models;

public class PasswordBox : MonoBehaviour {
    public InputField inputRegisterName;
    public InputField inputRegisterPwd;
    public InputField inputRegisterPwdRe;
    public Button btnRegist;
    public Button btnBg;
    public CanvasGroup canvasGrop;
    /// <summary>
    /// Awake assigns this to Close, so a successful update always starts the closing fade.
    /// </summary>
    private UnityAction regSuccessAction;
    private UnityAction loginSuccessAction;
    private bool isUnDestory = false;

    /// <summary>
    /// 弹窗类使用静态方法实例化
    /// </summary>
    /// <returns></returns>
    public static PasswordBox Show(UnityAction callBack)
    {
        // GameObject.Find sees only active objects. With no active "Canvas", Show returns null,
        // and callers must check for that.
        GameObject canvas = GameObject.Find("Canvas");
        if (canvas != null)
        {
            var prefab = Singleton<AssetMgr>.Instance.LoadAsset<GameObject>("Assets/Prefabs/shared/passwordBox.prefab");
            GameObject go = Instantiate(prefab, canvas.transform);
            PasswordBox mb = go.GetComponent<PasswordBox>();
            mb.AddLoginSuccessListener(callBack);
            return mb;
        }
        return null;
    }

    public void AddLoginSuccessListener(UnityAction callBack)
    {
        loginSuccessAction = callBack;
    }

    public void Close()
    {
        // CompleteAll finishes every running DOTween tween in the app, on any object, before this
        // box starts its own fade-out.
        DOTween.CompleteAll();
        canvasGrop.alpha = 1;
        // Fades alpha from 1 to 0 over 0.5 s, and only then destroys the object.
        DOTween.To(() => canvasGrop.alpha, x => canvasGrop.alpha = x, 0, 0.5f).OnComplete(() =>
        {
            GameObject.Destroy(gameObject);
        });
    }

    void CheckRegisterData(string content)
    {
        string name = inputRegisterName.text;
        string pwd = inputRegisterPwd.text;
        string pwdRe = inputRegisterPwdRe.text;

        // Uses the untrimmed text, so fields holding only spaces enable the button. The click
        // handler trims the text and checks it again.
        btnRegist.interactable = !string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(pwd) && !string.IsNullOrEmpty(pwdRe);
    }

    public void Awake()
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
            // The confirmation is not checked here. If it is empty while the new password is not,
            // Register reports a mismatch.
            if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(pwd))
            {
                // The first field's text goes in as oldPassword.
                Register(this, name, pwd, pwdRe);
            }
        });

        regSuccessAction = () =>
        {
            Close();
        };
    }

    public void Register(MonoBehaviour context, string oldPassword, string password, string confirmPwd)
    {
        // Both values were trimmed at the click, so "abc " and "abc" count as equal.
        if (password != confirmPwd)
        {
            Toast.Show("Password is atypism");
            return;
        }
        Dictionary<string, string> param = new Dictionary<string, string>();
        // The user id and token are read from UserStore at the moment of the call.
        param.Add("uid", UserStore.GetUserId().ToString());
        param.Add("oldPwd", RSAEncryptUtils.Encrypt(oldPassword));
        param.Add("newPwd", RSAEncryptUtils.Encrypt(password));
        param.Add("newConfimPwd", RSAEncryptUtils.Encrypt(confirmPwd));
        param.Add("token", UserStore.GetToken());
        HttpUtils.Post<BaseModel>(context, "https://api.shop.example/handler/User/UserHandler.ashx?method=UpdatePassword", param,
            (model) =>
            {
                // Success closes the box and tells the caller; failures are left to HttpUtils.
                if (regSuccessAction != null) regSuccessAction();
                if (loginSuccessAction != null) loginSuccessAction();
            });
    }
}

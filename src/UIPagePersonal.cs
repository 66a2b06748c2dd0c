/*
 * Drives a personal-account page. At Start it wires three buttons, then shows the sign-up panel
 * when no user is logged in. Otherwise it shows the pay-info panel plus a local or third-party
 * account panel chosen by the user's Type, and fills the shop fields from the stored user. A
 * successful sign-up switches to the local-account view in the same way. Save copies the three
 * input fields into fields and posts them with the user id and token; the post's callback stores
 * them locally and shows a message.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Models;
using dorlaTor;


public class UIPagePersonal : MonoBehaviour
{
    public GameObject btnSignUp;
    public GameObject btnPassword;
    public GameObject btnSave;
    public GameObject pageSignUp;
    public GameObject pageLocalAccount;
    public GameObject pageThirdParty;
    public GameObject pagePayInfo;
    public Image imgLogo;
    public Sprite imgWechat;
    public Sprite imgFacebook;
    public Sprite imgQQ;
    public Sprite imgWeibo;
    public Sprite imgGooglePlus;
    public Text accountName;
    public InputField txtName;
    public InputField txtContact;
    public InputField txtAddress;

    private string buyerName;
    private string buyerContact;
    private string buyerAddress;

    /// <summary>
    /// Taken from CharInfo's EverUserInfo when logged in or after sign-up. Start and the sign-up
    /// callback read Type and LoginAccount from it.
    /// </summary>
    private User userAccount;


    static UnityAction kk;
    void Start()
    {
        btnSignUp.GetComponent<Button>().onClick.AddListener(OnBtnSignUpClick);
        btnPassword.GetComponent<Button>().onClick.AddListener(OnBtnPasswordClick);
        btnSave.GetComponent<Button>().onClick.AddListener(OnBtnSaveClick);

        

        // When not logged in, only the sign-up panel is turned on here; the other panels keep
        // whatever state the scene gave them.
        if (!UserStore.IsLogin())
        {
            pageSignUp.SetActive(true);
        }
        else
        {
            userAccount = Singleton<CharInfo>.Instance.MarkEverUserInfo(Singleton<CharInfo>.Instance.EverUserInfo);
            pageSignUp.SetActive(false);
            pagePayInfo.SetActive(true);
            // Type 1 is treated as a local account; every other value goes to the third-party
            // panel.
            if(userAccount.Type == 1)
            {
                pageLocalAccount.SetActive(true);
                InitLocalAccount();
            }
            else
            {
                pageThirdParty.SetActive(true);
                InitThirdPartyAccount(userAccount.Type);
            }
            // The shop fields are filled from UserStore's current user, not from userAccount, and
            // are left as they are when it returns null.
            User u = UserStore.GetCurrentUser();
            if(u != null)
            {
                txtName.text = u.ShopName;
                txtContact.text = u.ShopPhone;
                txtAddress.text = u.ShopAddress;
            }
            
        }

        
    }

    private void InitLocalAccount()
    {
        accountName.text = userAccount.LoginAccount;
    }

    private void InitThirdPartyAccount(int type)
    {
        // Types 2 to 6 each pick a logo sprite. Any other type, including 1, leaves imgLogo's
        // sprite unchanged.
        switch(type)
        {
            case 2:
                imgLogo.sprite = imgFacebook;
                break;
            case 3:
                imgLogo.sprite = imgWechat;
                break;
            case 4:
                imgLogo.sprite = imgQQ;
                break;
            case 5:
                imgLogo.sprite = imgWeibo;
                break;
            case 6:
                imgLogo.sprite = imgGooglePlus;
                break;

        }
    }

    //注册按钮
    private void OnBtnSignUpClick()
    {
        //注册界面
        RegisterBox.Show(() =>
        {
            // Runs as RegisterBox's callback and repeats the logged-in, local-account path of
            // Start.
            pagePayInfo.SetActive(true);
            pageLocalAccount.SetActive(true);
            pageSignUp.SetActive(false);
            userAccount = Singleton<CharInfo>.Instance.MarkEverUserInfo(Singleton<CharInfo>.Instance.EverUserInfo);
            accountName.text = userAccount.LoginAccount;
        });
    }
    //修改密码按钮
    private void OnBtnPasswordClick()
    {
        //修改密码界面
        PasswordBox.Show(() =>
        {
        });
    }
    //保存按钮
    private void OnBtnSaveClick()
    {
        // Kept in fields because the success callback in SaveInfo saves these fields rather than
        // its own arguments.
        buyerName = txtName.text;
        buyerContact = txtContact.text;
        buyerAddress = txtAddress.text;
        // The arguments are passed in as buyer, phone and address.
        SaveInfo(buyerName, buyerContact, buyerAddress);
    }

    public void SaveInfo(string buyer,string phone,string address)
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("uid", UserStore.GetUserId().ToString());
        dic.Add("buyer", buyer);
        dic.Add("phone", phone);
        dic.Add("address", address);
        dic.Add("token", UserStore.GetToken());
        // The form carries uid, buyer, phone, address and token. When the callback runs, the shop
        // info is saved locally and text item 325 is shown with a single acknowledge button.
        HttpUtils.Post<BaseModel>(this, "https://accounts.studio.example/handler/User/UserHandler.ashx?method=UpdateBuyerInfo", dic, (BaseModel models) =>
        {
            UserStore.SaveShopInfo(buyerName, buyerContact, buyerAddress);
            msgBox.Show(string.Empty, "    " + LangManager.GetTextItem(325), new dorlaTor.msgBox.ButtonArg[] { dorlaTor.msgBox.ButtonArg.Ack()});
        }, null, false);
    }
}

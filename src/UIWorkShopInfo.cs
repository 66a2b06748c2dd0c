/*
 * Collects the buyer's name, phone, email and address for an order, prefilling name, phone and
 * address from the logged-in user's stored shop details. Finish refuses to continue while any of
 * the four fields is empty. Otherwise it may save the details to the server, then fires
 * workshop_onInfoSumbited with a UserInfo of name, phone and address, which UIWorkShop handles by
 * opening the confirmation page.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIWorkShopInfo : MonoBehaviour
{

    public GameObject btnBack;
    public GameObject btnFinish;
    public InputField txtUser, txtphoneNum, txtEmail, txtAddress;

	// Use this for initialization
	void Start ()
	{
	    btnBack.GetComponent<Button>().onClick.AddListener(() =>
	    {
	        gameObject.SetActive(false);
	    });

	    btnFinish.GetComponent<Button>().onClick.AddListener(OnBtnFinishClick);
	    Models.User user = UserStore.GetCurrentUser();
	    if (user != null)
	    {
	        // Email is never prefilled, so the user must type it before Finish will pass.
	        txtUser.text = user.ShopName;
	        txtphoneNum.text = user.ShopPhone;
	        txtAddress.text = user.ShopAddress;
	    }
	}


    private void OnBtnFinishClick()
    {
        if (ExistEmptyInput())
        {
            // Shows localized text 320 with only an acknowledge button and stops; no event is
            // fired.
            dorlaTor.msgBox.Show(string.Empty, "       " + dorlaTor.LangManager.GetTextItem(320), dorlaTor.msgBox.ButtonArg.Ack());
            return;
        }

        // Email is checked above but not carried into UserInfo.
        WorkShop.UserInfo userInfo = new WorkShop.UserInfo(txtUser.text, txtphoneNum.text, txtAddress.text);

        //如果memberId不为空，且三个信息为空  则保存信息
        Models.User user = UserStore.GetCurrentUser();
        if (user != null)
        {
            // Saves only when the stored user lacks one of the three details, so details already
            // on file are not overwritten from here.
            if (string.IsNullOrEmpty(user.ShopName) || string.IsNullOrEmpty(user.ShopPhone) ||
                string.IsNullOrEmpty(user.ShopAddress))
            {
                Debug.Log("asdfasdf");
                SaveInfo(txtUser.text, txtphoneNum.text, txtAddress.text);
            }
        }

        // Fires even when no user is logged in or the save is still pending; the confirm page does
        // not wait for the server.
        qhEvent.GlobalEvent.fire(qhEvent.ID.workshop_onInfoSumbited, this, userInfo);
    }

    /// <summary>
    /// 保存收货人信息
    /// </summary>
    public void SaveInfo(string buyer, string phone, string address)
    {
        Dictionary<string, string> parameter = new Dictionary<string, string>();
        parameter.Add("uid", UserStore.GetUserId().ToString());
        parameter.Add("buyer", buyer);
        parameter.Add("phone", phone);
        parameter.Add("address", address);
        parameter.Add("token", UserStore.GetToken());
        // On success the local store receives the input fields' text as it is when the response
        // arrives, not the posted arguments. No failure callback is passed.
        HttpUtils.Post<Models.BaseModel>(this, "https://api.shop.example/handler/User/UserHandler.ashx?method=UpdateBuyerInfo",
            parameter,
            (Models.BaseModel models) =>
            {
                UserStore.SaveShopInfo(txtUser.text, txtphoneNum.text, txtAddress.text);
            });
    }

    bool ExistEmptyInput()
    {
        // The fields are compared with string.Empty, so a field holding only spaces counts as
        // filled.
        return txtUser.text == string.Empty || txtphoneNum.text == string.Empty ||
               txtEmail.text == string.Empty || txtAddress.text == string.Empty;
    }

}

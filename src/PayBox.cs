using System;
using System.Collections.Generic;
using DG.Tweening;
using Models;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The overview above covers this class.
/// </summary>
public class PayBox : ModelController
{
    public Button btnPayPal;
    public Button btnWeChat;
    public Button btnAliPay;
    public Button btnBg;
    public CanvasGroup canvasGrop;

    /// <summary>
    /// Show stores only one of these two orders, and the other stays null. Which one is set decides
    /// the branch that both Start and injectPay take.
    /// </summary>
    private CustomizedOrder customizedOrder;
    private ShoppingOrder shoppingOrder;
    /// <summary>
    /// Holds the latest create-order response. It stays null until a create request returns, and
    /// while it is null the notify methods send nothing.
    /// </summary>
    private Order orderModel;

    /// <summary>
    /// Instantiate runs Awake at once, but Start runs later, so the order is already stored when
    /// Start wires the buttons.
    /// </summary>
    public static PayBox Show(CustomizedOrder customizedOrder)
    {
        PayBox payBox = InstantiatePayBox().GetComponent<PayBox>();
        payBox.SetCustomizedOrder(customizedOrder);
        return payBox;
    }

    public static PayBox Show(ShoppingOrder shoppingOrder)
    {
        PayBox payBox = InstantiatePayBox().GetComponent<PayBox>();
        payBox.SetShoppingOrder(shoppingOrder);
        return payBox;
    }

    private static GameObject InstantiatePayBox()
    {
        GameObject canvas = GameObject.Find("Canvas");
        if (canvas != null)
        {
            var prefab = Singleton<AssetMgr>.Instance.LoadAsset<GameObject>("Assets/Prefabs/shared/payBox.prefab");
            return Instantiate(prefab, canvas.transform);
        }

        return null;
    }

    /// <summary>
    /// Payment result callback: "0" verifies the payment and shows the success box, whose OK closes
    /// this one; any other code only reports the result to the server.
    /// </summary>
    public override void injectPay(WB_PAY t)
    {
        if (t.resultCode == "0")
        {
            // Hides this box at once while the message box shows. The box itself is only destroyed
            // when the Ack button calls Close, which fades it out from alpha 1.
            canvasGrop.alpha = 0;
            dorlaTor.msgBox.Show(dorlaTor.LangManager.GetTextItem(130), dorlaTor.LangManager.GetTextItem(331),
                dorlaTor.msgBox.ButtonArg.Ack(() => { Close(); }));
            
            if (customizedOrder != null)
            {
                CustomNotify(t);
                StatisticsUtils.GLogFinishPay(this);
                
                // Rounds the price to two places: 19.999 becomes 20, which ToString writes as
                // "20".
                double price = Math.Round(customizedOrder.price, 2);
                StatisticsUtils.UMFinishPayEvent(UserStore.GetUserId().ToString(), orderModel.orderID,
                    customizedOrder.name, price.ToString());
                StatisticsUtils.FBAddedToCartEvent(customizedOrder.name, price);
                // Uses customizedOrder.count as a number directly.
                StatisticsUtils.FBFinishPayEvent(customizedOrder.name, price, customizedOrder.count);
            }

            if (shoppingOrder != null)
            {
                ShopNotify(t);
                StatisticsUtils.GLogFinishPay(this);
                
                double price = Math.Round(shoppingOrder.price, 2);
                StatisticsUtils.UMFinishPayEvent(UserStore.GetUserId().ToString(), orderModel.orderID,
                    shoppingOrder.name, price.ToString());
                StatisticsUtils.FBAddedToCartEvent(shoppingOrder.name, price);
                // For shop orders count is a string. int.Parse throws a FormatException when it is
                // not an integer.
                StatisticsUtils.FBFinishPayEvent(shoppingOrder.name, price, int.Parse(shoppingOrder.count));
            }
        }
        else
        {
            // Unpaid or failed: the server marks the order (UpdateOrder); the box stays open.
            if (customizedOrder != null) CustomNotify(t);
            if (shoppingOrder != null) ShopNotify(t);
        }
    }

    private void Start()
    {
        // Only the order that Show stored gets listeners. With neither order set, the three pay
        // buttons do nothing.
        if (customizedOrder != null)
        {
            // The payType is 1 for the PayPal button, 2 for the AliPay button and 3 for the WeChat
            // button. The same value goes to both the server and PayUtils.OpenPay.
            btnPayPal.onClick.AddListener(() => { CreateCustomizedOrder(1, customizedOrder); });
            btnAliPay.onClick.AddListener(() => { CreateCustomizedOrder(2, customizedOrder); });
            btnWeChat.onClick.AddListener(() => { CreateCustomizedOrder(3, customizedOrder); });
        }

        if (shoppingOrder != null)
        {
            btnPayPal.onClick.AddListener(() => { CreateShoppingOrder(1, shoppingOrder); });
            btnAliPay.onClick.AddListener(() => { CreateShoppingOrder(2, shoppingOrder); });
            btnWeChat.onClick.AddListener(() => { CreateShoppingOrder(3, shoppingOrder); });
        }
        
        // Clicking the background closes the box without creating an order.
        btnBg.onClick.AddListener(Close);
    }

    private void SetCustomizedOrder(CustomizedOrder order)
    {
        customizedOrder = order;
    }

    private void SetShoppingOrder(ShoppingOrder order)
    {
        shoppingOrder = order;
    }

    public void Close()
    {
        // Like the other popups, this completes every running tween in the app before fading out
        // over 0.5 s and destroying the object.
        DOTween.CompleteAll();
        canvasGrop.alpha = 1;
        DOTween.To(() => canvasGrop.alpha, x => canvasGrop.alpha = x, 0, 0.5f).OnComplete(() => { GameObject.Destroy(gameObject); });
    }

    /// <summary>
    /// Every click sends a new request and overwrites orderModel. A later injectPay therefore
    /// reports against the most recently created order.
    /// </summary>
    private void CreateCustomizedOrder(int payType, CustomizedOrder order)
    {
        var userid = UserStore.GetUserId().ToString();
        var token = UserStore.GetToken();
        var timestamp = TimeUtil.GetTimeStamp();

        // GetLang returns a new dictionary that already holds "language", and this method adds the
        // other keys to it.
        var param = GetLang();
        param.Add("uid", userid);
        param.Add("amount", order.count.ToString());
        param.Add("productPic", order.picUrl);
        param.Add("studioId", order.studioID.ToString());
        param.Add("buyer", order.buyer);
        param.Add("buyerAddress", order.address);
        param.Add("buyerPhone", order.phone);
        param.Add("facebook", order.facebook);
        param.Add("token", token);
        param.Add("timestamp", timestamp);
        param.Add("payType", payType.ToString());
        HttpUtils.Post<Order>(this, "https://api.shop.example/handler/Order/OrderHandler.ashx?method=CreateCustomizedOrder", param,
            model =>
            {
                orderModel = model;

                // An empty orderID stops here, before statistics and before the payment app opens,
                // but orderModel still keeps this response.
                if (string.IsNullOrEmpty(orderModel.orderID))
                {
                    Toast.Show("unusual order!");
                    return;
                }
                
                StatisticsUtils.GLogSubmitPay(this);
                StatisticsUtils.UMSubmitPayEvent(UserStore.GetUserId().ToString(), orderModel.orderID, order.name,
                    order.price.ToString());

                // Hands the server's tradeInfo to the payment flow chosen by the button. The
                // result comes back later through injectPay.
                PayUtils.OpenPay(payType, model.tradeInfo);
            });
    }

    private void CreateShoppingOrder(int payType, ShoppingOrder order)
    {
        var param = GetLang();
        param.Add("uid", UserStore.GetUserId().ToString());
        param.Add("gpid", order.gpid);
        param.Add("message", order.message);
        // For shop orders the amount is already a string and is sent as it is.
        param.Add("amount", order.count);
        param.Add("buyer", order.buyer);
        param.Add("buyerPhone", order.buyerPhone);
        param.Add("buyerAddress", order.buyerAddress);
        param.Add("token", UserStore.GetToken());
        param.Add("timestamp", TimeUtil.GetTimeStamp());
        param.Add("payType", payType.ToString());
        HttpUtils.Post<Order>(this, "https://api.shop.example/handler/Order/OrderHandler.ashx?method=CreateGlazeOrder", param,
            model =>
            {
                orderModel = model;
                if (string.IsNullOrEmpty(orderModel.orderID))
                {
                    Toast.Show("unusual order!");
                    return;
                }

                StatisticsUtils.GLogSubmitPay(this);
                StatisticsUtils.UMSubmitPayEvent(UserStore.GetUserId().ToString(), orderModel.orderID, order.name,
                    order.price.ToString());

                PayUtils.OpenPay(payType, model.tradeInfo);
            });
    }

    /// <summary>
    /// Sends nothing if no order has been created yet, because orderModel is still null.
    /// </summary>
    private void CustomNotify(WB_PAY t)
    {
        if (orderModel != null)
        {
            PayUtils.CustomNotifyServer(this, t, orderModel.orderID);
        }
    }

    private void ShopNotify(WB_PAY t)
    {
        if (orderModel != null)
        {
            PayUtils.ShopNotifyServer(this, t, orderModel.orderID);
        }
    }

    /// <summary>
    /// Maps the current UI language to a code: traditional Chinese gives "CHT", simplified Chinese
    /// gives "CHS", and any other language gives "ENG". Each call builds a new dictionary, so
    /// callers can add their own keys without clashing with an earlier request's keys.
    /// </summary>
    private Dictionary<string, string> GetLang()
    {
        Dictionary<string, string> param = new Dictionary<string, string>();
        if (dorlaTor.LangSetting.Current == dorlaTor.LanguageID.ChineseTraditional)
        {
            param.Add("language", "CHT");
        }
        else if (dorlaTor.LangSetting.Current == dorlaTor.LanguageID.ChineseSimplified)
        {
            param.Add("language", "CHS");
        }
        else
        {
            param.Add("language", "ENG");
        }

        return param;
    }
}

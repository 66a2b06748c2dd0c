/*
 * Starts a payment through the native plugin and reports its outcome to the order server. OpenPay
 * forwards payType 1, 2 or 3 to the plugin, and any other value sends nothing. NotifyServer is
 * reached through the shop wrapper (order type 1) or the custom wrapper (order type 2). It reads
 * the plugin's result code and then either asks the server to verify the payment or updates the
 * order status. Both paths use HttpUtils.Post with the loading overlay and a signed parameter set.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

public class PayUtils
{
    private static UnityAction<string> successCBA;
    private static UnityAction<string> errorCBA;

    public static void OpenPay(int payType,string payInfo)
    {
        if (payType == 1)
        {
            PluginInterface.SendMessageToPlugin("unity.pay", "1", payInfo);
        }
        if (payType == 2)
        {
            PluginInterface.SendMessageToPlugin("unity.pay", "2", payInfo);
        }
        if (payType == 3)
        {
            PluginInterface.SendMessageToPlugin("unity.pay", "3", payInfo);
        }
    }
    public static void CustomNotifyServer(MonoBehaviour context, WB_PAY pay, string orderId,UnityAction<bool> callBack = null)
    {
        NotifyServer(context,pay,orderId, "2", callBack);
    }

    public static void ShopNotifyServer(MonoBehaviour context, WB_PAY pay, string orderId, UnityAction<bool> callBack = null)
    {
        NotifyServer(context, pay, orderId, "1", callBack);
    }

    public static void NotifyServer(MonoBehaviour context, WB_PAY pay, string orderId,string orderType, UnityAction<bool> callBack)
    {
        // Code 0 starts server verification and reports true at once, without waiting for the
        // reply. Code -1 updates the order with type 2 and code -2 with type 1 plus a toast, and
        // both report false. Any other code sends nothing and never calls callBack.
        if (pay.resultCode == "0")
        {
            PaymentVerify(context, orderId, orderType, pay.payId);

            if (callBack != null)
            {

                callBack(true);
            }
        }
        else
        {
            if (pay.resultCode == "-1")
            {
                UpdateOrder(context, orderId, orderType, "2");
                if (callBack != null)
                {
                    callBack(false);
                }
            }
            else if (pay.resultCode == "-2")
            {
                UpdateOrder(context, orderId, orderType, "1");
                Toast.Show("The payment is unsuccessf!");
                if (callBack != null)
                {
                    callBack(false);
                }
            }
        }
    }

    private static void PaymentVerify(MonoBehaviour context, string orderId,
        string orderType, string payid)
    {
        // uid, token and timestamp are read on each call, and the same values go both into the
        // parameters and into the sign together with orderId and payid.
        string uid = UserStore.GetUserId().ToString();
        string payType = "1";
        string token = UserStore.GetToken();
        string timestamp = TimeUtil.GetTimeStamp();

        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("uid", uid);
        param.Add("payType", payType);
        param.Add("orderType", orderType);
        param.Add("orderId", orderId);
        param.Add("payid", payid);
        param.Add("token", token);
        param.Add("timestamp", timestamp);
        param.Add("sign", SignUtils.getPaymentVerifySign(uid, token,timestamp, orderId, payid));
        // The reply is requested as a raw string and the success callback ignores it, so the
        // verification result does not reach the caller.
        HttpUtils.Post<string>(context, "https://api.shop.example/handler/Order/OrderHandler.ashx?method=PaymentVerify", param, (string model) => {
            
        });
    }

    private static void UpdateOrder(MonoBehaviour context, string orderId, 
        string orderType, string type)
    {
        string uid = UserStore.GetUserId().ToString();
        string payType = "1";
        string token = UserStore.GetToken();
        string timestamp = TimeUtil.GetTimeStamp();

        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("uid", uid);
        // type is the status chosen by NotifyServer: 2 for result -1 and 1 for result -2; it is
        // also part of the sign.
        param.Add("type", type);
        param.Add("payType", payType);
        param.Add("orderType", orderType);
        param.Add("orderId", orderId);
        param.Add("token", token);
        param.Add("timestamp", timestamp);
        param.Add("sign", SignUtils.getUpdateOrderSign(uid, token,timestamp, orderId, type));
        HttpUtils.Post<string>(context, "https://api.shop.example/handler/Order/OrderHandler.ashx?method=UpdateOrder", param, (string model) => {

        });
    }
}

/*
 * Reports analytics events over three paths. Each GLog method passes a fixed event name to Glog,
 * which posts the event and a user id as a background form through HttpUtils and forwards the same
 * name to the native plugin on the statistics channel. The UM methods serialise their arguments to
 * JSON with LitJson and send them only to the plugin, under names that start with two underscores.
 * The FB methods send JSON to the separate "unity.fb.statistics" plugin channel. Every method is
 * static and the class keeps no fields.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/**
 * 统计类
 */
public class StatisticsUtils
{
    // 发送GLOG
    public static void GLogEnterGame(MonoBehaviour context)
    {
        // Wrappers that take no user id fall back to the id from UserStore through the
        // two-argument Glog.
        Glog(context, "enter_game");
    }
    public static void GLogEnterCourse(MonoBehaviour context)
    {
        Glog(context, "enter_course");
    }
    public static void GLogFinishCourse1(MonoBehaviour context)
    {
        Glog(context, "finish_course1");
    }
    public static void GLogFinishCourse2(MonoBehaviour context)
    {
        Glog(context, "finish_course2");
    }
    public static void GLogFinishCourse3(MonoBehaviour context)
    {
        Glog(context, "finish_course3");
    }
    public static void GLogEnterMake(MonoBehaviour context)
    {
        Glog(context, "enter_make");
    }
    public static void GLogEnterMakeStove(MonoBehaviour context)
    {
        Glog(context, "enter_make_stove");
    }
    public static void GLogSuccessMakeStove(MonoBehaviour context)
    {
        Glog(context, "success_make_stove");
    }
    public static void GLogEnterTech(MonoBehaviour context)
    {
        Glog(context, "enter_tech");
    }
    public static void GLogEnterTechStove(MonoBehaviour context)
    {
        Glog(context, "enter_tech_stove");
    }
    public static void GLogSuccessTechStove(MonoBehaviour context)
    {
        Glog(context, "success_tech_stove");
    }
    public static void GLogEnterKnow(MonoBehaviour context)
    {
        Glog(context, "enter_know");
    }
    public static void GLogEnterHistory(MonoBehaviour context)
    {
        Glog(context, "enter_history");
    }
    public static void GLogEnterShop(MonoBehaviour context)
    {
        Glog(context, "enter_shop");
    }
    public static void GLogEnterCustomized(MonoBehaviour context)
    {
        Glog(context, "enter_customized");
    }
    public static void GLogSubmitPay(MonoBehaviour context)
    {
        Glog(context, "submit_pay");
    }
    public static void GLogFinishPay(MonoBehaviour context)
    {
        Glog(context, "finish_pay");
    }
    public static void GLogEnterShopDetail(MonoBehaviour context)
    {
        Glog(context, "enter_shop_detail");
    }

    // 登录注册发送GLOG
    public static void GLogRegister(MonoBehaviour context, string userId)
    {
        // Register, login and third-party login pass the caller's user id instead of the one read
        // from UserStore.
        Glog(context, "register", userId);
    }
    public static void GLogLogin(MonoBehaviour context, string userId)
    {
        Glog(context, "login", userId);
    }

    // 第三方登录发送GLOG
    public static void GLogOtherLogin(MonoBehaviour context, string userId)
    {
        Glog(context, "other_login", userId);
    }
    public static void GLogGuestLogin(MonoBehaviour context)
    {
        Glog(context, "guest_login");
    }

    // 发送Glog
    private static void Glog(MonoBehaviour context, string action)
    {
        // GetUserId's result is turned into text with ToString before it goes into the form.
        Glog(context, action, UserStore.GetUserId().ToString());
    }
    private static void Glog(MonoBehaviour context, string action, string userId)
    {
        // 统计Glog
        Dictionary<string, string> dict = new Dictionary<string, string>{
            {"event", action},
            {"userid", userId}
        };
        // The form fields are event and userid, and both trailing arguments are null, so no
        // handler is supplied here for the response or for a failure; afterwards the plugin gets
        // the same event name with an empty parameter string.
        HttpUtils.PostBg<string>(context, "https://log.app.example/handler/Log/EventHandler.ashx?method=ClickAck", dict, null, null);

        // 通知插件
        PluginInterface.SendMessageToPlugin(unity_event.UNITY_STATISTICS, action, string.Empty);
    }

    // 发送UM
    public static void UMRegisterEvent(string userId)
    {
        // UM events skip the HTTP log and reach only the plugin.
        Dictionary<string, string> dict = new Dictionary<string, string>{
            {"userid", userId}
        };
        // JsonMapper turns the dictionary into a JSON object; for example, user 42 becomes
        // {"userid":"42"}, quoted because the values are strings.
        var paramJson = JsonMapper.ToJson(dict);
        PluginInterface.SendMessageToPlugin(unity_event.UNITY_STATISTICS, "__register", paramJson);
    }
    public static void UMLoginEvent(string userId)
    {
        Dictionary<string, string> dict = new Dictionary<string, string>{
            {"userid", userId}
        };
        var paramJson = JsonMapper.ToJson(dict);
        PluginInterface.SendMessageToPlugin(unity_event.UNITY_STATISTICS, "__login", paramJson);
    }
    public static void UMSubmitPayEvent(string userId, string orderid, string item, string amount)
    {
        Dictionary<string, string> dict = new Dictionary<string, string>{
            {"userid", userId},
            {"orderid", orderid},
            {"item", item},
            {"amount", amount},
        };
        // Order id, item and amount go through unchanged as strings, so an amount like "9.90"
        // keeps its formatting.
        var paramJson = JsonMapper.ToJson(dict);
        PluginInterface.SendMessageToPlugin(unity_event.UNITY_STATISTICS, "__submit_payment", paramJson);
    }
    public static void UMFinishPayEvent(string userId, string orderid, string item, string amount)
    {
        Dictionary<string, string> dict = new Dictionary<string, string>{
            {"userid", userId},
            {"orderid", orderid},
            {"item", item},
            {"amount", amount},
        };
        var paramJson = JsonMapper.ToJson(dict);
        PluginInterface.SendMessageToPlugin(unity_event.UNITY_STATISTICS, "__finish_payment", paramJson);
    }
    public static void UMEnterCustomized()
    {
        // Custom events carry no parameters; the number at the end of the name is what tells them
        // apart.
        PluginInterface.SendMessageToPlugin(unity_event.UNITY_STATISTICS,
                                            "__cust_event_1",
                                            string.Empty);
    }
    public static void UMEnterShop()
    {
        PluginInterface.SendMessageToPlugin(unity_event.UNITY_STATISTICS,
                                            "__cust_event_2",
                                            string.Empty);
    }
    public static void UMEnterShopDetail()
    {
        PluginInterface.SendMessageToPlugin(unity_event.UNITY_STATISTICS,
                                            "__cust_event_3",
                                            string.Empty);
    }
    
    // 发送Fb
    public static void FBEnterShopDetail(string content, double price)
    {
        // Values are typed as object so that price serialises as a JSON number, while currency is
        // always the text USD.
        Dictionary<string, object> dict = new Dictionary<string, object>{
            {"fb_content", content},
            {"fb_currency", "USD"},
            {"fb_x_price", price},
        };
        var paramJson = JsonMapper.ToJson(dict);
        PluginInterface.SendMessageToPlugin("unity.fb.statistics", 
                                            "fb_mobile_content_view", 
                                            paramJson);
    }
    /// <summary>
    /// Same payload as the content-view event; only the event name differs.
    /// </summary>
    public static void FBAddedToCartEvent(string content, double price)
    {
        Dictionary<string, object> dict = new Dictionary<string, object>{
            {"fb_content", content},
            {"fb_currency", "USD"},
            {"fb_x_price", price},
        };
        var paramJson = JsonMapper.ToJson(dict);
        PluginInterface.SendMessageToPlugin("unity.fb.statistics", 
                                            "fb_mobile_add_to_cart", 
                                            paramJson);
    }
    public static void FBFinishPayEvent(string content, double price, int num)
    {
        // Besides item count, content, price and currency, this payload repeats the currency under
        // a second key and adds a true purchase flag.
        Dictionary<string, object> dict = new Dictionary<string, object>{
            {"fb_num_items", num},
            {"fb_content", content},
            {"fb_currency", "USD"},
            {"fb_x_price", price},
            {"fb_x_currency", "USD"},
            {"fb_x_purchase", true},
        };
        var paramJson = JsonMapper.ToJson(dict);
        // The event name is an empty string here, unlike the other two FB methods, so everything
        // this call reports sits in the JSON.
        PluginInterface.SendMessageToPlugin("unity.fb.statistics", 
                                            string.Empty, 
                                            paramJson);
    }
}

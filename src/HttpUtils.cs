/*
 * Sends HTTP POST and GET requests from a MonoBehaviour's coroutine, adds four fixed fields and
 * the device identifier to every request, and turns the reply into a callback. Post and Get build
 * the form or query dictionary, optionally show a Loading overlay, then start SendPost or SendGet.
 * Those wait for the request, pass it to MakeResponse and dismiss the overlay afterwards.
 * MakeResponse treats non-200 replies as errors, passes string replies through raw, and parses
 * other types with JsonUtility, checking the code field when the type is a BaseModel. Whether an
 * overlay was shown also decides whether toasts appear.
 */
using UnityEngine;
using System.Collections;
using dorlaTor;
using System;
using System.Collections.Generic;
using Models;
using UnityEngine.Events;
using UnityEngine.Networking;
using qhUtil;

public class HttpUtils
{
    /// <summary>
    /// Builds a form with the fixed fields first and then the caller's pairs; param must not be
    /// null because it is enumerated. isBg false asks for an overlay, and the overlay's presence
    /// later enables toasts.
    /// </summary>
    public static void Post<T>(
        MonoBehaviour context,
        string url,
        Dictionary<string, string> param,
        UnityAction<T> successAction = null,
        UnityAction<string> errorAction = null,
        bool isBg = false)
    {
        WWWForm wForm = new WWWForm();
        wForm.AddField("isfree", "0");
        wForm.AddField("edition", "1");
        wForm.AddField("deviceID", SystemInfo.deviceUniqueIdentifier);
        wForm.AddField("platOS","3");
        foreach (KeyValuePair<string, string> pair in param)
        {
            wForm.AddField(pair.Key, pair.Value);
        }

        Loading loading = null;
        if (!isBg)
        {
            // Loading.Show returns null when no Canvas object exists, so loading can stay null
            // even for a foreground call; that null then also suppresses toasts in MakeResponse.
            loading = Loading.Show();
        }
        context.StartCoroutine(SendPost<T>(context, loading, url, wForm, successAction, errorAction));
    }

    /// <summary>
    /// 静默发送，并不currentAction
    /// </summary>
    public static void PostBg<T>(
        MonoBehaviour context,
        string url,
        Dictionary<string, string> param,
        UnityAction<T> successAction = null,
        UnityAction<string> errorAction = null)
    {
        // No overlay is shown, and because loading stays null MakeResponse shows no toasts either,
        // so failures reach only errorAction.
        Post<T>(context, url, param, successAction, errorAction, true);
    }

    public static void Get<T>(
        MonoBehaviour context,
        string url,
        UnityAction<T> successAction = null,
        UnityAction<string> errorAction = null)
    {
        // A fresh empty dictionary is needed because the full Get adds the fixed fields into the
        // dictionary it receives.
        Get<T>(context, url, new Dictionary<string, string>(), successAction, errorAction);
    }

    public static void GetBg<T>(
        MonoBehaviour context,
        string url,
        UnityAction<T> successAction = null,
        UnityAction<string> errorAction = null)
    {
        Get<T>(context, url, new Dictionary<string, string>(), successAction, errorAction, true);
    }

    public static void GetBg<T>(
        MonoBehaviour context,
        string url,
        Dictionary<string, string> param,
        UnityAction<T> successAction = null,
        UnityAction<string> errorAction = null)
    {
        Get<T>(context, url, param, successAction, errorAction,true);
    }

    public static void Get<T>(
        MonoBehaviour context,
        string url,
        Dictionary<string, string> param,
        UnityAction<T> successAction = null,
        UnityAction<string> errorAction = null,
        bool isBg = false)
    {
        // The fixed fields are added into the caller's own dictionary, so that object is changed.
        // Dictionary.Add throws ArgumentException if a key is already present, for example when
        // the same dictionary is passed to Get twice or the caller already set deviceID.
        param.Add("isfree","0");
        param.Add("edition","1");
        param.Add("deviceID", SystemInfo.deviceUniqueIdentifier);
        param.Add("platOS", "3");
        Loading loading = null;
        if (!isBg)
        {
            loading = Loading.Show();
        }
        
        context.StartCoroutine(SendGet<T>(context, loading, url, param, successAction, errorAction));
    }

    private static IEnumerator SendPost<T>(
        MonoBehaviour context,
        Loading loading,
        string _url,
        WWWForm _wForm,
        UnityAction<T> successAction,
        UnityAction<string> errorAction)
    {
        UnityWebRequest request = UnityWebRequest.Post(_url, _wForm);
        request.timeout = 15;
        // The coroutine resumes only when the request has finished or the 15-second timeout has
        // elapsed.
        yield return request.SendWebRequest();
        // loading != null doubles as the toast flag for MakeResponse.
        MakeResponse(request, successAction, errorAction, loading != null);

        if (loading != null)
        {
            // The overlay is removed only after the callbacks have run.
            loading.Dismiss();
        }
    }

    private static IEnumerator SendGet<T>(
        MonoBehaviour context,
        Loading loading,
        string _url,
        Dictionary<string, string> param,
        UnityAction<T> successAction,
        UnityAction<string> errorAction)
    {
        // andParam starts as null, and concatenating null with a string gives just the string, so
        // the result is "&k1=v1&k2=v2". Each pair gets a leading '&', which fits a url that
        // already carries a "?" query; for example "a?x=1" with isfree 0 becomes "a?x=1&isfree=0".
        // Keys and values are appended without URL escaping.
        string andParam = null;
        foreach (KeyValuePair<string, string> kvp in param)
        {
            andParam = andParam + "&" + kvp.Key + "=" + kvp.Value;
        }
        UnityWebRequest request = UnityWebRequest.Get(_url + andParam);
        request.timeout = 15;
        yield return request.SendWebRequest();

        MakeResponse(request, successAction, errorAction, loading != null);

        if (loading != null)
        {
            loading.Dismiss();
        }
    }

    private static void MakeResponse<T>(UnityWebRequest request,
        UnityAction<T> successAction,
        UnityAction<string> errorAction,
        bool isShowToast
        )
    {
        // Any transport error, HTTP error or status other than 200 takes the error path, so even a
        // 2xx reply other than 200 is reported as an error.
        if (request.isNetworkError || request.isHttpError || request.responseCode != 200)
        {
            Debug.Log("HttpUtils error :" + request.error);
            if (errorAction != null)
            {
                errorAction(request.error);
            }

            if (isShowToast)
            {
                // Text item 177 from LangManager is shown only for requests that had an overlay.
                Toast.Show(LangManager.GetTextItem(177));
            }
        }
        else
        {
            Debug.Log("HttpUtils response" + request.downloadHandler.text);
            // For T string the raw body is returned without parsing; the cast goes through object
            // because T is not known to be string when this compiles.
            if (typeof(T) == typeof(string))
            {
                if (successAction != null)
                {
                    successAction((T)(object)request.downloadHandler.text);
                }
                return;
            }
            T response = default(T);
            try
            {
                // A parse exception is passed to errorAction as its full text, and no toast is
                // shown.
                response =  JsonUtility.FromJson<T>(request.downloadHandler.text);
            }
            catch (System.Exception e)
            {
                if (errorAction != null)
                {
                    errorAction(e.ToString());
                }
                Debug.LogWarningFormat("[unity]: HttpUtils  Failed: {0}", e.ToString());
                return;
            }
            if (response != null)
            {
                if (response is BaseModel)
                {
                    BaseModel baseModel = response as BaseModel;
                    // For BaseModel replies, code 0 is success. Code 1000 clears the stored user
                    // info and loads the Welcome scene, after the toast for foreground calls and
                    // at once for background ones. Any other code only shows the server message
                    // and calls neither callback.
                    if (baseModel.code == 0)
                    {
                        if (successAction != null)
                        {
                            successAction(response);
                        }
                    
                    }
                    else if (baseModel.code == 1000)
                    {
                        if (isShowToast)
                        {
                            // The user-info reset and scene change run in the toast's callback
                            // rather than immediately.
                            Toast.Show(baseModel.message, () =>
                            {
                                 Singleton<CharInfo>.Instance.MarkEverUserInfo(string.Empty);
                                 Misc.LoadScene("Welcome");   
                            });
                        }
                        else
                        {
                            Singleton<CharInfo>.Instance.MarkEverUserInfo(string.Empty);
                            Misc.LoadScene("Welcome");
                        }
                    }
                    else
                    {
                        if (isShowToast)
                        {
                            Toast.Show(baseModel.message);
                        }
                    }
                }
                else
                {
                    // Types not derived from BaseModel go to successAction without any code check.
                    if (successAction != null)
                    {
                        successAction(response);
                    }
                }
                
            }
            else
            {
                if (errorAction != null)
                {
                    errorAction("解析Json异常");
                }
            }
        }
    }
}

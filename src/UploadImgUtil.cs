/*
 * Uploads image files in two stages on coroutines run by the given MonoBehaviour. POST first
 * requests an upload token, then starts one UploadLegacy coroutine per path; each posts its file
 * with the token fields and turns the returned size/URL list into a RePicUrls. Send shows a
 * loading indicator, and photoNum counts outstanding results. Each success and each CallError
 * decrements it through DismissLoading, which hides the indicator at zero. The success callback
 * runs once per uploaded file, and the error callback can run once per failed one.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using qhFeedback;
using System.IO;

public class UploadImgUtil
{
    Action<RePicUrls> successCallback;
    Action<string> errorCallback;
    MonoBehaviour monoBehaviour;

    Loading loading;//菊花指示器
    int photoNum; //图片张数

    /// <summary>
    /// Hidden, so every instance is built with a MonoBehaviour to run coroutines on.
    /// </summary>
    private UploadImgUtil() {

    }

    public UploadImgUtil(MonoBehaviour monoBehaviour)
    {
        if (monoBehaviour == null)
        {
            throw new Exception("monoBehaviour can not be null");
        }
        this.monoBehaviour = monoBehaviour;
    }


    /// <summary>
    /// The static overloads wrap a single path or an array into a list and send it through a fresh
    /// instance.
    /// </summary>
    public static void SendImg(MonoBehaviour monoBehaviour, string photos, Action<RePicUrls> successCallback, Action<string> errorCallback = null)
    {
        SendImg(monoBehaviour, new string[] { photos }, successCallback, errorCallback);
    }

    public static void SendImg(MonoBehaviour monoBehaviour, string[] photos, Action<RePicUrls> successCallback, Action<string> errorCallback = null)
    {
        SendImg(monoBehaviour, new List<string>(photos), successCallback, errorCallback);
    }

    public static void SendImg(MonoBehaviour monoBehaviour, List<string> photos, Action<RePicUrls> successCallback, Action<string> errorCallback = null)
    {
        new UploadImgUtil(monoBehaviour).Send(photos, successCallback, errorCallback);
    }

    public void Send(List<string> photos, Action<RePicUrls> successCallback, Action<string> errorCallback = null)
    {
        // This return happens before the indicator exists, so CallError has nothing to hide.
        if (photos.Count == 0)
        {
            CallError("没有图片");
            Debug.LogError("没有图片");
            return;
        }

        loading = Loading.Show();

        // The counter starts at the number of paths; each path's success or error takes one off.
        photoNum = photos.Count;

        this.successCallback = successCallback;
        this.errorCallback = errorCallback;

        try
        {
            monoBehaviour.StartCoroutine(POST(photos, "https://api.app.example/api/v1/common/uploadtoken"));
        }
        catch (Exception e)
        {
            CallError(e.ToString());
            Debug.LogError(e.ToString());
        }
    }

    IEnumerator POST(List<string> photos, string url)
    {
        string srcCode = "4";

        var photoForm = new WWWForm();
        photoForm.AddField("deviceOs", SystemInfo.operatingSystem);
        photoForm.AddField("srcCode", srcCode);
        photoForm.AddField("appVersion", "1.0");
        photoForm.AddField("deviceName", SystemInfo.deviceName);
        photoForm.AddField("deviceId", SystemInfo.deviceUniqueIdentifier);
        photoForm.AddField("scenario", "glaze");

        // The token request carries device fields and the same scenario value used on upload.
        WWW www = new WWW(url, photoForm);
        yield return www;
        if (www.error != null)
        {
            // Without a token no photo is uploaded: this one error ends them all.
            photoNum = 1;
            CallError(www.error);
            Debug.LogError(www.error);
        }
        else
        {
            // Only token.data is used; its fields are copied into every upload form.
            Token token = JsonUtility.FromJson<Token>(www.text);
            qhFeedback.Data data = token.data;

            // All uploads start in the same pass, so their results arrive in no fixed order.
            foreach (var item in photos)
            {
                monoBehaviour.StartCoroutine(UploadLegacy(item, data));
            }
        }
    }
    IEnumerator UploadLegacy(string photoPath, qhFeedback.Data d)
    {
        if (!File.Exists(photoPath))
        {
            CallError("文件不存在");
            Debug.LogError("文件不存在");
            yield break;
        }

        var bytes = File.ReadAllBytes(photoPath);

        var form = new WWWForm();
        form.AddField("scenario", "glaze");
        form.AddField("thumbnail", d.thumbnail);
        form.AddField("timestamp", d.timestamp);
        form.AddField("token", d.token);
        form.AddField("uid", "glaze");
        form.AddField("watermark", d.watermark ?? string.Empty);
        form.AddField("appid", d.appId);
        // The file is sent as image/png under its bare file name, without the directory.
        form.AddBinaryData("file", bytes, Path.GetFileName(photoPath), "image/png");

        var www = UnityWebRequest.Post("https://upload.app.example/uploadService/upload", form);

        yield return www.SendWebRequest();

        // Either kind of failure takes one off the counter through CallError, so the indicator
        // stays until the remaining uploads finish.
        if (www.isNetworkError || www.isHttpError)
        {
            CallError(www.error);
            Debug.LogError(www.error);
        }
        else
        {
            Debug.Log("Request Response: " + www.downloadHandler.text);

            var imageData = JsonUtility.FromJson<ImageData>(www.downloadHandler.text);
            ImageDataURL url = imageData.data;
            List<ImageURL> imgList = url.img_urls;
            Dictionary<string, string> dict = new Dictionary<string, string>();
            // Keys are the size types; Dictionary.Add throws if the response repeats one.
            foreach (var item in imgList)
            {
                dict.Add(item.sizetype, item.url);
            }
            string L = string.Empty;
            string M = string.Empty;
            string S = string.Empty;
            string O = string.Empty;

            // TryGetValue sets a missing size to null, replacing the empty-string start value.
            dict.TryGetValue("original", out O);
            dict.TryGetValue("L", out L);
            dict.TryGetValue("M", out M);
            dict.TryGetValue("S", out S);
            // The constructor order is L, M, original, S, not the order the values were read in.
            RePicUrls res = new RePicUrls(L, M, O, S);

            if (successCallback != null)
            {
                successCallback(res);
            }
            DismissLoading();
        }
    }

    void CallError(string error)
    {
        if (errorCallback != null)
        {
            errorCallback(error);
        }

        DismissLoading();
    }

    void DismissLoading()
    {
        // For example, with three photos the counter starts at 3, and two successes plus one error
        // bring it to 0 and hide the indicator.
        photoNum--;
        // The clamp stops extra calls, such as the empty-list error, from driving it negative.
        if (photoNum < 0)
            photoNum = 0;
        if (loading != null && photoNum == 0)
        {
            loading.Dismiss();
            loading = null;
        }
    }

}

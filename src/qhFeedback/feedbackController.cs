/*
 * Collects feedback text, an optional contact and up to three photo paths, then posts them. Photos
 * arrive from a native plugin through injectPhotoAlbum, and each one fills the next displayPhotos
 * slot. With no photos, Send posts the form directly. Otherwise it requests an upload token and
 * starts one upload coroutine per photo. Each upload reply appends a JSON object of size-keyed
 * URLs to rePicUrls until photoRecieveCount reaches the photo count; that last reply posts the
 * feedback with the closed JSON array. A successful post clears the page and shows a confirmation.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using LitJson;

namespace qhFeedback{
    /// <summary>
    /// Shape of the upload-token reply, filled by JsonUtility, so its field names must match the
    /// reply's JSON keys.
    /// </summary>
    [System.Serializable]
    public class Token
    {
        public int returnCode;
        public string returnMessage;
        public Data data;
    }

    [System.Serializable]
    public class Data
    {
        public string uploadUrl;
        public string appId;
        public string thumbnail;
        public string timestamp;
        public string uid;
        public string watermark;
        public string token;
        public string uploadPath;
    }

    /// <summary>
    /// Shape of an upload reply; only data.img_urls is read from it.
    /// </summary>
    [System.Serializable]
    public class ImageData
    {
        public int return_code;
        public string return_message;
        public ImageDataURL data;
    }

    [System.Serializable]
    public class ImageDataURL
    {
        public List<ImageURL> img_urls;
    }

    [System.Serializable]
    public class ImageURL
    {
        public string url;
        public string filetype;
        public string sizetype;
    }

    /// <summary>
    /// The URLs of one uploaded picture by size. JsonUtility turns each instance into one element
    /// of refPicUrls.
    /// </summary>
    [System.Serializable]
    public class RePicUrls
    {
        public string l;
        public string m;
        public string o;
        public string s;
        public RePicUrls()
        {
        }
        public RePicUrls(string l, string m, string o, string s)
        {
            this.l = l;
            this.m = m;
            this.o = o;
            this.s = s;
        }
    }

}

/// <summary>
/// Derives from ModelController; its injectPhotoAlbum override receives the chosen photo paths.
/// </summary>
public class feedbackController : ModelController
{
    public Text txtSumbit;
    public Text txtWordCount;
    public Text txtPhotoCount;
    public InputField inputFeedback;
    public InputField inputContact;
    public Image[] displayPhotos;
    public Button btnSubmit;
    public Button btnBack;
    public Button btnAddImage;
    public GameObject pageMain;
    private string mContent;
    /// <summary>
    /// Number of upload replies parsed in the current send; compared with photos.Count to detect
    /// the last one.
    /// </summary>
    private int photoRecieveCount;
    private int photoMax = 3;
    /// <summary>
    /// Local file paths in the order they were added; each index matches a displayPhotos slot.
    /// </summary>
    private List<string> photos = new List<string>();
    /// <summary>
    /// JSON array under construction. It starts as "[", each upload appends an object and a comma,
    /// and the last upload replaces the final comma with "]".
    /// </summary>
    private string rePicUrls = "[";
    

    void Start(){
        // For example, with no photos and photoMax 3 this shows 0/3.
        txtPhotoCount.text = photos.Count.ToString() + '/' + photoMax.ToString();
        btnSubmit.onClick.AddListener(delegate{Send();});
        btnBack.onClick.AddListener(delegate{Back();});
        btnAddImage.onClick.AddListener(GetPhoto);
        inputFeedback.onValueChanged.AddListener(OnFeedbackInputChange);
        txtWordCount.text = inputFeedback.text.Length + "/" + inputFeedback.characterLimit.ToString();
    }

    void Update()
    {
        // Polled every frame, so submit is enabled only while the feedback text is not empty.
        if (inputFeedback.text.Length == 0)
        {
            btnSubmit.interactable = false;
            txtSumbit.color = new Color(1,1,1,0.5f);
        }
        else
        {
            btnSubmit.interactable = true;
            txtSumbit.color = new Color(1,1,1,1);
        }
    }

    public void Send()
    {
        if(photos.Count != 0){
            // Replies of an earlier, unfinished send do not count towards this one.
            photoRecieveCount = 0;
            rePicUrls = "[";
            var deviceOs = SystemInfo.operatingSystem;
            //产品Code
            string srcCode = "4";
            WWWForm tokenForm = new WWWForm();
            tokenForm.AddField("deviceOs", deviceOs);
            tokenForm.AddField("srcCode", srcCode);
            tokenForm.AddField("appVersion", "1.0");
            tokenForm.AddField("deviceName", SystemInfo.deviceName);
            tokenForm.AddField("deviceId", SystemInfo.deviceUniqueIdentifier);
            tokenForm.AddField("scenario", "glaze");
            StartCoroutine(POST("https://api.studio.example/api/v1/common/uploadtoken", tokenForm));
        }
        else{
            WWWForm form = new WWWForm();
            form.AddField("feedbackType", "9");
            form.AddField("content", inputFeedback.text);
            // Without photos, refPicUrls is sent as an empty JSON array.
            form.AddField("refPicUrls", "[]");
            form.AddField("linkWay", inputContact.text);
            StartCoroutine(Send("https://api.studio.example/api/v1/user/feedback", form));
        }
    }

    IEnumerator POST(string url, WWWForm form)
    {
        WWW www = new WWW(url, form);
        yield return www;
        if (www.error != null)
        {
            mContent = "error :" + www.error;
            // No token, no uploads: the feedback and photos stay for another try.
            Toast.Show(dorlaTor.LangManager.GetTextItem(177));
            yield break;
        }
        else
        {
            mContent = www.text;
        }
        // The data of the token reply holds the upload fields that every photo upload reuses.
        qhFeedback.Token token =  JsonUtility.FromJson<qhFeedback.Token>(mContent);
        qhFeedback.Data d = token.data;
        // Uploads run concurrently, so replies can finish in any order, and rePicUrls lists the
        // pictures in reply order rather than photo order.
        foreach(var photoPath in photos)
        {
            StartCoroutine(UploadLegacy(photoPath, d));
        }
        
        
    }

    IEnumerator UploadLegacy(string photoPath, qhFeedback.Data d)
    {
        // Reads the whole file into memory. A missing file throws and ends this coroutine, so no
        // reply is counted for it.
        byte[] bytes = File.ReadAllBytes(photoPath);

        WWWForm form = new WWWForm();
        form.AddField("scenario", "glaze");
        form.AddField("thumbnail", d.thumbnail);
        form.AddField("timestamp", d.timestamp);
        form.AddField("token", d.token);
        form.AddField("uid", "glaze");
        // A null watermark is sent as an empty field.
        if(d.watermark == null)
        {
            form.AddField("watermark", string.Empty);
        }
        else
        {
            form.AddField("watermark", d.watermark);
        }
        
        form.AddField("appid", d.appId);
        form.AddBinaryData("file", bytes, System.IO.Path.GetFileName(photoPath), "image/png");
        UnityWebRequest www = UnityWebRequest.Post("https://uploads.studio.example/uploadService/upload", form);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            // The reply holds no picture urls; this send ends here and can be tried again.
            Toast.Show(dorlaTor.LangManager.GetTextItem(177));
            yield break;
        }
        else
        {
            print("Request Response: " + www.downloadHandler.text);
        }
        qhFeedback.ImageData imageData =  JsonUtility.FromJson<qhFeedback.ImageData>(www.downloadHandler.text);
        qhFeedback.ImageDataURL images = imageData.data;
        List<qhFeedback.ImageURL> imageURL = images.img_urls;
        Dictionary<string, string> rePicDict = new Dictionary<string, string>();
        // Keys by sizetype; a repeated sizetype makes Dictionary.Add throw and end this coroutine.
        foreach(qhFeedback.ImageURL item in imageURL)
        {
            rePicDict.Add(item.sizetype, item.url);
        }
        string l = string.Empty;
        string m = string.Empty;
        string o = string.Empty;
        string s = string.Empty;

        // A size missing from the reply leaves its variable null, because TryGetValue sets the out
        // value to default on a miss.
        rePicDict.TryGetValue("original", out o);
        rePicDict.TryGetValue("L", out l);
        rePicDict.TryGetValue("M", out m);
        rePicDict.TryGetValue("S", out s);

        qhFeedback.RePicUrls rePic = new qhFeedback.RePicUrls(l, m, o, s);
        string rePicUrl = JsonUtility.ToJson(rePic);
        // For example, after two of three replies the string is "[{...},{...},".
        rePicUrls += rePicUrl + ',';
        photoRecieveCount += 1;

        

        // Only the reply that brings the count up to photos.Count posts the feedback; with 3
        // photos, the third reply posts.
        if(photoRecieveCount == photos.Count)
        {
            // Drops the trailing comma before closing the array.
            rePicUrls = rePicUrls.Remove(rePicUrls.Length - 1);
            rePicUrls += ']';
            print(rePicUrls);

            
            WWWForm form1 = new WWWForm();
            form1.AddField("feedbackType", "9");
            form1.AddField("content", inputFeedback.text);
            form1.AddField("refPicUrls", rePicUrls);
            form1.AddField("linkWay", inputContact.text);
            StartCoroutine(Send("https://api.studio.example/api/v1/user/feedback", form1));
            // Reset so that a later Send starts a fresh count and array.
            photoRecieveCount = 0;
            rePicUrls = "[";
        }
        
    }

    IEnumerator Send(string url, WWWForm form)
    {
        WWW www = new WWW(url, form);
        yield return www;
        if (www.error != null)
        {
            mContent = "error :" + www.error;
            // Not sent: no thanks, and the feedback stays for another try.
            Toast.Show(dorlaTor.LangManager.GetTextItem(177));
            yield break;
        }
        else
        {
            mContent = www.text;
        }
        print(mContent);
        Clear();
        // The confirmation box is shown once the feedback post is answered: its OK hides this page,
        // which would stop the token request, the uploads and the post still running.
        dorlaTor.msgBox.Show(string.Empty, dorlaTor.LangManager.GetTextItem(171), new dorlaTor.msgBox.ButtonArg[] { dorlaTor.msgBox.ButtonArg.OK(() => {
            gameObject.SetActive(false); pageMain.SetActive(true);
        }) });
    }

    public Sprite DisplayPhoto(string pathToFile){
        
        Texture2D screenShot = GetScreenshotImage(pathToFile);
        // Covers the whole texture, with the pivot at its centre.
        return Sprite.Create(screenShot, new Rect(0.0f, 0.0f, screenShot.width, screenShot.height), new Vector2(0.5f, 0.5f));
    }

    private Texture2D GetScreenshotImage(string filePath)
    {
        Texture2D texture = null;
        if (File.Exists(filePath))
        {
            var fileData = File.ReadAllBytes(filePath);
            texture = new Texture2D(2, 2, TextureFormat.RGB24, false);
            texture.LoadImage(fileData); //..this will auto-resize the texture dimensions.
        }
        return texture;
    }

    public override void injectPhotoAlbum(WB_String t)
    {
        // The path is added first, so photos.Count - 1 is this photo's slot; for example, the
        // first photo fills displayPhotos[0].
        AddPhotos(t.value);
        txtPhotoCount.text = photos.Count.ToString() + '/' + photoMax.ToString();
        displayPhotos[photos.Count -1].color = new Color(1,1,1,1);
        displayPhotos[photos.Count -1].sprite = DisplayPhoto(t.value);
    }

    public void Clear()
    {
        // The slots are reset only when photos exist; the photo list is then replaced with a new
        // empty list.
        if(photos.Count > 0)
        {
            foreach (var item in displayPhotos)
            {
                // A fully transparent colour hides the empty slot.
                item.color = new Color(0,0,0,0);
                item.sprite = null;
            }
        }
        
        photos = new List<string>();
        inputContact.GetComponent<InputField>().text = string.Empty;
        inputFeedback.text = string.Empty;
    }

    public string GetMimeMapping(string fileName)
    {
        string mimeType = "application/octet-stream";
        string fileExtension;
        fileExtension = Path.GetExtension(fileName).ToLower();
        Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(fileExtension);

        if (regKey != null && regKey.GetValue("Content Type") != null)
            mimeType = regKey.GetValue("Content Type").ToString();

        return mimeType;
    }

    public void Back(){
        // Discards the photos and text before hiding the page.
        Clear();
        gameObject.SetActive(false);
    }

    private void OnFeedbackInputChange(string s)
    {
        // For example, 12 characters typed with a limit of 200 shows 12/200.
        txtWordCount.text = inputFeedback.text.Length + "/" + inputFeedback.characterLimit.ToString();
    }

    private void GetPhoto()
    {
        // Asks the plugin only for the remaining slots; for example, with 1 photo already added it
        // requests 2.
        int count = photoMax - photos.Count;
        PluginInterface.SendMessageToPlugin(unity_event.UNITY_GET_PHOTO_ALBUM, count.ToString(), string.Empty);
    }
    private void AddPhotos(string photoPath)
    {
        photos.Add(photoPath);
    }
}

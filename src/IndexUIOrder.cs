/*
 * Drives the customised-order page. It shows the saved model snapshot and lets the user pick a
 * studio from a list fetched over HTTP, choose a count and enter contact details. Submit is
 * enabled only once the form is complete and the agreement is ticked. Submitting uploads the
 * snapshot through UploadImgUtil, then opens PayBox with an order built from the form and the
 * advance amount, and a payment result with code "0" clears the form. Studio covers and detail
 * pictures are fetched with WWW and stored as PNG files in an on-disk cache whose names are listed
 * in imgsFromCache, so later loads read them from disk.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Models;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class IndexUIOrder : ModelController
{
    public Image imgThumbnail;
    public Button btnBack;
    public Button btnAddNum;
    public Button btnReduceNum;
    public Button btnSubmit;
    public Button btnAgreement;
    public Text textTitleBar;
    public Text textNum;
    public Text textNickname;
    public Text textTotalMoney;
    public Text textAdvance;
    public InputField inputName;
    public InputField inputPhone;
    public InputField inputFacebook;
    public InputField inputAddress;
    public Toggle toggleAgreement;
    public ToggleGroup tgToggles;
    public GameObject agreement;
    public GameObject sutdioDetail;
    public GameObject detailContent;
    public Scrollbar scrollbar;
    public Image imgDetailThumbnail;
    public Text textDetailTitle;
    public Text textDetailJianjie;
    /// <summary>
    /// Order count, kept between 1 and 100 by the add and reduce buttons.
    /// </summary>
    int num = 1;
    /// <summary>
    /// -1 means no studio is chosen yet, and CheckData keeps submit disabled while it stays -1.
    /// </summary>
    private int studioId = -1;
    /// <summary>
    /// Advance charged by the pay box; it stays 30 until RequestAdvance parses a value from the
    /// server.
    /// </summary>
    decimal advance = 30;
    bool agree;
    /// <summary>
    /// Prices of the selected studio; only priceMin enters the displayed total.
    /// </summary>
    decimal priceMin;
    decimal priceMax;
    /// <summary>
    /// True while the studio detail panel is open, so the back button closes that panel first
    /// instead of the whole page.
    /// </summary>
    bool isOnDetail;
    private string workImgPath;//保存好的图片路径
    private string orderID;
    /// <summary>
    /// File names, without extension, of the pictures in the on-disk order image cache; LoadCache
    /// and SaveToCache fill it.
    /// </summary>
    List<string> imgsFromCache = new List<string>();
    /// <summary>
    /// Handles of the running detail loads, kept so OpenDetail can stop them when another studio is
    /// opened.
    /// </summary>
    Coroutine detailHeadLoading;
    Coroutine detailPicsLoading;

    // ------------------------------------------
    void Start()
    {
        StatisticsUtils.GLogEnterCustomized(this);
        StatisticsUtils.UMEnterCustomized();
        Singleton<CharInfo>.Instance.MarkGuideCustomized();
        LoadCache();
        // Listeners are added once here; adding them in OnEnable would stack another set on every
        // reactivation.
        InitListener();
    }

    /// <summary>
    /// Unity calls this on every activation, and on the first one before Start, so the snapshot,
    /// nickname, address, studio list and advance are refreshed each time the page opens.
    /// </summary>
    void OnEnable()
    {
        LoadWorksImg();
        LoadNickname();
        LoadAddress();
        RequestStudios();
        RequestAdvance();
    }

    public override void injectPay(WB_PAY t)
    {
        // Only resultCode "0" clears the form through Reset; any other code leaves the entered
        // data in place.
        if (t.resultCode == "0")
        {
            Reset();
        }
    }

    void LoadWorksImg()
    {
        var name = Singleton<CharInfo>.Instance.GetCurrentOrderModelName();
        // Uses the current order model name, else the last one; with neither, workImgPath keeps
        // its previous value and the thumbnail is not reloaded.
        if (name == null)
        {
            name = Singleton<CharInfo>.Instance.GetLastOrderModelName();
        }
        if (name != null)
        {
            workImgPath = qhConsts.Path.ModelShotPath + name + ".png";
            LoadThumbNailImage();
        }
    }


    /// <summary>
    /// 昵称如果是邮箱登录的，显示游客
    /// </summary>
    void LoadNickname()
    {
        // Login type 1 shows a localized text in place of the stored nickname; both branches
        // append the same second localized text.
        if (UserStore.GetLoginType() != 1)
        {
            textNickname.text = UserStore.GetNickname() + dorlaTor.LangManager.GetTextItem(282);
        }
        else
        {
            textNickname.text = dorlaTor.LangManager.GetTextItem(281) + dorlaTor.LangManager.GetTextItem(282);
        }
    }


    void LoadAddress()
    {
        var user = UserStore.GetCurrentUser();
        if (user != null)
        {
            inputName.text = user.ShopName;
            inputPhone.text = user.ShopPhone;
            inputAddress.text = user.ShopAddress;
            // Called directly because on the first activation InitListener has not run yet, so
            // setting the fields above does not trigger CheckData.
            CheckData(null);
        }
    }

    void InitListener()
    {
        inputName.onValueChanged.AddListener(CheckData);
        inputPhone.onValueChanged.AddListener(CheckData);
        inputFacebook.onValueChanged.AddListener(CheckData);
        inputAddress.onValueChanged.AddListener(CheckData);
        // Back first closes an open studio detail; only a second press hides the whole page.
        btnBack.onClick.AddListener(() =>
        {
            if (isOnDetail)
            {
                sutdioDetail.SetActive(false);
                isOnDetail = false;
            }
            else
            {
                gameObject.SetActive(false);
            }
        });
        btnAgreement.onClick.AddListener(() =>
        {
            agreement.SetActive(true);
        });
        btnSubmit.onClick.AddListener(() =>
        {
            // Form values are captured when the button is clicked, but num and advance are read
            // from the fields only when the upload succeeds.
            var userName = inputName.text;
            var phone = inputPhone.text;
            var facebook = inputFacebook.text;
            var address = inputAddress.text;
            // Without a login, registration comes first and the upload starts from its callback;
            // the logged-in branch runs the same upload at once.
            if (!UserStore.IsLogin())
            {
                RegisterBox.Show(() =>
                {
                    UploadImgUtil.SendImg(this,
                       workImgPath, (repic) =>
                       {
                           ShowPayBox(num, repic.l, userName, address, phone, facebook, advance);
                       },
                       (error) =>
                       {
                           // A failed upload only shows a toast; no pay box opens.
                           Toast.Show(dorlaTor.LangManager.GetTextItem(177));
                       });
                });
            }
            else
            {
                UploadImgUtil.SendImg(this,
                   workImgPath, (repic) =>
                   {
                       ShowPayBox(num, repic.l, userName, address, phone, facebook, advance);
                   },
                   (error) =>
                   {
                       Toast.Show(dorlaTor.LangManager.GetTextItem(177));
                   });
            }
        });
        btnAddNum.onClick.AddListener(() =>
        {
            // Caps the count at 100: at 99 the check passes and num becomes 100, at 100 it
            // returns.
            if (num > 99)
            {
                return;
            }
            num++;
            textNum.text = num.ToString();
            SetTotalMoney();
        });
        btnReduceNum.onClick.AddListener(() =>
        {
            if (num <= 1)
            {
                return;
            }
            num--;
            textNum.text = num.ToString();
            SetTotalMoney();

        });
        toggleAgreement.onValueChanged.AddListener((agree) =>
        {
            // The lambda parameter shadows the agree field, hence the this qualifier.
            this.agree = agree;
            CheckData(null);
        });
    }

    // 检查信息是否完善
    private void CheckData(string content)
    {
        // The string argument is ignored so the method can serve as an onValueChanged listener;
        // all four fields are re-read on each call.
        var userName = inputName.text;
        var phone = inputPhone.text;
        var facebook = inputFacebook.text;
        var address = inputAddress.text;
        // Submit is enabled only when name, phone, facebook and address are non-empty, the
        // agreement is on and a studio is selected.
        btnSubmit.interactable = !string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(phone)
             && string.IsNullOrEmpty(facebook) == false && !string.IsNullOrEmpty(address)
             && agree && studioId != -1;
    }

    private void InitializedItems(List<Studio> studios)
    {
        // A null or empty response leaves the previous toggles and selection in place.
        if (studios == null || studios.Count == 0)
        {
            return;
        }
        // Clearing first stops a refetch on reactivation from adding a second set of studio items.
        qhUtil.Misc.DestroyAllChildren(tgToggles.transform);
        for (int i = 0; i < studios.Count; i++)
        {
            var studio = studios[i];
            var path = "Assets/Prefabs/Index/studio.prefab";
            UnityEngine.Object obj = Singleton<AssetMgr>.Instance.LoadAsset<GameObject>(path);
            GameObject gameObject = UnityEngine.Object.Instantiate(obj) as GameObject;
            gameObject.transform.SetParent(tgToggles.gameObject.transform);
            var tog = gameObject.transform.Find("Toggle");
            var label = gameObject.transform.Find("Toggle/Label");
            var bg = gameObject.transform.Find("bg");
            var toggle = tog.GetComponent<Toggle>();
            var text = label.GetComponent<Text>();
            var image = bg.GetComponent<Image>();
            var button = bg.GetComponent<Button>();
            // Sharing one ToggleGroup makes the studios mutually exclusive.
            toggle.group = tgToggles;
            text.text = studio.Name;
            gameObject.transform.localScale = Vector3.one;
            StartCoroutine(LoadImg(image, studio.CoverPic));
            // The first studio is turned on before its listener is attached, so no handler fires
            // and its id and prices are set here directly.
            if (i == 0)
            {
                toggle.isOn = true;
                studioId = studio.Id;
                priceMin = Convert.ToDecimal(studio.PriceMin);
                priceMax = Convert.ToDecimal(studio.PriceMax);
                SetTotalMoney();
            }
            // Each closure captures its own loop-local studio; a toggle turning off does nothing,
            // since the newly selected toggle in the group handles the change.
            toggle.onValueChanged.AddListener((agree) =>
            {
                if (agree)
                {
                    studioId = studio.Id;
                    priceMin = Convert.ToDecimal(studio.PriceMin);
                    priceMax = Convert.ToDecimal(studio.PriceMax);
                    SetTotalMoney();
                    CheckData(null);
                }
            });
            // Tapping the cover background fetches the studio by id and opens its detail.
            button.onClick.AddListener(() =>
            {
                RequestStudiosDetail(studio.Id);
            });
        }
    }

    private void SetTotalMoney()
    {
        // Total is priceMin times count, e.g. priceMin 199 and num 3 give ￥597, followed by a plus
        // sign in size-50 rich text.
        textTotalMoney.text = "￥" + (priceMin * num) + "<size=50> +</size>";
    }

    // 加载缩略图
    void LoadThumbNailImage()
    {
        // Without the snapshot file the thumbnail is left as it is.
        var tex = GetScreenshotImage(workImgPath);
        if (tex == null)
        {
            return;
        }
        // The sprite covers the whole texture with a centred pivot.
        Sprite sp = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        imgThumbnail.sprite = sp;
    }

    private Texture2D GetScreenshotImage(string filePath)
    {
        // Returns null when the file does not exist.
        Texture2D texture = null;
        if (File.Exists(filePath))
        {

            var fileData = File.ReadAllBytes(filePath);

            texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);

            // LoadImage replaces the 2x2 size with the decoded image's dimensions.
            texture.LoadImage(fileData);

        }
        return texture;
    }

    private void OpenDetail(Studio studio)
    {
        if (studio == null)
        {
            return;
        }
        sutdioDetail.SetActive(true);
        isOnDetail = true;
        // Removes only children that hold an imgDetail child, which are pictures of an earlier
        // detail, and keeps other content. Destroy takes effect after the frame, so the child
        // count and indices stay stable during the loop.
        for (int i = 0; i < detailContent.transform.childCount; i++)
        {
            var child = detailContent.transform.GetChild(i);
            var go = child.transform.Find("imgDetail");
            if (go != null)
            {
                Destroy(child.gameObject);
            }
        }
        textDetailTitle.text = studio.Name;
        // The previous workshop's pictures stop loading, so they do not join this list.
        if (detailPicsLoading != null)
        {
            StopCoroutine(detailHeadLoading);
            StopCoroutine(detailPicsLoading);
        }
        detailHeadLoading = StartCoroutine(LoadImg(imgDetailThumbnail, studio.HeadPic));
        detailPicsLoading = StartCoroutine(LoadDetailImg(studio.PicList));
        scrollbar.value = 1;
    }

    private void Reset()
    {
        inputName.text = string.Empty;
        inputPhone.text = string.Empty;
        inputFacebook.text = string.Empty;
        inputAddress.text = string.Empty;
        // Clears inputs, agreement and count; the studio selection and advance stay as they are.
        agree = false;
        toggleAgreement.isOn = agree;
        num = 1;
        textNum.text = num.ToString();
    }

    private void ShowPayBox(int num, string picUrl, string userName, string address, string phone, string facebook, decimal advance)
    {
        // The order's price is the advance converted to double, not the studio price times count;
        // count and studio id go as separate fields.
        var model = new CustomizedOrder
        {
            count = num,
            picUrl = picUrl,
            studioID = studioId,
            buyer = userName,
            address = address,
            phone = phone,
            facebook = facebook,
            name = "payment",
            price = decimal.ToDouble(advance),

        };
        PayBox.Show(model);
    }

    // --------------------------------- http request ---------------------------
    private void RequestStudios()
    {
        var lang = GetLang();
        // Requests the first page of up to 10 studios, with the current language code as a
        // parameter.
        HttpUtils.Get<StudioListModel>(this, "https://api.studio-orders.example/handler/OrderSystemHandler.ashx?method=GetStudioList&pageIndex=1&pageSize=10", lang
               , (StudioListModel model) =>
             {
                 var list = model.StudioList;
                 InitializedItems(list);
             }, null);
    }

    private void RequestAdvance()
    {
        HttpUtils.GetBg<string>(this, "https://api.studio-orders.example/handler/OrderSystemHandler.ashx?method=GetAdvanceConfig"
               , (string model) =>
               {
                   try
                   {
                       // A reply that does not parse is logged and the previous advance, 30 by
                       // default, stays in use.
                       advance = decimal.Parse(model);
                       textAdvance.text = "￥" + advance;
                   }
                   catch (Exception e)
                   {
                       Debug.Log(e.ToString());
                   }

               }, null);
    }

    private void RequestStudiosDetail(int id)
    {
        var lang = GetLang();
        // Id goes into the same dictionary as the language, so both are sent; OpenDetail receives
        // the parsed studio.
        lang.Add("Id", id.ToString());
        HttpUtils.Get<Studio>(this, "https://api.studio-orders.example/handler/OrderSystemHandler.ashx?method=GetStudioById"
            , lang
               , OpenDetail, null, false);
    }

    IEnumerator LoadImg(Image image, string imgURL)
    {
        // 从缓存里读取
        var cacheName = GetFileNameFromURL(imgURL);
        // A cache hit needs a listed name and a file that loads at a width of 10 or more;
        // otherwise the picture is downloaded.
        if (imgsFromCache.Contains(cacheName))
        {
            Texture2D cacheTex = GetSavedImage(qhConsts.Path.OrderImagePathName + cacheName + ".png");
            if (cacheTex != null)
            {
                // Cached and downloaded sprites use a bottom-left pivot.
                var cacheSp = Sprite.Create(cacheTex,
                   new Rect(0, 0, cacheTex.width, cacheTex.height),
                   new Vector2(0, 0));
                image.sprite = cacheSp;
                yield break;
            }
        }

        WWW www = new WWW(imgURL);
        yield return www;
        var userTex = www.texture;
        var tempSp = Sprite.Create(userTex,
               new Rect(0, 0, userTex.width, userTex.height),
               new Vector2(0, 0));

        image.sprite = tempSp;
        // SaveToCache keeps the download only if it is wider than 20 pixels.
        SaveToCache(userTex, GetFileNameFromURL(imgURL));
    }

    IEnumerator LoadDetailImg(List<string> picList)
    {
        // Pictures load one after another, so they join detailContent in list order, and each
        // prefab is parented only after its sprite is set.
        for (int i = 0; i < picList.Count; i++)
        {
            var path = "Assets/Prefabs/Index/studioImg.prefab";
            UnityEngine.Object obj = Singleton<AssetMgr>.Instance.LoadAsset<GameObject>(path);
            GameObject gameObject = UnityEngine.Object.Instantiate(obj) as GameObject;

            var tran = gameObject.transform.Find("imgDetail");
            var img = tran.GetComponent<Image>();

            // 缓存中读
            var cacheName = GetFileNameFromURL(picList[i]);
            Texture2D cacheTex = imgsFromCache.Contains(cacheName) ? GetSavedImage(qhConsts.Path.OrderImagePathName + cacheName + ".png") : null;
            if (cacheTex != null)
            {
                var cacheSp = Sprite.Create(cacheTex,
               new Rect(0, 0, cacheTex.width, cacheTex.height),
               new Vector2(0, 0));
                img.sprite = cacheSp;
                gameObject.transform.parent = detailContent.transform;
                gameObject.transform.localScale = Vector3.one;
                // A cached picture still waits one frame, spreading the file reads across frames.
                yield return null;
            }
            else
            {
                WWW www = new WWW(picList[i]);
                yield return www;
                var userTex = www.texture;
                var tempSp = Sprite.Create(userTex,
                       new Rect(0, 0, userTex.width, userTex.height),
                       new Vector2(0, 0));
                img.sprite = tempSp;
                SaveToCache(userTex, GetFileNameFromURL(picList[i]));
                gameObject.transform.parent = detailContent.transform;
                gameObject.transform.localScale = Vector3.one;
            }
        }
    }

    Dictionary<string, string> GetLang()
    {
        var lang = new Dictionary<string, string>();
        // Maps the app language to the server code: Traditional Chinese to CHT, Simplified Chinese
        // to CHS, every other language to ENG.
        if (dorlaTor.LangSetting.Current == dorlaTor.LanguageID.ChineseTraditional)
        {
            lang.Add("language", "CHT");
        }
        else if (dorlaTor.LangSetting.Current == dorlaTor.LanguageID.ChineseSimplified)
        {
            lang.Add("language", "CHS");
        }
        else
        {
            lang.Add("language", "ENG");
        }
        return lang;
    }

    void LoadCache()
    {
        // A newly created directory leaves the list empty; otherwise every file's name without
        // extension is recorded, whatever its extension.
        if (!Directory.Exists(qhConsts.Path.OrderImagePathName))
        {
            Directory.CreateDirectory(qhConsts.Path.OrderImagePathName);
        }
        else
        {
            string[] files = Directory.GetFiles(qhConsts.Path.OrderImagePathName);
            foreach (var item in files)
            {
                imgsFromCache.Add(Path.GetFileNameWithoutExtension(item));
            }
        }
    }

    void SaveToCache(Texture2D png, string fileName)
    {
        // 宽度不大于20的视为无效
        if (png.width > 20)
        {
            var pngBytes = png.EncodeToPNG();
            var realFileName = qhConsts.Path.OrderImagePathName + fileName + ".png";
            // FileMode.Create overwrites an existing file of the same name.
            FileStream file = File.Open(realFileName, FileMode.Create);
            BinaryWriter binary = new BinaryWriter(file);
            binary.Write(pngBytes);
            file.Close();
            imgsFromCache.Add(Path.GetFileNameWithoutExtension(realFileName));
        }
    }
    private static string GetFileNameFromURL(string URL)
    {
        // Example: a URL ending in /pics/abc.jpg splits into pieces ending pics, abc, jpg and
        // yields abc. URLs sharing that base name map to the same cache name, and the URL needs at
        // least one '/' or '.' for the index to exist.
        string[] spl = URL.Split('/', '.');
        return spl[spl.Length - 2];
    }

    private static Texture2D GetSavedImage(string filePath)
    {
        Texture2D texture = null;
        if (File.Exists(filePath))
        {
            var fileData = File.ReadAllBytes(filePath);
            texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
            texture.LoadImage(fileData);
            // 宽度少于10的视为无效
            if (texture.width < 10)
            {
                return null;
            }
        }
        return texture;
    }

}

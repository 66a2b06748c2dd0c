/*
 * Shows a workshop item's detail page. RequestItemDetialFromServer fetches the item's JSON by id
 * and starts LoadImages, which fills in the name and price, sizes the scroll content, and then
 * loads the homepage picture and each detail picture. Each picture comes from a PNG on disk when
 * its name is in imgsFromCache; otherwise it is downloaded and written back to disk. OnEnable
 * rebuilds that name list from the cache directory. Start wires the buttons and records the
 * content position, which OnDisable restores so the page reopens scrolled back to the start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using LitJson;
using System;

public class UIWorkShopItemDetail : MonoBehaviour
{
    public GameObject btnBack;
    public GameObject btnBuy;
    public GameObject btnCustomService;
    public GameObject imgPics;
    public GameObject imgHomePage;
    public Text txtName;
    public Text txtPrice;
    public Transform transContent;
    public Sprite spOrignalBg;
    /// <summary>
    /// Raw JSON from the last detail request, parsed by LoadImages.
    /// </summary>
    string mContent;
    /// <summary>
    /// Id of the last requested item, sent by the buy button.
    /// </summary>
    int curItemId;
    Vector2 position;
    RectTransform rectContect;
    /// <summary>
    /// Shared by LoadImg and LoadImages, so only one download is tracked at a time.
    /// </summary>
    WWW www;

    //存放从Cache中查找到的图片Name，由于同一个物品详情必定有很多个SaveImage方法调用，所以这里的变量需要实时更新
    public List<string> imgsFromCache = new List<string>();
    //dispose时销毁的对象
    List<GameObject> mListPicsObj = new List<GameObject>();

    void Start()
    {
        btnBack.GetComponent<Button>().onClick.AddListener(() => this.gameObject.SetActive(false));
        btnBuy.GetComponent<Button>().onClick.AddListener(OnBtnBuyClicked);
        btnCustomService.GetComponent<Button>().onClick.AddListener(OnBtnCustomServiceClicked);
        rectContect = transContent.gameObject.GetComponent<RectTransform>();
        position = rectContect.position;
    }

    void OnEnable()
    {
        // Collects file names without their extensions, matching the names GetFileNameFromURL
        // yields; GetFiles throws if the directory does not exist.
        string[] files = Directory.GetFiles(qhConsts.Path.WorkshopImageDetailPathName);
        foreach (string file in files)
        {
            string shortName = Path.GetFileNameWithoutExtension(file);
            if (!imgsFromCache.Contains(shortName))
            {
                imgsFromCache.Add(shortName);
            }
        }
    }

    private void OnDisable()
    {
        rectContect.position = position;
    }

    public void RequestItemDetialFromServer(int id, string lang)
    {
        curItemId = id;
        // The id and lang are joined directly, so any query separator must be part of lang.
        HttpUtils.Get<string>(this, "https://api.shop.example/handler/OrderSystemHandler.ashx?method=GetGlazeById&id=" + id + lang, (data) =>
        {
            mContent = data;
            StartCoroutine(LoadImages());
        }, null);
    }

    /// <summary>
    /// Destroys only the holders made by LoadImages and resets the homepage image, so a new item
    /// does not stack onto the old pictures.
    /// </summary>
    public void ClearPics()
    {
        foreach (GameObject picHolder in mListPicsObj)
        {
            Destroy(picHolder);
        }
        mListPicsObj.Clear();
        imgHomePage.GetComponent<Image>().sprite = spOrignalBg;
    }

    IEnumerator LoadImages()
    {
        WorkShop.ItemDetail item = JsonUtility.FromJson<WorkShop.ItemDetail>(mContent);

        StatisticsUtils.GLogEnterShopDetail(this);
        StatisticsUtils.UMEnterShopDetail();
        StatisticsUtils.FBEnterShopDetail(item.Name, item.DiscountPrice);

        string itemHomepagePicURL = item.HomepagePic;
        List<string> itemDetailPics = item.PicList;
        txtName.text = item.Name;
        // A discount price of zero or below falls back to the regular price.
        if (item.DiscountPrice > 0)
        {
            txtPrice.text = "￥" + UIWorkShopItem.PriceFormat((UIWorkShopItem.RoundToDollar(item.DiscountPrice).ToString()));
        }
        else
        {
            txtPrice.text = "￥" + UIWorkShopItem.PriceFormat((UIWorkShopItem.RoundToDollar(item.Price).ToString()));
        }

        // The extra element is the homepage picture, so three detail pictures give a content
        // height of 4 × 820 = 3280.
        ResizeTheContent(itemDetailPics.Count + 1);
        
        string fileName = UIWorkShopItem.GetFileNameFromURL(itemHomepagePicURL);
        if (imgsFromCache.Contains(fileName))//图片从Cache中获取
        {
            // A cached file is always read as name + ".png", the same path SaveToCache writes.
            Texture2D texture = UIWorkShopItem.GetSavedImage(qhConsts.Path.WorkshopImageDetailPathName + fileName + ".png");
            Sprite sp = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            imgHomePage.GetComponent<Image>().sprite = sp;
        }
        else//图片从服务器加载
        {
            #region 主页图
            // Waits for LoadImg itself, so www is read before it is disposed or replaced.
            yield return StartCoroutine(LoadImg(itemHomepagePicURL, imgHomePage));
            #endregion
        }

        foreach (string URL in itemDetailPics)
        {
            // Each copy of the imgPics template is kept in mListPicsObj so ClearPics can destroy
            // it.
            GameObject picHolder = Instantiate(imgPics, transContent);
            mListPicsObj.Add(picHolder);
            picHolder.SetActive(true);
            // The sprite is set on the holder's first child, not on the holder itself.
            GameObject picSprite = picHolder.transform.GetChild(0).gameObject;

            fileName = UIWorkShopItem.GetFileNameFromURL(URL);
            if (imgsFromCache.Contains(fileName))//图片从Cache中获取
            {
                Texture2D texture = UIWorkShopItem.GetSavedImage(qhConsts.Path.WorkshopImageDetailPathName + fileName + ".png");
                Sprite sp = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                picSprite.GetComponent<Image>().sprite = sp;
                // Yields one frame per cached picture, so the decoding is spread across frames.
                yield return null;
            }
            else//图片从服务器加载
            {
                // Waiting on LoadImg keeps the downloads one at a time, so www refers to this
                // picture when it is disposed below.
                yield return StartCoroutine(LoadImg(URL, picSprite));
            }

            if (www != null)
            {
                www.Dispose();
            }
        }
    }

    IEnumerator LoadImg(string imgURL, GameObject img)
    {

        // Overwrites the shared www; LoadImages disposes it after each detail picture.
        www = new WWW(imgURL);
        yield return www;

        Texture2D png = www.texture;

        SaveToCache(png, imgURL);

        Sprite tempSp = Sprite.Create(png, new Rect(0, 0, png.width, png.height), new Vector2(0.0f, 0.0f));
        img.GetComponent<Image>().sprite = tempSp;
    }

    void SaveToCache(Texture2D png, string imgURL)
    {
        // Textures 20 pixels wide or narrower are shown but never written to disk.
        if (png.width > 20)
        {
            string shortName = UIWorkShopItem.GetFileNameFromURL(imgURL);
            //转换为字节流
            byte[] bytes = png.EncodeToPNG();
            //保存到文件中
            FileStream file = File.Open(qhConsts.Path.WorkshopImageDetailPathName + shortName + ".png", FileMode.Create);
            BinaryWriter writer = new BinaryWriter(file);
            writer.Write(bytes);
            file.Close();
        }
    }

    void ResizeTheContent(int elementCount)
    {
        RectTransform rectContect = transContent.gameObject.GetComponent<RectTransform>();
        float x = rectContect.sizeDelta.x;
        // Only the height changes; each element is given a fixed 820 units.
        rectContect.sizeDelta = new Vector2(x, elementCount * 820);
    }

    void OnBtnBuyClicked()
    {
        qhEvent.GlobalEvent.fire(qhEvent.ID.workshop_onItemBuyClick, this, curItemId);
    }

    void OnBtnCustomServiceClicked()
    {
        // The title is localized text item 311; the message holds fixed contact details and offers
        // only an acknowledge button.
        dorlaTor.msgBox.Show(dorlaTor.LangManager.GetTextItem(311), "   Facebook:Sample Studio\n   Email:support@studio.example", dorlaTor.msgBox.ButtonArg.Ack());
    }

}

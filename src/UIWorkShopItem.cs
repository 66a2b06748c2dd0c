/*
 * Builds one product cell in the shop list. init fills its name, sale count and prices, and
 * UIWorkShop's loader later calls LoadImg, polls IsImageLoaded and then calls Dispose. LoadImg
 * uses a cached PNG named after the URL's file name when UIWorkShop's cache list has that name and
 * the file decodes. Otherwise RequestImg downloads the image, shows it and writes it to the cache.
 * While a request exists, Update restarts it after an error, and taps on the cell fire global
 * events carrying the item id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class UIWorkShopItem : MonoBehaviour
{
    public Text txtItemName, txtPrice,txtOrgPrice, txtSaleValue;
    public Button btnShowDetail, btnBuy;
    public GameObject imgThumbnail, imgLoading;
    private string itemName;
    private string imgURL;
    private int Id;
    private float price;
    private float orgPrice;
    private float timer;
    private float time;
    private bool isLoadComplete = false;
    private WWW www;
    // Use this for initialization
    void Start()
    {
        btnShowDetail.onClick.AddListener(OnBtnShowDetailClick);
        btnBuy.onClick.AddListener(OnBtnBuyClick);
        imgThumbnail.GetComponent<Button>().onClick.AddListener(OnBtnShowDetailClick);
    }

    /// <summary>
    /// timer counts down by frame time and is reset to time after each check.
    /// </summary>
    void Update()
    {
        // Either no request was made yet or Dispose cleared it, so there is nothing to retry.
        if (www == null)
            return;

        if (timer > 0)
        {
            timer -= Time.deltaTime;
        }
        if (timer < 0)
        {
            timer = 0;
        }
        // When the countdown reaches zero, a request that reports an error is restarted with a new
        // www, and the countdown starts over from time.
        if (timer == 0)
        {
            if (www.error != null)
            {
                StartCoroutine(RequestImg());
            }
            timer = time;
        }
    }

    public void init(int id, string name, float price, float orgPrice, int saleValue, string URL)
    {
        Id = id;
        itemName = name;
        this.price = RoundToDollar(price);
        this.orgPrice = RoundToDollar(orgPrice);
        imgURL = URL;
        // Tests the raw argument, not the rounded field. When a value is zero or less, the
        // original price label (and likewise the sale count label) is left unchanged.
        if (orgPrice > 0)
        {
            txtOrgPrice.text = "￥" + orgPrice;
        }

        if (saleValue > 0)
        {
            txtSaleValue.text = dorlaTor.LangManager.GetTextItem(343)+" "+saleValue.ToString();
        }

        txtItemName.text = name;
        // The sale price goes through PriceFormat, while the original price is shown as plain
        // text.
        txtPrice.text = "￥" + PriceFormat(this.price.ToString());
        
    }
    
    //从缓存中加载图像
    public void LoadImg()
    {
        string fileName = GetFileNameFromURL(imgURL);
        // The cache list holds names without extension, which matches what GetFileNameFromURL
        // returns for the saved files.
        if (UIWorkShop.imgsFromCache.Contains(fileName))
        {
            Texture2D tex = GetSavedImage(qhConsts.Path.WorkshopImagePathName+fileName+".png");
            if (tex != null)
            {
                Sprite sp = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(.5f, .5f));


                imgThumbnail.GetComponent<Image>().sprite = sp;
                imgLoading.SetActive(false);

                isLoadComplete = true;
                Debug.Log("加载完成");
            }
            else
            {
                // The name is listed but the file is missing or decodes too small, so it falls
                // back to the download.
                StartCoroutine(RequestImg());
            }
        }
        else
        {
            StartCoroutine(RequestImg());
        }
    }

    private IEnumerator RequestImg()
    {
        // Kept in the field so that Update can retry it and IsImageLoaded can poll it.
        www = new WWW(imgURL);
        yield return www;

        Texture2D texture2D = www.texture;
        // The texture is written to the cache before it is displayed.
        SaveToCache(texture2D);
        Sprite tempSp = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height),
            new Vector2(0, 0));
        imgThumbnail.GetComponent<Image>().sprite = tempSp;
        imgLoading.SetActive(false);
        isLoadComplete = true;
        Debug.Log("加载完成");
    }

    private void SaveToCache(Texture2D png)
    {
        if (png.width > 20)//有些时候会返回一个空的纹理，需要排除
        {
            string fileName = GetFileNameFromURL(imgURL);
            byte[] bytes = png.EncodeToPNG();
            // FileMode.Create overwrites an existing file, so two URLs ending in the same file
            // name share one cache entry.
            FileStream file = File.Open(qhConsts.Path.WorkshopImagePathName + fileName + ".png", FileMode.Create);
            BinaryWriter binary = new BinaryWriter(file);
            binary.Write(bytes);
            file.Close();
        }
    }

    public static string GetFileNameFromURL(string URL)
    {
        string[] path = URL.Split('/', '.');
        return path[path.Length - 2];
    }

    public static Texture2D GetSavedImage(string filePath)
    {
        Texture2D texture = null;
        if (File.Exists(filePath))
        {
            byte[] fileData = File.ReadAllBytes(filePath);
            texture = new Texture2D(2, 2, TextureFormat.RGB24,false);
            texture.LoadImage(fileData); //..this will auto-resize the texture dimensions.
            if (texture.width < 10)//有些时候会返回一个空的纹理，需要排除
                return null;
        }

        // Null when the file is missing or decodes narrower than 10 pixels.
        return texture;
    }
  

    /// <summary>
    /// Wraps the whole part and the fractional part each in the same color tag, with the fraction
    /// also in a size 36 tag. For example, 12.5 becomes 12 in the color tag followed by .5 in the
    /// color and size tags. A value without a dot gets only the color tag, and empty input stays
    /// empty.
    /// </summary>
    public static string PriceFormat(string price)
    {
        if (price == string.Empty)
            return string.Empty;

        if (!price.Contains("."))
        {
            return "<color=#d36325>" + price + "</color>";
        }

        string tempValue = string.Empty;
        string[] value = price.Split('.');
        tempValue += "<color=#d36325>" + value[0] + "</color>";
        tempValue += "<color=#d36325><size=36>." + value[1] + "</size></color>";
        return tempValue;
    }

    public static float RoundToDollar(float price)
    {
        // Returns the price unchanged, so every caller's value passes through as given.
        return price;
    }


    public bool IsImageLoaded()
    {
        return isLoadComplete || www.isDone;
    }

    public bool LoadComplete => isLoadComplete;

    public void Dispose()
    {
        // Clearing www also stops Update from retrying.
        if (www != null)
        {
            www.Dispose();
            www = null;
        }
    }

    private void OnBtnShowDetailClick()
    {
        // UIWorkShop handles this by opening the detail page for Id.
        qhEvent.GlobalEvent.fire(qhEvent.ID.workshop_onItemShowDetailClick, this, Id);
    }

    private void OnBtnBuyClick()
    {
        // UIWorkShop handles this by asking for a login if needed and then opening the buyer info
        // page.
        qhEvent.GlobalEvent.fire(qhEvent.ID.workshop_onItemBuyClick, this, Id);
    }
}

/*
 * Shows the order confirmation page for one item: init fills in the buyer's name, phone and
 * address and the item's name and unit price, then starts loading the thumbnail from its URL. The
 * plus and minus buttons keep a quantity between 1 and 100 and recompute the total from the unit
 * price that init saved, showing it in both price labels. Confirm packs the buyer, the message,
 * the quantity text and the current total into a ShoppingOrder and hands it to PayBox. init must
 * run before confirm, because itemId, userName, phoneNumber and price are only set there.
 */
using System.Collections;
using System.Collections.Generic;
using Models;
using UnityEngine;
using UnityEngine.UI;

public class UIWorkShopComfirm : MonoBehaviour
{
    public GameObject btnBack;
    public GameObject btnConfirm;
    public Text txtUserName;
    public Text txtUserAddress;
    public Text txtItemName;
    public Text txtTotalPriceTop, txtTotalPirceBot;
    public InputField txtMessage;
    public Image itemThumbnail;
    public Image imgPlus, imgMins;
    public GameObject btnPlus, btnMins;
    public Sprite imgPlusLight, imgPlusGray, imgMinsLight, imgMinsGray;
    public Text txtNumber;
    /// <summary>
    /// Unit price saved by init; every total is recomputed from it on each press, not from the
    /// previous total.
    /// </summary>
    private float initPrice;
    private int itemId;
    private string userName;
    private string phoneNumber;
    private string orderID;
    /// <summary>
    /// Total for the current quantity. It starts as the unit price and is the value SubmitOrder
    /// sends.
    /// </summary>
    private float price;

    /// <summary>
    /// Quantity, kept between 1 and 100 by the two button handlers.
    /// </summary>
    private int curNumber = 1;
    private int payType = 3;

    // Use this for initialization
    void Start()
    {
        txtNumber.text = curNumber.ToString();
        // Back only hides the page. The typed message stays, and the quantity stays until the next
        // init resets it.
        btnBack.GetComponent<Button>().onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
        });

        btnConfirm.GetComponent<Button>().onClick.AddListener(SubmitOrder);
        btnPlus.GetComponent<Button>().onClick.AddListener(OnBtnPlusClicked);
        btnMins.GetComponent<Button>().onClick.AddListener(OnBtnMinsClicked);
        // Grey at start; init greys it again when the page opens for another item.
        if (curNumber == 1)
            imgMins.GetComponentInParent<Image>().sprite = imgMinsGray;
    }

    public void init(string userName, string phoneNumber, string address, string itemName, float price,
        string imgURL, int itemId)
    {
        txtUserName.text = userName + " " + phoneNumber;
        txtUserAddress.text = address;
        txtItemName.text = itemName;
        // At quantity one both total labels show the unit price, wrapped in PriceFormat's markup.
        txtTotalPirceBot.text = "￥" + UIWorkShopItem.PriceFormat(UIWorkShopItem.RoundToDollar(price).ToString());
        txtTotalPriceTop.text = "￥" + UIWorkShopItem.PriceFormat(UIWorkShopItem.RoundToDollar(price).ToString());
        initPrice = UIWorkShopItem.RoundToDollar(price);

        // The thumbnail arrives asynchronously, so the previous item's sprite stays visible until
        // the download finishes.
        StartCoroutine(LoadImg(imgURL));

        this.itemId = itemId;
        this.userName = userName;
        this.phoneNumber = phoneNumber;
        this.price = UIWorkShopItem.RoundToDollar(price);
        // Each item starts again at one piece, so the quantity matches the total shown.
        curNumber = 1;
        txtNumber.text = curNumber.ToString();
        // Minus is greyed at the floor of one and plus is lit, matching the reset quantity.
        imgMins.sprite = imgMinsGray;
        imgPlus.sprite = imgPlusLight;
    }

    private IEnumerator LoadImg(string imgURL)
    {
        // Downloads the image and builds a sprite from the whole texture with a bottom-left pivot.
        // Unlike the list cells, it does no cache lookup.
        WWW www = new WWW(imgURL);
        yield return www;
        Texture2D texture2D = www.texture;
        Sprite tempSp = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height),
            new Vector2(0, 0));
        itemThumbnail.sprite = tempSp;
        Debug.Log("加载完成");
    }

    private void SubmitOrder()
    {
        ShoppingOrder shoppingOrder = new ShoppingOrder();
        shoppingOrder.gpid = itemId.ToString();
        shoppingOrder.message = txtMessage.text;
        // count comes from the label text, which the plus and minus handlers keep equal to
        // curNumber.
        shoppingOrder.count = txtNumber.text;
        shoppingOrder.buyer = userName;
        shoppingOrder.buyerPhone = phoneNumber;
        shoppingOrder.buyerAddress = txtUserAddress.text;
        shoppingOrder.buyer = userName;
        shoppingOrder.name = txtItemName.text;
        // Sends the total for the chosen quantity, not the unit price. For example, a unit price
        // of 12.5 at quantity 3 sends 37.5.
        shoppingOrder.price = price;
        PayBox.Show(shoppingOrder);
    }

    public void OnBtnPlusClicked()
    {
        // At 100 the press only greys plus and changes nothing else, so the quantity never rises
        // above 100. Leaving one lights minus, since the quantity can now go down.
        if (curNumber == 100)
        {
            imgPlus.sprite = imgPlusGray;
            return;
        }
        else if (curNumber == 1)
            imgMins.sprite = imgMinsLight;
        curNumber += 1;
        txtNumber.text = curNumber.ToString();
        // Example: a unit price of 20 at quantity 2 gives a total of 40 after the press.
        price = initPrice * curNumber;
        txtTotalPriceTop.text = "￥" + UIWorkShopItem.PriceFormat(UIWorkShopItem.RoundToDollar(price).ToString());
        txtTotalPirceBot.text = "￥" + UIWorkShopItem.PriceFormat(UIWorkShopItem.RoundToDollar(price).ToString());
    }

    public void OnBtnMinsClicked()
    {
        // At one the press does nothing, and minus is already grey.
        if (curNumber == 1)
            return;
        // Going from 2 to 1 greys minus. Going down from 100 lights plus again.
        if (curNumber == 2)
            imgMins.sprite = imgMinsGray;
        else
            if (curNumber == 100)
            imgPlus.sprite = imgPlusLight;
        curNumber -= 1;
        txtNumber.text = curNumber.ToString();
        price = initPrice * curNumber;
        txtTotalPriceTop.text = "￥" + UIWorkShopItem.PriceFormat(UIWorkShopItem.RoundToDollar(price).ToString());
        txtTotalPirceBot.text = "￥" + UIWorkShopItem.PriceFormat(UIWorkShopItem.RoundToDollar(price).ToString());
    }

    /// <summary>
    /// Maps the current language to a request parameter. Any language other than the two Chinese
    /// variants maps to ENG.
    /// </summary>
    private Dictionary<string, string> GetLang()
    {
        Dictionary<string, string> parameter = new Dictionary<string, string>();
        switch (dorlaTor.LangSetting.Current)
        {
            case dorlaTor.LanguageID.ChineseTraditional:
                parameter.Add("language", "CHT");
                break;

            case dorlaTor.LanguageID.ChineseSimplified:
                parameter.Add("language", "CHS");
                break;

            default:
                parameter.Add("language", "ENG");
                break;
        }

        return parameter;
    }
}

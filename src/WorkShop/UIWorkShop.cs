/*
 * Runs the shop scene. It fetches keyword tabs and a sorted, keyword-filtered item list from the
 * server, fills a two-column scroll list with UIWorkShopItem cells and loads their thumbnails
 * through a shared queue. Item cells, the buyer info page and the confirm page report back through
 * global events. A detail click opens the detail page, and a buy click opens the info page after
 * any needed login and remembers the item id. Submitted info opens the confirm page with that
 * item's data from mDictItem, and a successful payment result returns to the list page.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;

public class UIWorkShop : ModelController
{

    /// <summary>
    /// Names, without extension, of thumbnails already on disk; UIWorkShopItem.LoadImg checks it
    /// before downloading. The list is static and Awake only adds to it, so names can repeat across
    /// scene loads. In the shown code it is only queried with Contains.
    /// </summary>
    public static List<string> imgsFromCache = new List<string>();


    public GameObject pageList;
    public GameObject pageDetail;
    public GameObject pageInfo;
    public GameObject pageConfirm;
    public GameObject txtNoproduct;
    public GameObject btnBack;
    public GameObject btnOrder;
    public GameObject btnRefresh;
    public Transform transContect;

    public GameObject tabs;
    public GameObject objTab;
    public Button btnPriceSort;
    public Button btnSaleSort;
    public GameObject priceAsc, priceDesc;

    public CanvasGroup priceValue, saleValue;

    public GameObject saleAsc, saleDesc;


    private List<string> keywords = new List<string>();
    /// <summary>
    /// Both flags start descending. Each press on a sort button flips its flag before the request,
    /// so the first price press asks for ascending order.
    /// </summary>
    private bool isPriceDesc = true, isSaleDesc = true;
    /// <summary>
    /// 0 sorts by Price, 1 by Amount.
    /// </summary>
    private int typeBySort = 0;

    private string mReceivedData = "";
    private string mLang;
    private WorkShop.ItemList itemList;
    private UIWorkShopItemDetail uiWorkShopItemDetail;
    private int currRequestedPage = 1;
    private int maxRequestedItemForPage = 2;
    /// <summary>
    /// Cells waiting for their thumbnails; two coroutines drain it together.
    /// </summary>
    private Queue<UIWorkShopItem> mQuenePics = new Queue<UIWorkShopItem>();
    private int curItemId;
    /// <summary>
    /// Items of the current list by id, used to build the confirm page and rebuilt with every list.
    /// </summary>
    private Dictionary<int, WorkShop.Item> mDictItem = new Dictionary<int, WorkShop.Item>();
    private float rowHeight;

    private void Awake()
    {
        base.Awake();

        // Both cache folders are created on first run, but only the thumbnail folder's existing
        // files are listed into imgsFromCache.
        if (!Directory.Exists(qhConsts.Path.WorkshopImageDetailPathName))
        {
            Directory.CreateDirectory(qhConsts.Path.WorkshopImageDetailPathName);
        }

        if (!Directory.Exists(qhConsts.Path.WorkshopImagePathName))
        {
            Directory.CreateDirectory(qhConsts.Path.WorkshopImagePathName);
        }
        else
        {
            string[] files = Directory.GetFiles(qhConsts.Path.WorkshopImagePathName);

            foreach (string f in files)
            {
                imgsFromCache.Add(Path.GetFileNameWithoutExtension(f));
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        uiWorkShopItemDetail = pageDetail.GetComponent<UIWorkShopItemDetail>();
        // The content starts one row tall; every list (re-sorted or filtered) is sized from that row.
        rowHeight = transContect.gameObject.GetComponent<RectTransform>().sizeDelta.y;
        // Each subscription made here is removed in OnDestroy.
        qhEvent.GlobalEvent.subscribe<int>(qhEvent.ID.workshop_onItemShowDetailClick, OnItemShowDetailClick);
        qhEvent.GlobalEvent.subscribe<int>(qhEvent.ID.workshop_onItemBuyClick, OnItemBuyClick);
        qhEvent.GlobalEvent.subscribe<WorkShop.UserInfo>(qhEvent.ID.workshop_onInfoSumbited, OnInfoSumbited);
        btnRefresh.GetComponent<Button>().onClick.AddListener(OnBtnRefreshClick);
        btnBack.GetComponent<Button>().onClick.AddListener(() =>
        {
            qhUtil.Misc.LoadScene("Index");
        });
        btnOrder.GetComponent<Button>().onClick.AddListener(() =>
        {
            qhUtil.Misc.LoadScene("Index");
            Singleton<CharInfo>.Instance.MarkFromWorkShopOrder(1);
        });
        Singleton<CharInfo>.Instance.MarkEnteredWorkshop();//标记已经进入过设计工坊

        // InitLang must run before GetAllKeyword, because that URL ends with mLang.
        initBtnOrder();
        InitLang();
        GetAllKeyword();
        GetWorkShopList();

        btnPriceSort.onClick.AddListener(() =>
        {
            SetFilterSelect(true);
        });

        btnSaleSort.onClick.AddListener(() =>
        {
            SetFilterSelect(false);
        });
    }

    private void SetFilterSelect(bool priceSelect)
    {
        if (priceSelect)
        {
            priceValue.alpha = 1;
            saleValue.alpha = 0.7f;
            // The direction flips even when this press only switches the sort field from sales to
            // price.
            isPriceDesc = !isPriceDesc;
            typeBySort = 0;
            priceAsc.SetActive(!isPriceDesc);
            priceDesc.SetActive(isPriceDesc);
            GetWorkShopList();
        }
        else
        {
            priceValue.alpha = 0.7f;
            saleValue.alpha = 1;
            isSaleDesc = !isSaleDesc;
            typeBySort = 1;
            saleAsc.SetActive(!isSaleDesc);
            saleDesc.SetActive(isSaleDesc);
            GetWorkShopList();
        }
    }


    private void GetWorkShopList()
    {
        // Only the active field's direction is sent.
        bool isDesc = typeBySort == 0 ? isPriceDesc : isSaleDesc;

        Dictionary<string, string> parameter = GetLang();

        // Always requests the first page of up to 100 items.
        parameter.Add("pageIndex", "1");
        parameter.Add("pageSize", "100");
        // Selected keyword ids joined by commas, so ids 3 and 7 give 3,7. With no tab selected an
        // empty string is sent.
        parameter.Add("keyword", string.Join(",", keywords.ToArray()));
        parameter.Add("field", typeBySort == 0 ? "Price" : "Amount");
        parameter.Add("order", isDesc ? "desc" : "asc");

        HttpUtils.Post<WorkShop.ItemList>(this, "https://api.shop.example/handler/OrderSystemHandler.ashx?method=GlazePagingList", parameter
            , (WorkShop.ItemList data) =>
            {
                Debug.Log(data.pagecount);
                itemList = data;
                InitializedItems(data.rows);
            }, (string error) =>
            {
                // On failure the old list stays and only the refresh button appears.
                btnRefresh.SetActive(true);
            }, false);
    }

    /// <summary>
    /// 获取所有的关键字
    /// </summary>
    private void GetAllKeyword()
    {
        // Runs once from Start. A tab is created for each keyword in the response, and the tabs
        // are not removed here.
        HttpUtils.Get<WorkShop.KeyWordItemList>(this, "https://api.shop.example/handler/OrderSystemHandler.ashx?method=GetAllKeyWord" + mLang, (WorkShop.KeyWordItemList data) =>
        {
            List<WorkShop.KeyWordModel> keywordModels = data.List;
            foreach (var item in keywordModels)
            {
                GameObject tabHead = Instantiate(objTab, tabs.transform);
                tabHead.SetActive(true);
                Text tabText = tabHead.GetComponentInChildren<Text>();

                tabText.text = item.KeyWord;
                Toggle curToggle = tabHead.GetComponent<Toggle>();

                curToggle.onValueChanged.AddListener((bool isOn) =>
                {
                    if (isOn)
                    {
                        tabText.color = new Color(211 / 255f, 222 / 255f, 237 / 255f);
                        // Toggling a tab adds or removes its id and refetches the whole list at
                        // once.
                        keywords.Add(item.Id.ToString());
                    }
                    else
                    {
                        tabText.color = new Color(0.101960786f, 0.14509805f, 0.2901961f);
                        keywords.Remove(item.Id.ToString());
                    }
                    GetWorkShopList();
                });

                tabHead.transform.parent = tabs.transform;
            }
        });
    }

    void OnDestroy()
    {
        base.OnDestroy();
        qhEvent.GlobalEvent.unsubscribe<int>(qhEvent.ID.workshop_onItemShowDetailClick, OnItemShowDetailClick);
        qhEvent.GlobalEvent.unsubscribe<int>(qhEvent.ID.workshop_onItemBuyClick, OnItemBuyClick);
        qhEvent.GlobalEvent.unsubscribe<WorkShop.UserInfo>(qhEvent.ID.workshop_onInfoSumbited, OnInfoSumbited);
    }

    public override void injectPay(WB_PAY t)
    {
        // Any other result code leaves the current page as it is.
        if (t.resultCode == "0")
        {
            pageList.SetActive(true);
            pageDetail.SetActive(false);
            pageInfo.SetActive(false);
            pageConfirm.SetActive(false);
        }
    }

    /// <summary>
    /// 初始化商品   
    /// </summary>
    private void InitializedItems(List<WorkShop.Item> listItem)
    {
        // Uses the server's total rather than the row count, both here and for the content height.
        txtNoproduct.SetActive(itemList.total == 0);

        btnRefresh.SetActive(false);

        // The previous cells, queue and lookup are discarded so that only this response's items
        // remain.
        mQuenePics.Clear();
        mDictItem.Clear();

        qhUtil.Misc.DestroyAllChildren(transContect);

        foreach (WorkShop.Item model in listItem)
        {
            string path = "Assets/Prefabs/Index/commodity.prefab";

            GameObject obj = Singleton<AssetMgr>.Instance.LoadAsset<GameObject>(path);
            GameObject tempObj = Instantiate(obj, transContect);
            UIWorkShopItem item = tempObj.GetComponent<UIWorkShopItem>();
            tempObj.SetActive(true);


            // A positive discount shows as the sale price, with the full price as the original.
            // Otherwise the full price is shown, and an original of 0 leaves the original label
            // unset.
            if (model.DiscountPrice > 0)
            {
                item.init(model.Id, model.Name, model.DiscountPrice, model.Price, model.Amount,
                    model.HomepageThumbnail);
            }
            else
            {
                item.init(model.Id, model.Name, model.Price, 0, model.Amount,
                    model.HomepageThumbnail);
            }

            mQuenePics.Enqueue(item);
            // Dictionary.Add throws on a duplicate id, which would end the loop with the remaining
            // cells unbuilt.
            mDictItem.Add(model.Id, model);
        }

        // Both coroutines take from the same queue, each handling one cell at a time.
        StartCoroutine(LoadPicsQuene());
        //最多借2个协程同时加载图片
        StartCoroutine(LoadPicsQuene());

        ResizeTheContent(itemList.total);
    }

    private IEnumerator LoadPicsQuene()
    {
        while (mQuenePics.Count != 0)
        {
            // Coroutines run on the main thread with no yield between the count check and Dequeue,
            // so the two loaders cannot take the same cell or dequeue from an empty queue.
            UIWorkShopItem item = mQuenePics.Dequeue();
            item.LoadImg();
            // Waits until the cell has its image or its request is done, then frees the request
            // before taking the next cell.
            yield return new WaitUntil(() => item.IsImageLoaded());
            item.Dispose();
        }
    }

    /// <summary>
    /// 根据当前item的数量重新设置滚动列表的高度
    /// </summary>
    private void ResizeTheContent(int elementCount)
    {
        // Two cells per row, rounded up. For example, 5 items give 2 + 1 = 3 rows, so the height
        // becomes 3 times rowHeight, and 0 items give a height of 0.
        elementCount = (elementCount / 2) + (elementCount % 2);
        RectTransform contentRect = transContect.gameObject.GetComponent<RectTransform>();
        float curWidth = contentRect.sizeDelta.x;
        contentRect.sizeDelta = new Vector2(curWidth, elementCount * rowHeight);
    }

    //显示具体商品的详细页面，并请求数据
    private bool OnItemShowDetailClick(object obj, int id)
    {
        pageDetail.SetActive(true);
        // Old pictures are cleared before the request so another item's images do not show while
        // this one loads.
        uiWorkShopItemDetail.ClearPics();
        uiWorkShopItemDetail.RequestItemDetialFromServer(id, mLang);
        return true;
    }

    private bool OnItemBuyClick(object obj, int id)
    {
        // Without a login, Ack opens the registration box and only its callback opens the info
        // page; Cancel leaves the info page closed.
        if (!UserStore.IsLogin())
        {
            dorlaTor.msgBox.Show(string.Empty, dorlaTor.LangManager.GetTextItem(324),
                dorlaTor.msgBox.ButtonArg.Ack(() =>
                {
                    RegisterBox.Show(() =>
                    {
                        pageInfo.SetActive(true);
                        curItemId = id;

                    });

                }),
                dorlaTor.msgBox.ButtonArg.Cancel());
        }
        else
        {
            pageInfo.SetActive(true);
            curItemId = id;
        }

        return true;
    }

    private void OnBtnRefreshClick()
    {
        btnRefresh.SetActive(false);
        GetWorkShopList();
    }

    private bool OnInfoSumbited(object obj, WorkShop.UserInfo info)
    {
        pageConfirm.SetActive(true);
        // Throws if the list was rebuilt without curItemId since the buy click.
        WorkShop.Item model = mDictItem[curItemId];
        // Uses the same discount rule as the list cells, so the confirm page starts at the price
        // the cell showed.
        if (model.DiscountPrice > 0)
        {
            pageConfirm.GetComponent<UIWorkShopComfirm>().init(info.name, info.contact, info.address, model.Name,
                model.DiscountPrice, model.HomepageThumbnail, curItemId);
        }
        else
        {
            pageConfirm.GetComponent<UIWorkShopComfirm>().init(info.name, info.contact, info.address, model.Name,
                model.Price, model.HomepageThumbnail, curItemId);
        }

        return true;
    }

    private void initBtnOrder()
    {
        // With no orders the button stays visible but disabled, with its label at about half
        // opacity.
        if (Singleton<CharInfo>.Instance.OrderModels.Count == 0)
        {
            btnOrder.GetComponent<Button>().interactable = false;
            btnOrder.transform.GetChild(0).GetComponent<Text>().color = new Color(243 / 255f, 205 / 255f, 122 / 255f, 128 / 255f);
        }
        else
        {
            btnOrder.GetComponent<Button>().interactable = true;
            btnOrder.transform.GetChild(0).GetComponent<Text>().color = new Color(243 / 255f, 205 / 255f, 122 / 255f, 1);
        }

        btnOrder.SetActive(true);
    }

    /// <summary>
    /// 获取语言类型
    /// </summary>
    private void InitLang()
    {
        // Produces a query-string fragment for GET URLs. GetLang below must map languages the same
        // way for POST bodies.
        switch (dorlaTor.LangSetting.Current)
        {
            case dorlaTor.LanguageID.ChineseTraditional:
                mLang = "&language=CHT";
                break;

            case dorlaTor.LanguageID.ChineseSimplified:
                mLang = "&language=CHS";
                break;

            default:
                mLang = "&language=ENG";
                break;
        }
    }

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

namespace WorkShop
{
    [Serializable]
    public class KeyWordItemList
    {
        public List<KeyWordModel> List;
    }

    [Serializable]
    public class KeyWordModel
    {
        public int Id;
        public string KeyWord;
    }


    [Serializable]
    public class ItemList
    {
        public int pagecount;
        public List<Item> rows;
        public int total;
    }

    /// <summary>
    /// A DiscountPrice above 0 is used as the sale price by the list and the confirm page, while
    /// Price is the full price. HomepageThumbnail is the image URL that both load.
    /// </summary>
    [Serializable]
    public class Item
    {
        public string HomepageThumbnail;
        public float DiscountPrice;
        public int Id;
        public int Amount;
        public string Name;
        public float Price;
    }

    [Serializable]
    public class ItemDetail
    {
        public string HomepagePic;
        public float DiscountPrice;
        public int Id;
        public string Name;
        public List<string> PicList;
        public float Price;
    }

    /// <summary>
    /// contact carries the phone number entered on the info page.
    /// </summary>
    public class UserInfo
    {
        public string name;
        public string contact;
        public string address;

        public UserInfo(string name, string contact, string address)
        {
            this.name = name;
            this.contact = contact;
            this.address = address;
        }
    }
}

/*
 * Shows an album of finished pieces and runs the auction that sells one. Start lists the PNG
 * screenshots in the model-shot folder, reorders them, widens the scroll content to fit and builds
 * one thumbnail per file into modelDict, keyed by file name without extension. Picking a thumbnail
 * passes its name to colorMaker and shows any stored sale date and price. OnAuction marks the
 * piece sold, works out its price, adds gold and starts a coroutine that plays a timed bidding
 * sequence. OnModelSold, subscribed to the gold-changed event, records the date and amount.
 * curModel is the shared selection read by both auction and share.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIPhotoAlbumDisplay : MonoBehaviour
{
    public GameObject pageSell;
    public GameObject pageAuction;
    public GameObject imgHand;//点击手指

    public GameObject element;
    public GameObject displayedModel;
    public GameObject IncMoney;
    private Text txtIncMoney;
    public RectTransform contentRect;
    /// <summary>
    /// Stays empty until Start picks the first file; OnAuction checks for this.
    /// </summary>
    private string curModel = string.Empty;
    private string[] files;
    private Dictionary<string, UIModelTN> modelDict = new Dictionary<string, UIModelTN>();
    private ColorMakeUtil colorMaker;

    public GameObject panelMoney;
    public Text txtMoney;
    public GameObject Date;
    public GameObject imgSuccess;
    public Button btnShare;
    public Button btnAuction;
    public Button btnBack;

    public AudioClip audioMoneyInc;
    public AudioClip audioSold;
    public AudioClip audioSuccess;
    public AudioClip audioAuctionBGM;
    private RectTransform rectIncMoney;
    private CanvasGroup canvasGroup;

    /// <summary>
    /// Replaced by every TxtMoneyAnimation call.
    /// </summary>
    private Sequence mScoreSequence;

    private void Start()
    {
        ShowHandForSell();
        
        files = Directory.GetFiles(qhConsts.Path.ModelShotPath, "*.png");
        
        colorMaker = displayedModel.GetComponent<ColorMakeUtil>();

        // SortFiles reorders the array in place, so GenerateModels walks the files in the same
        // order that files[0] is taken from.
        SortFiles(files);
        ResizeTheContent(files.Length);
        GenerateModels();

        txtIncMoney = IncMoney.GetComponent<Text>();
        rectIncMoney = IncMoney.GetComponent<RectTransform>();
        canvasGroup = GetComponent<CanvasGroup>();

        btnAuction.onClick.AddListener(OnAuction);
        btnBack.onClick.AddListener(OnBack);
        btnShare.onClick.AddListener(OnShare);
        
        // With no pieces photographed yet the album stays empty.
        if (files.Length == 0) return;
        // The album opens on the first name after SortFiles, loaded at the end of Start.
        curModel = Path.GetFileNameWithoutExtension(files[0]);
        // The subscription is made only when there is at least one file; OnDestroy unsubscribes in
        // every case.
        qhEvent.GlobalEvent.subscribe<Vector2Int>(qhEvent.ID.charinfo_gold_changed, OnModelSold);

        UIModelTN mModel = null;
        modelDict.TryGetValue(curModel, out mModel);
        mModel.ShowModel();
        OnModelChange(this, curModel);
    }

    private void OnDestroy()
    {
        qhEvent.GlobalEvent.unsubscribe<Vector2Int>(qhEvent.ID.charinfo_gold_changed, OnModelSold);
    }

    private void GenerateModels()
    {
        foreach (var item in files)
        {
            string modelName = Path.GetFileNameWithoutExtension(item);
            UIModelTN modelTN = Instantiate(element, contentRect).GetComponent<UIModelTN>();
            // Keys are file names without extension, so a path ending in b.png is stored under b.
            modelDict.Add(modelName, modelTN);
            Texture2D imageTexture = GetScreenshotImage(item);
            Sprite imageSprite = Sprite.Create(imageTexture, new Rect(0, 0, imageTexture.width, imageTexture.height), new Vector2(0.5f, 0.5f));
            modelTN.init(modelName, imageSprite);
            // A thumbnail tapped puts its piece on show: the auction and the share act on it.
            modelTN.GetComponent<Button>().onClick.AddListener(() => OnModelChange(modelTN, modelName));
            modelTN.gameObject.SetActive(true);
            // Pieces sold in earlier visits show their sold marker as soon as the album loads.
            if (Singleton<CharInfo>.Instance.IsModelSold(modelName))
                modelTN.btnSold.SetActive(true);
        }
    }

    public bool OnModelChange(object sender, string name)
    {
        colorMaker.SerializeIn(name, 0);
        curModel = name;

        int mSoldIndex = Singleton<CharInfo>.Instance.GetMarkModelSoldIndex(name);
        int[] mSoldInfo = Singleton<CharInfo>.Instance.GetModelSoldInfo(mSoldIndex);
        // A first entry of -1 returns early, leaving Date and txtMoney showing whatever they
        // showed before. The method returns true on every path.
        if (mSoldInfo[0] == -1) return true;
        ApplyDateTime(mSoldInfo[0]);
        txtMoney.text = mSoldInfo[1].ToString();
        return true;
    }

    /// <summary>
    /// Expects an eight-digit value and splits it 4/2/2. For example, 12345678 gives 1234, 56 and
    /// 78; fewer than eight digits makes Substring throw.
    /// </summary>
    public void ApplyDateTime(int date)
    {
        string mdate = date.ToString();
        string year = mdate.Substring(0, 4);
        string month = mdate.Substring(4, 2);
        string day = mdate.Substring(6, 2);
        List<Transform> mListTrans = new List<Transform>(6);
        foreach (Transform item in Date.transform)
            mListTrans.Add(item);
        mListTrans[0].gameObject.GetComponent<Text>().text = year;
        mListTrans[1].gameObject.GetComponent<Text>().text = month;
        mListTrans[2].gameObject.GetComponent<Text>().text = day;
        mListTrans[3].gameObject.GetComponent<Text>().text = year;
        mListTrans[4].gameObject.GetComponent<Text>().text = month;
        mListTrans[5].gameObject.GetComponent<Text>().text = day;
    }

    public bool OnModelSold(System.Object sender, Vector2Int money)
    {
        // Builds today's date in the same yyyyMMdd shape that ApplyDateTime reads back; money.y is
        // stored as the sale amount.
        int mSoldDate = int.Parse(System.DateTime.Now.ToString("yyyyMMdd"));
        Singleton<CharInfo>.Instance.AddSoldInformation(mSoldDate, money.y);
        // The hint finger is hidden once a sale comes through.
        imgHand.SetActive(false);
        return true;
    }

    public void OnBack()
    {
        qhUtil.Misc.LoadScene("MakeProcess");
    }

    public void OnShare()
    {
        Debug.Log(qhConsts.Path.ScreenShotPath + curModel + ".png");
        // The share path is built from ScreenShotPath, not from ModelShotPath, which the
        // thumbnails came from.
        PluginInterface.SendMessageToPlugin("unity.sharePic", qhConsts.Path.ScreenShotPath + curModel + ".png", string.Empty);
    }

    public void OnAuction()
    {
        // An empty album has no piece on show to auction.
        if (curModel != string.Empty && !Singleton<CharInfo>.Instance.IsModelSold(curModel))
        {
            // The piece is marked sold before anything else, so a second tap fails the IsModelSold
            // check above.
            Singleton<CharInfo>.Instance.MarkModelSold(curModel);
            int currentValue = Singleton<ValueCalculate>.Instance.GetFinalValue();
            var curTex = colorMaker.GetCurrentTexedData();
            var isLonquan = curTex.kilnChangeType != 0;
            if (isLonquan)
            {
                currentValue *= 2;
            }
            UIModelTN mModel = null;
            modelDict.TryGetValue(curModel, out mModel);
            mModel.soldMoney = currentValue * 2;
            // The same doubled amount goes to soldMoney, the animation and the gold. With a final
            // value of 100 and a non-zero kilnChangeType, 100 becomes 200 and the sale is 400.
            StartCoroutine(StartAuctionAnimation(currentValue * 2));
            Singleton<CharInfo>.Instance.IncGold(currentValue * 2);
        }
    }

    IEnumerator StartAuctionAnimation(int money)
    {
        // The current music clip is saved so it can be restored once the auction ends.
        AudioClip mainBGM = MusicControl._instance.clip;
        MusicControl._instance.clip = audioAuctionBGM;
        MusicControl._instance.Play();
        // Input stays off for the whole bidding sequence and is turned back on after the success
        // image.
        canvasGroup.interactable = false;
        panelMoney.SetActive(true);
        // For 400, initMoney is 160; with 3 steps, eachIncrease is 80, so 160 + 3×80 = 400. The
        // final shown value is always initMoney plus separateCount times eachIncrease, after
        // integer division.
        AuctionMoneyGenerator amg = new AuctionMoneyGenerator(money);
        int currentMoney = amg.initMoney;
        txtMoney.text = currentMoney.ToString();
        for (int i = 0; i < amg.separateCount; i++)
        {
            // Each bid step waits a random 1–2 seconds.
            yield return new WaitForSeconds(Random.Range(1f, 2f));
            MoneyIncAnimation(amg.eachIncrease);
            TxtMoneyAnimation(currentMoney, currentMoney + amg.eachIncrease);
            currentMoney += amg.eachIncrease;
            MusicControl._instance.PlayClip(audioMoneyInc);
        }
        MoneyPanelAnimation();
        MusicControl._instance.PlayClipDelayed(audioSold, 0.5f);

        yield return new WaitForSeconds(1);
        Date.SetActive(true);
        ApplyDateTime(int.Parse(System.DateTime.Now.ToString("yyyyMMdd")));

        yield return new WaitForSeconds(1);
        MusicControl._instance.PlayClipDelayed(audioSuccess, 0.5f);
        ImgSuccessAnimation();

        // Waits one frame before re-enabling input.
        yield return null;
        canvasGroup.interactable = true;
        // The auction button is hidden so the sold piece cannot be auctioned again in this view.
        btnAuction.gameObject.SetActive(false);

        yield return new WaitForSeconds(2);
        MusicControl._instance.clip = mainBGM;
        MusicControl._instance.PlayFadeIn();
    }

    class AuctionMoneyGenerator
    {
        public int initMoney;
        public int separateCount;
        public int eachIncrease;

        public AuctionMoneyGenerator(int money)
        {
            initMoney = Mathf.RoundToInt(money * 0.4f);
            // The integer Random.Range excludes its upper bound, giving 2, 3 or 4 steps.
            separateCount = Random.Range(2, 5);
            eachIncrease = (money - initMoney) / separateCount;
        }
    }

    private void MoneyIncAnimation(int incAmount)
    {
        // The start position is captured so the fade-out callback can reset it, making each pop
        // start from the same spot.
        Vector2 anchorPos = rectIncMoney.anchoredPosition;
        Vector2 targetPos = Vector2.zero;

        targetPos = new Vector2(0, 30) + anchorPos;

        txtIncMoney.text = "+" + incAmount.ToString();
        IncMoney.SetActive(true);
        rectIncMoney.DOAnchorPos(targetPos, 1);
        txtIncMoney.DOFade(0, 1).OnComplete(() => {
            rectIncMoney.anchoredPosition = anchorPos;
            txtIncMoney.color = new Color(txtIncMoney.color.r, txtIncMoney.color.g, txtIncMoney.color.b, 1);
            IncMoney.SetActive(false);
        });
    }

    private void MoneyPanelAnimation()
    {
        // Scales the panel from 1 to 2 over 0.4 s, then back to 1 over another 0.4 s.
        DOTween.To(value =>
        {
            panelMoney.GetComponent<RectTransform>().localScale = new Vector3(value, value, 0);
        }, 1, 2, 0.4f).SetEase(Ease.OutQuart)
        .OnComplete(() =>
        {
            DOTween.To(value =>
            {
                panelMoney.GetComponent<RectTransform>().localScale = new Vector3(value, value, 0);
            }, 2, 1, 0.4f).SetEase(Ease.OutQuart);
        });
    }

    private void TxtMoneyAnimation(int mOldScore, int newScore)
    {
        mScoreSequence = DOTween.Sequence();
        // Auto-kill is turned off, so the sequence is kept after it completes.
        mScoreSequence.SetAutoKill(false);
        mScoreSequence.Append(DOTween.To((value) =>
        {
            // Flooring keeps the text showing whole numbers while the tween passes through
            // fractions.
            float temp = Mathf.Floor(value);
            txtMoney.text = temp + string.Empty;
        }, mOldScore, newScore, 0.5f));
    }

    private void ImgSuccessAnimation()
    {
        // The image starts at scale 5 and shrinks to 1 over 0.5 s.
        imgSuccess.GetComponent<RectTransform>().localScale = new Vector3(5, 5, 0);
        imgSuccess.SetActive(true);
        DOTween.To(value => {
            imgSuccess.GetComponent<RectTransform>().localScale = new Vector3(value, value, 0);
        }, 5, 1, 0.5f).SetEase(Ease.InQuart);
    }

    private Texture2D GetScreenshotImage(string filePath)
    {
        Texture2D texture = null;      
        // Returns null when the file is missing; LoadImage resizes the 2×2 placeholder to the
        // image's own size.
        if (File.Exists(filePath))
        {
            byte[] fileBytes = System.IO.File.ReadAllBytes(filePath);
            texture = new Texture2D(2, 2, TextureFormat.RGB24, false);
            texture.LoadImage(fileBytes);
        }
        return texture;
    }

    private void ResizeTheContent(int elementCount)
    {
        float sizeY = contentRect.sizeDelta.y;
        // The current width is taken as the width of one thumbnail, so a width of 200 with 5 files
        // becomes 1000; the height is kept.
        contentRect.sizeDelta = new Vector2(elementCount * contentRect.sizeDelta.x, sizeY);
    }

    private void SortFiles(string[] files)
    {
        string temp = string.Empty;
        // Sorts ascending, then the loop swaps ends to reverse it, so a, b, c becomes c, b, a.
        System.Array.Sort(files);
        for (int i = 0; i < files.Length / 2; i++)
        {
            temp = files[i];
            files[i] = files[files.Length - 1 - i];
            files[files.Length - 1 - i] = temp;
        }
    }

    /// <summary>
    /// 显示点击手指、处理只显示一次
    /// </summary>
    private void ShowHandForSell()
    {
        // The hint shows only on the first entry to the sell screen; the flag is stored on
        // CharInfo.
        if (Singleton<CharInfo>.Instance.EverEnteredSell == false)
        {
            imgHand.SetActive(true);
            Singleton<CharInfo>.Instance.MarkEnteredSell();
        }

    }
}

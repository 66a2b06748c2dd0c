/*
 * Runs the model display screen: a brief page that slides up into a detail page, plus remove,
 * share and order buttons for the shown model. Awake wires the buttons and subscribes to the
 * model-change and free-mode events, and OnDestroy releases both. onDisplayModelChanged fills the
 * texts and picks which buttons show by node type. ShowDetail and HideDetail animate rectDetail's
 * anchors, and each button first stops running coroutines, so the two never share curAnimTime.
 */
using DG.Tweening;
using qhEvent;
using qhFeedback;
using dorlaTor;
using qhUtil;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DisplayUIManager : MonoBehaviour
{
    /// <summary>
    /// Seconds for the detail page to slide and for the brief background to fade back.
    /// </summary>
    private const float cAnimationTime = 0.7f;

    private float curAnimTime;

    public GameObject pageBrief;

    public GameObject pageDetail;

    public GameObject pageBriefBg;

    public GameObject pageOrder;

    public GameObject btnShowDetail;

    public GameObject btnOrder;

    public GameObject btnRemove;

    public GameObject btnShare;

    private RectTransform rectDetail;

    public MultiLangText textBriefTitle;

    public MultiLangText textDetailTitle;

    public MultiLangText textDetailSubtitle;

    public MultiLangText textDetailContent;

    /// <summary>
    /// Played as a one-shot when the detail page starts sliding down.
    /// </summary>
    public AudioClip startPageDown;

    private void Awake()
    {
        rectDetail = pageDetail.GetComponent<RectTransform>();
        setupMain();
        btnRemove.GetComponent<Button>().onClick.AddListener(OnBtnRemoveClicked);
        btnShare.GetComponent<Button>().onClick.AddListener(OnBtnShareClick);
        btnOrder.GetComponent<Button>().onClick.AddListener(OnBtnOrderClick);
        GlobalEvent.subscribe<DisplayModelInfo.Node>(ID.display_model_change, onDisplayModelChanged);
        GlobalEvent.subscribe<bool>(ID.display_model_freemode, onFreeOpMode);
    }

    private void OnEnable()
    {
        // Each enable returns to the brief page with the detail page hidden.
        Misc.OneHideOneShow(pageDetail, pageBrief, true);
    }

    private void OnDestroy()
    {
        GlobalEvent.unsubscribe<DisplayModelInfo.Node>(ID.display_model_change, onDisplayModelChanged);
        GlobalEvent.unsubscribe<bool>(ID.display_model_freemode, onFreeOpMode);
    }

    private IEnumerator ShowDetail()
    {
        Misc.OneHideOneShow(pageBrief, pageDetail, true);
        // anchorMin stays one below anchorMax, so the page keeps the parent's full size and only
        // moves: at anchorMax y 0 it sits one height below, and at 1 it fills the parent.
        rectDetail.anchorMax = new Vector2(1f, 0f);
        rectDetail.anchorMin = rectDetail.anchorMax - Vector2.one;
        curAnimTime = 0f;
        // The AudioSource's own clip plays 0.2 s into the slide.
        GetComponent<AudioSource>().PlayDelayed(0.2f);
        do
        {
            curAnimTime += Time.deltaTime;
            // Example: 0.35 s in, y is 0.5 and half the page shows. Lerp clamps its t, so the last
            // frame lands exactly at the end.
            rectDetail.anchorMax = new Vector2(1f, Mathf.Lerp(0f, 1f, curAnimTime / cAnimationTime));
            rectDetail.anchorMin = rectDetail.anchorMax - Vector2.one;
            yield return null;
        }
        while (curAnimTime <= cAnimationTime);
    }

    private IEnumerator HideDetail()
    {
        curAnimTime = 0f;
        GetComponent<AudioSource>().PlayOneShot(startPageDown);
        do
        {
            curAnimTime += Time.deltaTime;
            rectDetail.anchorMax = new Vector2(1f, Mathf.Lerp(1f, 0f, curAnimTime / cAnimationTime));
            rectDetail.anchorMin = rectDetail.anchorMax - Vector2.one;
            yield return null;
        }
        while (curAnimTime <= cAnimationTime);
        // The brief background comes back only after the page is down, fading from clear to
        // 203/255 alpha.
        pageBriefBg.SetActive(true);
        Image imgBriefBg = pageBriefBg.GetComponent<Image>();
        imgBriefBg.color = new Color(0f, 0f, 0f, 0f);
        imgBriefBg.DOFade(203f/255f, cAnimationTime);
        Misc.OneHideOneShow(pageDetail, pageBrief, true);
    }

    private void setupMain()
    {
        Transform transform = base.transform;
        transform.Find("btnBack").GetComponent<Button>().onClick.AddListener(delegate
        {
            // Back only fires display_model_activate with false.
            GlobalEvent.fire(ID.display_model_activate, this, false);
        });
        transform = pageBrief.transform;
        transform.Find("btnShowDetail").GetComponent<Button>().onClick.AddListener(delegate
        {
            StopAllCoroutines();
            StartCoroutine(ShowDetail());
            // The brief background stays hidden while the detail view is up; HideDetail brings it
            // back.
            pageBriefBg.SetActive(false);
        });
        transform = pageDetail.transform;
        transform.Find("btnSeeMore").GetComponent<Button>().onClick.AddListener(delegate
        {
        });
        transform.Find("btnHideDetail").GetComponent<Button>().onClick.AddListener(delegate
        {
            StopAllCoroutines();
            StartCoroutine(HideDetail());
        });
    }

    private bool onDisplayModelChanged(object sender, DisplayModelInfo.Node e)
    {
        if (e is DisplayModelInfo.OrderNode)
        {
            DisplayModelInfo.OrderNode orderNode = (DisplayModelInfo.OrderNode)e;
            // The text components are disabled before the literal texts are set; the last branch
            // re-enables them and assigns ids instead.
            textBriefTitle.enabled = false;
            textDetailTitle.enabled = false;
            textDetailSubtitle.enabled = false;
            textDetailContent.enabled = false;
            string name = BuildWordsUtil.getName(orderNode.id2, orderNode.id3);
            var detail = BuildWordsUtil.getDetail(orderNode.title, orderNode.id2, orderNode.id3);
            textBriefTitle.setText(name);
            textDetailSubtitle.setText(string.Empty);
            textDetailTitle.setText(name);
            // Chinese and Japanese details are wrapped with AutoLineFeed at 18; other languages
            // are used as they are.
            switch (LangSetting.Current)
            {
                default:
                    textDetailContent.setText(detail);
                    break;
                case LanguageID.ChineseSimplified:
                case LanguageID.ChineseTraditional:
                case LanguageID.Japanese:
                    textDetailContent.setText(LangUtil.AutoLineFeed(detail, 18));
                    break;
            }
            btnOrder.SetActive(true);
            btnRemove.SetActive(true);
            btnShare.SetActive(true);
            btnShowDetail.SetActive(true);
            btnShowDetail.GetComponent<Button>().interactable = true;
        }
        else if (e is DisplayModelInfo.SellNode)
        {
            textBriefTitle.enabled = false;
            textDetailTitle.enabled = false;
            textDetailSubtitle.enabled = false;
            textDetailContent.enabled = false;
            textBriefTitle.setText(string.Empty);
            textDetailSubtitle.setText(string.Empty);
            textDetailTitle.setText(string.Empty);
            textDetailContent.setText(string.Empty);
            btnOrder.SetActive(true);
            btnRemove.SetActive(true);
            btnShare.SetActive(true);
            btnShowDetail.SetActive(false);
            btnShowDetail.GetComponent<Button>().interactable = false;
        }
        else
        {
            textBriefTitle.enabled = true;
            textDetailTitle.enabled = true;
            textDetailContent.enabled = true;
            textDetailSubtitle.enabled = true;
            btnOrder.SetActive(false);
            btnRemove.SetActive(false);
            btnShare.SetActive(false);
            btnShowDetail.SetActive(true);
            btnShowDetail.GetComponent<Button>().interactable = true;
            // Screens wider than 0.7 of their height, for example 1080x1440 at 0.75, wrap the
            // detail content at 28.
            if ((float)Screen.width / (float)Screen.height > 0.7f)
            {
                textDetailContent.setWordWrap(28);
            }
            textBriefTitle.setId(e.id1);
            textDetailTitle.setId(e.id1);
            textDetailSubtitle.setId(e.id2);
            textDetailContent.setId(e.id3);
        }
        return true;
    }

    private bool onFreeOpMode(object sender, bool e)
    {
        // Free mode hides this whole UI, and leaving it shows the UI again.
        base.gameObject.SetActive(!e);
        return true;
    }

    private void OnBtnRemoveClicked()
    {
        msgBox.Show(string.Empty, LangManager.GetTextItem(332), msgBox.ButtonArg.OK(delegate
         {
             Debug.Log("删除");
             // The child is found by CurModelIdx before DisplayModelInfo removes its current node.
             GameObject models = IndexMain.modelsPrefab;
             UnityEngine.Object.Destroy(models.transform.GetChild(Singleton<DisplayModelInfo>.Instance.CurModelIdx).gameObject);
             Singleton<CharInfo>.Instance.RemoveCurrentModel();
             Singleton<DisplayModelInfo>.Instance.RemoveCurrentNode();
         }), msgBox.ButtonArg.Cancel());
    }

    private void OnBtnShareClick()
    {
        var list = Singleton<CharInfo>.Instance.OrderModels;
        int count = list.Count;
        // OrderModels is read from its end: with 5 models and LastDisplayModelIdx 1, entry 3 is
        // shared.
        int index = count - 1 - Singleton<CharInfo>.Instance.LastDisplayModelIdx;
        // Uploads that model's saved screenshot. On success, the plugin gets a share page picked
        // by language and carrying picUrls.l; on failure, a toast shows.
        UploadImgUtil.SendImg(this, qhConsts.Path.ModelShotPath + list[index] + ".png", delegate (RePicUrls picUrls)
        {
            if (LangSetting.Current == LanguageID.ChineseSimplified)
            {
                PluginInterface.SendMessageToPlugin(unity_event.UNITY_SHARE, "http://api.share-page.example/cn_free?bgpic=" + picUrls.l, string.Empty);
            }
            else
            {
                PluginInterface.SendMessageToPlugin(unity_event.UNITY_SHARE, "http://api.share-page.example/cn_free/en.html?bgpic=" + picUrls.l, string.Empty);
            }
        }, delegate (string error)
        {
            Toast.Show(LangManager.GetTextItem(177), null);
        });
    }

    private void OnBtnOrderClick()
    {
        pageOrder.SetActive(true);
    }
}

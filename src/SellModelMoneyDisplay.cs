/*
 * Gives each shown model a floating price label. On creation it instantiates a money UI under the
 * first Canvas found and looks up its text, icon, wait and red-pocket parts. Each frame it pins
 * that UI to the model's screen position. While the red pocket is visible, it bobs it up and back
 * every two seconds. DisplaySellModel drives the parts through the setters and calls OnRemoveModel
 * when coins are collected.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SellModelMoneyDisplay : MonoBehaviour
{
    public GameObject moneyPrefab;
    public Sprite imgPlus;

    GameObject moneyObj;
    GameObject txtMoney;
    GameObject imgMoneyIcon;
    GameObject imgWait;
    GameObject imgRedPocket;
    float bobTimer;
    float bobInterval;

    // Use this for initialization
    void Awake()
    {
        // This runs in Awake, which executes during Instantiate, so setTxtMoney works when called
        // right after the model is created.
        moneyObj = Instantiate(moneyPrefab, FindObjectOfType<Canvas>().transform);
        txtMoney = moneyObj.transform.Find("txtMoney").gameObject;
        imgMoneyIcon = moneyObj.transform.Find("imgMoneyIcon").gameObject;
        imgWait = moneyObj.transform.Find("imgWait").gameObject;
        imgRedPocket = moneyObj.transform.Find("imgRedPocket").gameObject;
    }

    private void Start()
    {
        bobTimer = 0;
        bobInterval = 2f;
    }

    // Update is called once per frame
    void Update()
    {
        moneyObj.transform.position = Camera.main.WorldToScreenPoint(transform.position);

        // The timer counts down to zero, then a bob starts and the timer resets to the interval.
        // Because the timer starts at zero, the first bob happens on the first frame. Each bob
        // moves 10 units up in 0.4 s and back down in 0.4 s.
        if (bobTimer > 0)
            bobTimer -= Time.deltaTime;
        if (bobTimer < 0)
            bobTimer = 0;
        if (bobTimer == 0)
        {
            if (imgRedPocket.activeSelf)
            {
                RectTransform rectRedPocket = imgRedPocket.GetComponent<RectTransform>();
                Vector2 rectposition = rectRedPocket.anchoredPosition;
                Vector2 endPostion = Vector2.zero;
                endPostion = new Vector2(0, 10) + rectposition;
                rectRedPocket.DOAnchorPos(endPostion, 0.4f).OnComplete(() =>
                   {
                       rectRedPocket.DOAnchorPos(endPostion - new Vector2(0, 10), 0.4f);
                   });
            }
            bobTimer = bobInterval;
        }
    }

    public void setTxtMoney(int money)
    {
        txtMoney.GetComponent<Text>().text = money.ToString();
    }
    public void setImgWaitActive(bool active)
    {
        imgWait.SetActive(active);
    }

    public void setImgRedPocketActive(bool active)
    {
        imgRedPocket.SetActive(active);
    }

    //销售成功
    public void OnRemoveModel()
    {
        //删除重复的红包符号
        imgRedPocket.SetActive(false);
        //钱变+
        imgMoneyIcon.GetComponent<Image>().sprite = imgPlus;
        //向上移动1.5秒后消失
        RectTransform rectMoneyIcon = imgMoneyIcon.GetComponent<RectTransform>();
        RectTransform rectTxtMoney = txtMoney.GetComponent<RectTransform>();
        Vector2 rectIconposition = rectMoneyIcon.anchoredPosition;
        Vector2 rectTxtMoneyPosition = rectTxtMoney.anchoredPosition;
        Vector2 endPostion = Vector2.zero;
        endPostion = new Vector2(0, 30) + rectIconposition;
        // Icon and amount both rise 30 units over 1.5 s, and when the amount's move finishes the
        // whole money UI is hidden.
        rectMoneyIcon.DOAnchorPos(endPostion, 1.5f);
        endPostion = new Vector2(0, 30) + rectTxtMoneyPosition;
        rectTxtMoney.DOAnchorPos(endPostion, 1.5f).OnComplete(() =>
         {
             moneyObj.SetActive(false);
         });
    }
}

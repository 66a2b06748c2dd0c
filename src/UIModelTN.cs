/*
 * Shows a model thumbnail button whose sold state drives its panels. init must be called with the
 * file name and sprite before the state is read. A click shows either the success, date and money
 * panels or the auction button, depending on CharInfo. Update keeps the sold button in line with
 * that state every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIModelTN : MonoBehaviour
{
    public GameObject imgSuccess;   //销售成功
    public GameObject txtDate;      //销售时间
    public GameObject panelMoney;   //销售金额
    public GameObject btnSold;      //点击卖出
    public GameObject btnAuction;   //点击参赛
    public Text txtMoney;           //销售金额
    [HideInInspector]
    public int soldMoney;

    Image imgModel;                 //显示画布
    Button btnModel;                //点击模型
    string modelFileName;           //名字

    void Start()
    {
        btnModel = gameObject.GetComponent<Button>();
        btnModel.onClick.AddListener(ShowModel);
    }

    public void init(string name, Sprite sp)
    {
        imgModel = GetComponent<Image>();

        modelFileName = name;

        imgModel.sprite = sp;
    }

    public void ShowModel()
    {
        //卖出
        if (Singleton<CharInfo>.Instance.IsModelSold(modelFileName))
        {
            btnAuction.SetActive(false);
            imgSuccess.SetActive(true);
            txtDate.SetActive(true);
            panelMoney.SetActive(true);
            btnSold.SetActive(true);
        }
        //没有卖出
        else
        {
            // This branch leaves btnSold alone, and Update hides it each frame for unsold models.
            btnAuction.SetActive(true);
            imgSuccess.SetActive(false);
            txtDate.SetActive(false);
            panelMoney.SetActive(false);
        }

    }

    void Update()
    {
        if (Singleton<CharInfo>.Instance.IsModelSold(modelFileName))
        {
            btnSold.SetActive(true);
        }
        else
        {
            btnSold.SetActive(false);
        }
    }
}

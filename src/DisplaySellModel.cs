/*
 * Runs the sell scene's display shelf. At start it reads the shown models and their status, time
 * and price lists from CharInfo, and sells off the oldest until at most 26 remain. It then
 * instantiates one SellModel prefab per entry in the matching slot. Every frame it refreshes the
 * current time and rechecks each model, so an in-progress sale becomes collectable once more than
 * SellDuration seconds have passed since its recorded time. A click event carrying a slot index
 * collects the coins of a collectable model and queues that index for removal. The back button
 * removes the queued entries from CharInfo and loads the previous scene.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using qhEvent;
using qhInput;
using qhConsts;
using dorlaTor;
using qhUtil;

/// <summary>
///     展示瓶坑处理
/// </summary>
public class DisplaySellModel : MonoBehaviour
{
    #region 常变量

    /// <summary>
    /// Values match the integers kept in CharInfo's status list, and they are cast to int for every
    /// comparison and update.
    /// </summary>
    private enum state
    {
        /// <summary>
        /// 未生成
        /// </summary>
        unsold = 0,
        /// <summary>
        ///  生成但未完成
        /// </summary>
        inProcress = 1,
        /// <summary>
        /// 生成且完成
        /// </summary>
        unChecked = 2,
        /// <summary>
        /// 已卖出
        /// </summary>
        sold = 3
    }

    #endregion

    #region 回调变量

    /// <summary>
    /// ScreenShot sets this before loading the scene, and it decides whether the back button
    /// returns to MakeProcess or to index.
    /// </summary>
    public static bool enteredFromMakeProcess;

    #endregion

    #region UI变量

    public Button btnBack;

    public AudioClip audioMoney;

    public Text txtMoney;

    public GameObject[] slots;

    #endregion

    #region 传参变量

    #endregion

    #region 自用变量

    private string curModelName;

    private int curIndex;

    private string curTime;

    private Transform curModelTrans;

    private List<GameObject> mListModelObj = new List<GameObject>();

    /// <summary>
    /// Status, time, model name and price are parallel lists, where entry i of each describes the
    /// model in slot i, so any reordering or removal must touch all four at the same index.
    /// </summary>
    private List<int> mListStatus;

    private List<string> mListTime;

    private List<string> mListModel;

    private List<int> mListMoney;

    /// <summary>
    /// Stays true until the first click event, which Start fires itself, has been consumed without
    /// collecting coins.
    /// </summary>
    private bool initState = true;

    /// <summary>
    /// Holds the slot indices to remove from CharInfo on leaving, filled by both freshly collected
    /// and already-sold models.
    /// </summary>
    private List<int> mListForRemove = new List<int>();

    /// <summary>
    /// Upper bound on shown models; ReplaceOldestModel sells off any extra ones before a slot is
    /// filled.
    /// </summary>
    private int maxSlots = 26;

    #endregion

    private void Update()
    {
        // Refreshed before the checks because CheckSellStatus parses it against each model's
        // recorded time.
        curTime = DateTime.Now.ToString("yyyyMMddHHmmss");

        // The list stays empty when Start returned early, so nothing is checked then.
        for (int i = 0; i < mListModelObj.Count; i++)
            CheckSellStatus(i, mListModelObj[i].transform);
    }


    private void Start()
    {
        txtMoney.text = Singleton<CharInfo>.Instance.Gold.ToString();

        btnBack.onClick.AddListener(OnBtnBackClick);

        // Without the shot folder or without any shown model, Start returns before subscribing, so
        // no click or gold events are handled.
        if (!Directory.Exists(qhConsts.Path.ModelShotPath)) return;

        mListModel = Singleton<CharInfo>.Instance.GetModelSoldNames;
        //若没有已展示模型，直接退出
        if (mListModel.Count == 0) return;

        mListStatus = Singleton<CharInfo>.Instance.SellModelStatus;
        mListTime = Singleton<CharInfo>.Instance.SoldModelTime;
        mListMoney = Singleton<CharInfo>.Instance.SoldModelMoney;

        curModelName = mListModel[curIndex];
        // Must be set before GenerateModels, whose status checks parse it; an unset string would
        // make ParseExact throw.
        curTime = DateTime.Now.ToString("yyyyMMddHHmmss");

        GenerateModels();

        GlobalEvent.subscribe<int>(ID._Sell_OnModelClick, OnModelChange);
        GlobalEvent.subscribe<Vector2Int>(ID.charinfo_gold_changed, OnMoneyInc);

        // Selects slot 0 at once, and OnModelChange treats this first event as initial and
        // collects nothing.
        GlobalEvent.fire(ID._Sell_OnModelClick, gameObject, 0);



        //第一次进入卖场显示Tip
        if (!Singleton<CharInfo>.Instance.EverEnteredSell)
        {
            dorlaTor.msgBox.Show(string.Empty, dorlaTor.LangManager.GetTextItem(266), dorlaTor.msgBox.ButtonArg.Ack());
            Singleton<CharInfo>.Instance.MarkEnteredSell();
        }
    }

    private void OnDestroy()
    {
        GlobalEvent.unsubscribe<int>(ID._Sell_OnModelClick, OnModelChange);
        GlobalEvent.unsubscribe<Vector2Int>(ID.charinfo_gold_changed, OnMoneyInc);
    }

    /// <summary>
    /// 生成已展示的模型
    /// </summary>
    private void GenerateModels()
    {
        Debug.Log(GetOldestModel());
        // The oldest models are sold until the list fits in maxSlots.
        while (mListModel.Count > maxSlots) ReplaceOldestModel();
        //逐一生成模型，并设置相关信息
        for (int i = 0; i < mListModel.Count; i++)
        {
            //载入模型和相关Slot
            UnityEngine.Object prefab = Resources.Load("SellModel", typeof(GameObject));
            Transform slot = slots[i].transform;

            // If the slot already has a first child, that child is hidden before the model is
            // added.
            if (slot.childCount != 0) slot.GetChild(0).gameObject.SetActive(false);

            GameObject curModel = Instantiate(prefab, slot) as GameObject;

            mListModelObj.Add(curModel);
            // Moving the model to child 0 is what lets OnModelChange fetch it with
            // slots[index].GetChild(0).
            curModel.transform.SetAsFirstSibling();
            // Naming the model by its index lets SellController parse a clicked object's name back
            // into a slot index.
            curModel.name = i.ToString();

            //设置UI信息
            if (i < mListMoney.Count) curModel.GetComponent<SellModelMoneyDisplay>().setTxtMoney(mListMoney[i]);
            string curModelName = mListModel[i];
            ColorMakeUtil colormaker = curModel.transform.Find("RTCamera/grid").GetComponent<ColorMakeUtil>();
            colormaker.SerializeIn(curModelName, 0);

            CheckSellStatus(i, curModel.transform);
        }
    }

    /// <summary>
    /// 查看销售状态
    /// </summary>
    private void CheckSellStatus(int index, Transform curModel)
    {
        SellModelMoneyDisplay SellMoneyUI = curModel.gameObject.GetComponent<SellModelMoneyDisplay>();

        // A model beyond the end of the status list has no state and is left as it is.
        if (index >= mListStatus.Count) return;

        switch (mListStatus[index])
        {
            case (int)state.inProcress:
                string sTime = mListTime[index];
                // Both timestamps use the same fixed format. For example, a recorded time 90
                // seconds earlier gives a duration of 90, which stays in progress while
                // SellDuration is 90 or more because the test is strictly greater.
                DateTime timeSold = DateTime.ParseExact(sTime, "yyyyMMddHHmmss", CultureInfo.CurrentCulture);
                DateTime timenew = DateTime.ParseExact(curTime, "yyyyMMddHHmmss", CultureInfo.CurrentCulture);

                //秒数来判断
                long duration = long.Parse(TimeUtil.SecondDiff(timeSold, timenew));
                //如果到达设定时间，标记为待领取
                if (duration > Singleton<CharInfo>.Instance.SellDuration)
                {
                    // The new state is stored through CharInfo, and the wait image is hidden since
                    // the coins can now be collected.
                    Singleton<CharInfo>.Instance.ChangeSellModelStatus(index, (int)state.unChecked);

                    SellMoneyUI.setImgWaitActive(false);
                }
                else
                {
                    SellMoneyUI.setImgWaitActive(true);
                }
                break;
            // Collectable models need no per-frame work, because collecting happens on click in
            // OnModelChange.
            case (int)state.unChecked:
                break;
            case (int)state.sold:
                // A sold slot has paid its coins: it stays sold, shows its sold mark and is removed
                // on leaving, also when it was not removed before this load.
                if (!mListForRemove.Contains(index)) mListForRemove.Add(index);
                SellMoneyUI.setImgWaitActive(false);
                curModel.Find("imgSold").gameObject.SetActive(true);
                break;
        }
    }


    /// <summary>
    /// 当有新模型超出数量时，替换最久以前的模型
    /// </summary>
    private void ReplaceOldestModel()
    {
        // Pays out the oldest model's price, then moves the last entry into that index and drops
        // the last entry from all four lists. For example, with 27 entries and the oldest at 3,
        // entry 26 moves to 3 and the count becomes 26.
        int oldestModelIndex = GetOldestModel();

        //出售标记为旧的模型，获取金币
        int soldMoney = mListMoney[oldestModelIndex];
        Singleton<CharInfo>.Instance.IncGold(soldMoney);

        //替换掉这个即将销售的模型
        int lastIndex = mListModel.Count - 1;
        mListModel[oldestModelIndex] = mListModel[lastIndex];
        mListStatus[oldestModelIndex] = mListStatus[lastIndex];
        mListTime[oldestModelIndex] = mListTime[lastIndex];
        mListMoney[oldestModelIndex] = mListMoney[lastIndex];
        mListModel.RemoveAt(lastIndex);
        mListStatus.RemoveAt(lastIndex);
        mListTime.RemoveAt(lastIndex);
        mListMoney.RemoveAt(lastIndex);
    }

    /// <summary>
    /// Timestamps are fixed-width yyyyMMddHHmmss digits, so comparing them as Int64 orders them by
    /// time, and the strict less-than keeps the lowest index on ties.
    /// </summary>
    private int GetOldestModel()
    {
        int oldestIndex = 0;

        string oldestTime = mListTime[oldestIndex];
        for (int i = 0; i < mListTime.Count; i++)
        {
            //获取最久以前的模型
            if (Int64.Parse(mListTime[i]) < Int64.Parse(oldestTime))
            {
                oldestIndex = i;
                oldestTime = mListTime[i];
            }
        }

        return oldestIndex;
    }

    public bool OnModelChange(object sender, int index)
    {
        //点击切换后发送的SliderLeftEvent
        //获得当前模型的名称
        curModelName = mListModel[curIndex];
        curIndex = index;

        // The slot's first child is the model that GenerateModels placed there.
        curModelTrans = slots[index].transform.GetChild(0);

        // 第一个模型SliderLeftEvent
        if (initState)
        {
            initState = false;
            return true;
        }

        //领取金币
        if (mListStatus[index] == (int)state.unChecked)
        {
            // Only collectable models pay out: the price is added to gold, the status is set to
            // sold, the model is hidden and its index is queued for removal on leaving.
            MusicControl._instance.PlayClip(audioMoney);
            int soldMoney = mListMoney[curIndex];
            Singleton<CharInfo>.Instance.IncGold(soldMoney);
            Singleton<CharInfo>.Instance.ChangeSellModelStatus(index, (int)state.sold);
            curModelTrans.gameObject.SetActive(false);

            mListForRemove.Add(curIndex);

            // Plays the rising plus-money effect on the model's floating price UI.
            curModelTrans.gameObject.GetComponent<SellModelMoneyDisplay>().OnRemoveModel();
        }
        return true;
    }

    public bool OnMoneyInc(object obj, Vector2Int money)
    {
        // The x component is shown as the gold total in the counter.
        txtMoney.text = money.x.ToString();
        return true;
    }

    public void OnBtnBackClick()
    {
        // Removing from the highest index down keeps the lower indices valid. For example, queued
        // [5, 2] sorts to [2, 5], so entry 5 is removed first and entry 2 does not shift.
        mListForRemove.Sort();
        for (int i = mListForRemove.Count - 1; i >= 0; i--)
        {
            Singleton<CharInfo>.Instance.RemoveSellModel(mListForRemove[i]);
        }

        //加载场景
        if (!enteredFromMakeProcess) Misc.LoadScene("index");
        else Misc.LoadScene("MakeProcess");
    }
}

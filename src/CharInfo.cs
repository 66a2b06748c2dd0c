/*
 * Keeps the player's saved progress, gold, purchases, order and sale records and first-visit flags
 * in one serializable SerializeData instance stored as JSON. Awake loads char_info.json from the
 * persistent data path, or builds defaults when loading fails, and then sends the language to the
 * native plugin. Every mutator sets mbDirty, and Update writes the data back at most once per
 * frame, keeping the previous save as a .bak copy. Several mutators also fire qhEvent.GlobalEvent
 * events so that other code can react to the change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class CharInfo : Singleton<CharInfo>
{
	/// <summary>
	/// JsonUtility writes the public fields; the flags are ints where 1 means set and any other
	/// value reads as unset.
	/// </summary>
	[Serializable]
	private class SerializeData
	{
		public int mGold;
		public dorlaTor.LanguageID mLanguage;
        public List<int> mFinishedTaskId;
        public List<int> mReceivedTaskId;
        public List<int> mBoughtModelId;
        public List<int> mBoughtTextureId;
        public List<string> mSoldModelName;
        public int mLastDisplayModelIdx;
        /// <summary>
        /// Holds a yyyyMMdd integer once RefreshTime has run.
        /// </summary>
        public int mTime;
        public int finishedOrderNum;
        public int currentTutorialProgress;
        /// <summary>
        /// modelSoldDate and modelSoldMoney are parallel lists read at the same index.
        /// </summary>
        public List<int> modelSoldDate;
        public List<int> modelSoldMoney;
        /// <summary>
        /// mOrderModels, mOrderColorID, mOrderShapeID and mOrderStars are parallel lists, and
        /// RemoveCurrentModel removes the same index from all four.
        /// </summary>
        public List<string> mOrderModels;
        public List<int> mOrderColorID;
        public List<int> mOrderShapeID;
        public List<int> mOrderStars;
	    public int mEverEnteredKnowledge;
	    public int mEverEnteredBurn;
	    public Order mSavedOrder;
		public int mEverEnteredSell;
		public int mEverEnteredIndex;
	    public int mEverEnteredMakeProcess;
	    public int mEverEnteredQuest;
	    public int mEverEnterWorkshop;
		public int mEverGuideCustomized;
		public int mEverMadeModel;
		public int mEverEnterBook;
		public string mEverUserInfo;
	    public int mEverEnteredStory;
	    public int mEverAllowPolicy;


        /// <summary>
        /// mSellModelStatus, mSoldModelName, mSoldModelTime and mSoldModelMoney are kept in step by
        /// index, and RemoveSellModel removes one index from each.
        /// </summary>
        public List<string> mSoldModelTime;
        public List<int> mSellModelStatus;
        public int mSellModelDuration;
        public List<int> mSoldModelMoney;
		public int mFromWorkShopOrder;


          
        /// <summary>
        /// Flags not assigned here start at zero, so they read as unset.
        /// </summary>
        public SerializeData()
		{
			mGold = 10000;
			mLanguage = dorlaTor.LanguageID.ChineseSimplified;
            mFinishedTaskId = new List<int>();
            mReceivedTaskId = new List<int>();
            mBoughtModelId = new List<int>();
            mBoughtTextureId = new List<int>();
            mSoldModelName = new List<string>();
            mLastDisplayModelIdx = 0;
            mTime = 20180808;
            finishedOrderNum = 0;
            currentTutorialProgress = 1;
            modelSoldDate = new List<int>();
            modelSoldMoney = new List<int>();
            mOrderModels = new List<string>();
            mOrderColorID = new List<int>();
            mOrderShapeID = new List<int>();
            mOrderStars = new List<int>();
		    mEverEnteredKnowledge = 0;
		    mEverEnteredBurn = 0;
		    mSavedOrder = new Order(string.Empty, string.Empty, false);
			mEverEnteredSell = 0;
			mEverEnteredIndex = 0;
			mEverUserInfo = null;

            // 所有架上的模型
            mSoldModelTime = new List<string>();
            mSellModelStatus = new List<int>();
            mSellModelDuration = 120;
            mSoldModelMoney = new List<int>();
		}
	}

	/// <summary>
	/// Static and set in Awake, so Load and Save depend on Awake having run.
	/// </summary>
	private static string msFilename;
	private SerializeData mData;
	/// <summary>
	/// Set by every change and cleared in Update just before saving.
	/// </summary>
	private bool mbDirty;

	public int Gold {
		get { return mData.mGold; }
	}

	public bool IncGold(int inc) {
		// A negative inc spends gold. A result below zero is refused with no change and no event,
		// so 50 with -80 gives -30 and returns false.
		int gold = mData.mGold + inc;

		if (gold < 0) {
			return false;
		}

		mData.mGold = gold;
		mbDirty = true;

		// The payload's x is the new total and its y is the change.
		qhEvent.GlobalEvent.fire (qhEvent.ID.charinfo_gold_changed, this, new Vector2Int(gold, inc));
		return true;
	}

	public dorlaTor.LanguageID LangID {
		get { return mData.mLanguage;  }
		set { 
			mData.mLanguage = value;
			mbDirty = true;

			// Fired after the value is stored, so listeners that read LangID see the new language.
			qhEvent.GlobalEvent.fire (qhEvent.ID.ui_lang_change, this, value);
		} 
	}

	public int LastDisplayModelIdx {
		get { return mData.mLastDisplayModelIdx; }
		set { 
			mData.mLastDisplayModelIdx = value;
			mbDirty = true;
		}
	}

	/// <summary>
	/// The list getters return the live lists; edits made through them do not set mbDirty and reach
	/// disk only with the next marked change.
	/// </summary>
	public List<int> FinishedTaskId {
		get { return mData.mFinishedTaskId;  }
	}

	public List<int> ReceivedTaskId {
		get { return mData.mReceivedTaskId;  }
	}

	public List<int> BoughtModelId {
		get { return mData.mBoughtModelId;  }
	}

	public List<int> BoughtTextureId {
		get { return mData.mBoughtTextureId;  }
	}

	public bool MarkTaskFinished(int _id) {

		// A duplicate returns false without saving or firing; the other Mark methods that take an
		// id or a name behave the same way.
		if (mData.mFinishedTaskId.Contains (_id)) {
			return false;
		}

		mData.mFinishedTaskId.Add (_id);
		mbDirty = true;

		qhEvent.GlobalEvent.fire (qhEvent.ID.charinfo_task_finish, this, _id);

		return true;
	}

	public bool IsTaskFinished(int _id) {
		return mData.mFinishedTaskId.Contains (_id);
	}

	public bool MarkTaskReceived(int _id) {
		if (mData.mReceivedTaskId.Contains (_id)) {
			return false;
		}

		mData.mReceivedTaskId.Add (_id);
		mbDirty = true;

		qhEvent.GlobalEvent.fire (qhEvent.ID.charinfo_task_receive, this, _id);
		return true;
	}

	public bool IsTaskReceived(int _id) {
		return mData.mReceivedTaskId.Contains (_id);
	}

	public bool MarkModelBought(int _id) {
		if (mData.mBoughtModelId.Contains (_id)) {
			return false;
		}

		mData.mBoughtModelId.Add (_id);
		mbDirty = true;

		qhEvent.GlobalEvent.fire (qhEvent.ID.charinfo_bought_model, this, _id);
		return true;
	}

	public bool IsModelBought(int _id) {
		return mData.mBoughtModelId.Contains (_id);
	}

	public bool MarkTextureBought(int _id) {
		if (mData.mBoughtTextureId.Contains (_id)) {
			return false;
		}

		mData.mBoughtTextureId.Add (_id);
		mbDirty = true;

		qhEvent.GlobalEvent.fire (qhEvent.ID.charinfo_bought_texture, this, _id);
		return true;
	}

	public bool IsTextureBought(int _id) {
		return mData.mBoughtTextureId.Contains (_id);
	}


	public bool MarkModelSold(string name) {
		if (mData.mSoldModelName.Contains (name)) {
			return false;
		}

		mData.mSoldModelName.Add (name);
		mbDirty = true;

		qhEvent.GlobalEvent.fire (qhEvent.ID.charinfo_sold_model, this, name);
		return true;
	}

	public List<string> GetModelSoldNames {
		get { return mData.mSoldModelName;  }
	}

	public int GetMarkModelSoldIndex(string name) {
		return mData.mSoldModelName.IndexOf(name);
	}
	public bool IsModelSold(string name) {
		return mData.mSoldModelName.Contains (name);
	}

	public int GetTime() {
		return mData.mTime;
	}
	public int RefreshTime() {
		// Today's date as yyyyMMdd parsed to an int, so a later day always compares larger.
		mData.mTime = Int32.Parse(DateTime.Now.ToString ("yyyyMMdd"));
		mbDirty = true;

		return mData.mTime;
	}

    public int GetFinishedOrderNum()
    {
        return mData.finishedOrderNum;
    }
    public void IncFinishedOrderNum()
    {
        mData.finishedOrderNum = mData.finishedOrderNum + 1;
        mbDirty = true;
    }
    public void RefreshFinishedOrder()
    {
        mData.finishedOrderNum = 0;
        mbDirty = true;
    }

    public int GetCurrentTutorial()
    {
        return mData.currentTutorialProgress;
    }
    // 1 在view开始
    public bool IsTutorialInit()
    {
        // Progress starts at 1 and rises by one with each IncCurrentTutorialProgress; only exactly
        // 3 counts as the end.
        if (mData.currentTutorialProgress == 1)
            return true;
        else
            return false;
    }

    public bool IsTutorialEnd()
    {
        if (mData.currentTutorialProgress == 3)
            return true;
        else
            return false;
    }

    public void IncCurrentTutorialProgress()
    {
        mData.currentTutorialProgress = mData.currentTutorialProgress + 1;
        mbDirty = true;
    }

    public void AddSoldInformation(int date, int money)
    {
        ModelSoldDate.Add(date);
        ModelSoldMoney.Add(money);
        mbDirty = true;
    }
    /// <summary>
    /// For a valid index the result is {date, money}.
    /// </summary>
    public int[] GetModelSoldInfo(int index)
    {
        int[] info = new int[2];

        // A negative index, or one past the end of the sale lists, yields {-1, 0}.
        if (index < 0 || index >= ModelSoldDate.Count)
        {
            info[0] = -1;
            return info;
        }

        info[0] = ModelSoldDate[index];
        info[1] = ModelSoldMoney[index];
        return info;
    }
    public List<int> ModelSoldDate
    {
        get { return mData.modelSoldDate; }
    }
    public List<int> ModelSoldMoney
    {
        get { return mData.modelSoldMoney; }
    }

    // 所有的订单模型,存储着是从买来的模型开始，一直到付费订单为止
    // 中间有个  mLastDisplayModelIdx 变量来记录，当前model的位置
    // 例如 一共2个model，位置为1，表明，第1个model是模型  -  1代表最后一个模型
    // 订单轮换到第二个的时候，就是0 ，表明是第0个模型
    // 运送到仓库后，删除当前model，表明玩家已经出去模型了，意味着不能回退
    // 第二个model位置肯定为0，表明已经是盒子中的第0个模型
    public void AddOrderModel(string name)
    {
        mData.mOrderModels.Add(name);
        mbDirty = true;
    }

    public List<string> OrderModels
    {
        get { return mData.mOrderModels; }
    }


    // 模型配色
    public void AddOrderColorID(int ID)
    {
        mData.mOrderColorID.Add(ID);
        mbDirty = true;
    }
    public List<int> OrderColorID
    {
        get { return mData.mOrderColorID; }
    }


    public void AddOrderShapeID(int ID)
    {
        mData.mOrderShapeID.Add(ID);
        mbDirty = true;
    }
    public List<int> OrderShapeID
    {
        get { return mData.mOrderShapeID; }
    }

    public void AddOrderStars(int stars)
    {
        mData.mOrderStars.Add(stars);
        mbDirty = true;
    }
    public List<int> OrderStars
    {
        get { return mData.mOrderStars; }
    }

    public bool EverEnteredKnowledge
    {
        get { return mData.mEverEnteredKnowledge == 1; }
    }

    public bool EverEnteredBurn
    {

        get { return mData.mEverEnteredBurn == 1; }
    }

	public bool EverEnteredSell
	{

		get { return mData.mEverEnteredSell == 1; }
	}

	public bool EverEnteredIndex
	{

		get { return mData.mEverEnteredIndex == 1; }
	}

	public string EverUserInfo
	{

		get { return mData.mEverUserInfo; }
	}

    public bool EverEnteredMakeProcess
    {
        get { return mData.mEverEnteredMakeProcess == 1; }
    }

    public bool EverEnteredQuest
    {
        get { return mData.mEverEnteredQuest == 1; }
    }

    public bool EverEnteredWorkshop
    {
        get { return mData.mEverEnterWorkshop == 1; }
    }

	public bool EverGuideCustomized
	{
		get { return mData.mEverGuideCustomized == 1; }
	}

	public bool EverMadeModel
	{
		get { return mData.mEverMadeModel == 1; }
	}

	public bool EverEnterBook
	{
		get { return mData.mEverEnterBook == 1; }
	}

	public bool FromWorkShopOrder
	{
		get { return mData.mFromWorkShopOrder == 1; }
	}

	public bool EverEnterStory
	{
		get { return mData.mEverEnteredStory == 1; }
	}

	public bool EverAllowPolicy
	{
		get { return mData.mEverAllowPolicy == 1; }
	}
    
	public void MarkEnteredKnowledge()
    {
        mData.mEverEnteredKnowledge = 1;
        mbDirty = true;
    }

    public void MarkEnteredBurn()
    {
        mData.mEverEnteredBurn = 1;
        mbDirty = true;
    }

	public void MarkEnteredIndex()
	{
		mData.mEverEnteredIndex = 1;
		mbDirty = true;
	}

	/// <summary>
	/// Stores the raw JSON string and returns it parsed; the parsed object itself is not kept.
	/// </summary>
	public Models.User MarkEverUserInfo(string userInfo)
	{
		mData.mEverUserInfo = userInfo;
		mbDirty = true;
		return JsonUtility.FromJson<Models.User>(userInfo);
	}

    public void MarkEnteredMakeProcess()
    {
        mData.mEverEnteredMakeProcess = 1;
        mbDirty = true;
    }

	public void MarkEnteredSell()
	{
		mData.mEverEnteredSell = 1;
		mbDirty = true;
	}

    public void MarkEnteredQuest()
    {
        mData.mEverEnteredQuest = 1;
        mbDirty = true;
    }

    public void MarkEnteredWorkshop()
    {
        mData.mEverEnterWorkshop = 1;
        mbDirty = true;
    }

	public void MarkGuideCustomized()
	{
		mData.mEverGuideCustomized = 1;
		mbDirty = true;
	}

	public void MarkMadeModel()
	{
		mData.mEverMadeModel = 1;
		mbDirty = true;
	}

	public void MarkEnterBook()
	{
		mData.mEverEnterBook = 1;
		mbDirty = true;
	}

	/// <summary>
	/// Unlike the other Mark methods this one takes the value, so 0 clears the flag and 1 sets it.
	/// </summary>
	public void MarkFromWorkShopOrder(int isFrom)
	{
		mData.mFromWorkShopOrder = isFrom;
		mbDirty = true;
	}

	public void MarkEnterStory()
	{
		mData.mEverEnteredStory = 1;
		mbDirty = true;
	}

	public void MarkAllowPolicy()
	{
		mData.mEverAllowPolicy = 1;
		mbDirty = true;
	}


    /// <summary>
    /// Stores the reference, so later edits to that Order object are saved only with the next
    /// marked change.
    /// </summary>
    public void ChangeSavedOrder(Order order)
    {
        mData.mSavedOrder = order;
        mbDirty = true;
    }

    public Order SavedOrder
    {
        get { return mData.mSavedOrder; }
    }

    public List<int> SellModelStatus
    {
        get {
            return mData.mSellModelStatus;
        }
    }

    public List<string> SoldModelTime
    {
        get
        {
            return mData.mSoldModelTime;
        }
    }

    public List<int> SoldModelMoney
    {
        get
        {
            return mData.mSoldModelMoney;
        }
    }

    /// <summary>
    /// New sell entries start with status 1.
    /// </summary>
    public void AddSellModelStatus()
    {
        mData.mSellModelStatus.Add(1);
        mbDirty = true;
    }

    /// <summary>
    /// index must be below the list count, or List throws ArgumentOutOfRangeException.
    /// </summary>
    public void ChangeSellModelStatus(int index, int status)
    {
        mData.mSellModelStatus[index] = status;
        mbDirty = true;
    }

    public void AddSoldModelTime ()
    {
        // Local time as a 14-digit yyyyMMddHHmmss string.
        mData.mSoldModelTime.Add(DateTime.Now.ToString("yyyyMMddHHmmss"));
        mbDirty = true;
    }


    public void AddSoldModelMoney(int money)
    {
        mData.mSoldModelMoney.Add(money);
        mbDirty = true;
    }

    public void ChangeSoldModelTime(int index, string time)
    {
        mData.mSoldModelTime[index]= time;
        mbDirty = true;
    }

    public int SellDuration
    {
        get
        {
            return mData.mSellModelDuration;
        }
    }

    public void RemoveCurrentModel()
    {
        int totalModels = mData.mOrderModels.Count;
        // Counts back from the newest entry: with 3 models and mLastDisplayModelIdx 0 the index is
        // 2, and with 2 it is 0. A value at or past the count gives a negative index, and nothing
        // is removed.
        int index = totalModels - 1 - mData.mLastDisplayModelIdx;

        if (index >= 0)
        {
            // All four order lists must hold an entry at this index, or RemoveAt throws partway
            // through and leaves them out of step.
            mData.mOrderModels.RemoveAt(index);
            mData.mOrderColorID.RemoveAt(index);
            mData.mOrderShapeID.RemoveAt(index);
            mData.mOrderStars.RemoveAt(index);
            mbDirty = true;
        }
    }


    /// <summary>
    /// index must be valid in all four sell lists for the same reason.
    /// </summary>
    public void RemoveSellModel(int index)
    {
        mData.mSellModelStatus.RemoveAt(index);
        mData.mSoldModelName.RemoveAt(index);
        mData.mSoldModelTime.RemoveAt(index);
        mData.mSoldModelMoney.RemoveAt(index);
        mbDirty = true;
    }

    public string GetCurrentOrderModelName()
    {
        int index = GetCurrentOrderModePosition();


        // A negative position, from an empty list or a large mLastDisplayModelIdx, gives null.
        if (index >= 0)
        {
            return mData.mOrderModels[index];
        }

        return null;
    }

    public int GetCurrentOrderModePosition()
    {
        int totalModels = mData.mOrderModels.Count;
        // Same index formula as RemoveCurrentModel.
        return totalModels - 1 - mData.mLastDisplayModelIdx;
    }

    public string GetLastOrderModelName()
    {
        if (mData.mOrderModels.Count - 1 >= 0)
        {
            // The newest entry regardless of mLastDisplayModelIdx, or null when the list is empty.
            return mData.mOrderModels[mData.mOrderModels.Count - 1];
        }

        return null;
    }

    private void Awake() {
		Debug.Log ("<color=green>[unity]: CharInfo Awake</color>");

		msFilename = Application.persistentDataPath + "/char_info.json";

		// On any load failure the defaults are marked dirty, so the next Update writes a fresh
		// save.
		if (!Load ()) {
			mData = new SerializeData ();
			mbDirty = true;
		}

		// Runs after loading, so a saved language takes the place of the default one.
		PluginInterface.SendMessageToPlugin (unity_event.UNITY_LANGUAGE, mData.mLanguage.ToString(), string.Empty);
	}

	private void Update() {
		if (mbDirty) {
			// Cleared before Save, so a failed write is not retried until the next change.
			mbDirty = false;
			Save ();
		}
	}

	private bool Load() {
		try {
			// A missing or unreadable file throws and is logged; JSON that parses to null also
			// returns false.
			var json = qhUtil.Misc.ReadStringFromFile(msFilename);

			var data = JsonUtility.FromJson<SerializeData>(json);
			mData = data;

			return data != null;
		} catch (Exception e) {
			Debug.LogWarningFormat ("[unity]: CharInfo Load Failed: {0}", e.ToString());
		}

		return false;
	}

	private bool Save() {
		bool errored = false;

		string tmpFilename = msFilename + ".bak";
		try {
			// The current save is moved to .bak first; errors are ignored, as when no save exists
			// yet.
			File.Delete (tmpFilename);
			File.Move (msFilename, tmpFilename);
		} catch (Exception) {

		}

		try {
			string json = JsonUtility.ToJson (mData);

            // On success the .bak copy keeps the previous version.
            qhUtil.Misc.WriteStringToFile(msFilename, json);

			// Writing Success
			return true;
		} catch (Exception e) {
			errored = true;
			Debug.LogWarningFormat ("[unity]: CharInfo Load Failed: {0}", e.ToString());
		}

		// Writing Failed. Try to recover the original one.
		if (errored && File.Exists(tmpFilename)) {
			try {
				File.Delete (msFilename);
				File.Move (tmpFilename, msFilename);
			} catch (Exception) {

			}
		}

		return false;
	}
}

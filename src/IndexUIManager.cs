/*
 * Drives the game's main index screen. Awake and Start wire button handlers onto the main panel
 * and the settings pages, which either switch pages with Misc.OneHideOneShow or load another
 * scene. Global events keep the gold label and the display-model slide-in up to date; they are
 * subscribed in Awake and released in OnDestroy, and LangManager refreshes the language label.
 * Update polls the sold-model records every two seconds and lights a red dot once any record has
 * waited past the sell duration. ShowGuide shows at most one first-run hint each time the screen
 * starts.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using qhUtil;
using dorlaTor;
using qhEvent;

/// <summary>
/// Ids of the main page's message texts in language_text.json.
/// </summary>
public enum TextItem
{
	/// <summary>
	/// Each value is cast to int and passed to LangManager.GetTextItem. MsgBoxOrderMax is the
	/// message the btnOrder handler shows when three or more orders are finished.
	/// </summary>
	MsgBoxOrderMax = 411,
	MsgBoxGuideCustomizedTitle = 412,
	MsgBoxGuideCustomized = 413,
}

public class IndexUIManager : MonoBehaviour {
	/// <summary>
	/// Top-level panels. Start shows only panelMain, and the display_model_activate event shows or
	/// hides panelDisplayModel.
	/// </summary>
	public GameObject panelMain;
	public GameObject panelSetting;
	public GameObject panelDisplayModel;
	/// <summary>
	/// Settings sub-pages. Only one is shown at a time, and each page's btnBack returns to
	/// pageSettingMain.
	/// </summary>
	public GameObject pageSettingMain;
	public GameObject pageSettingLangSelect;
	public GameObject pageSettingFeedback;
	public GameObject pageSettingAbout;
	public GameObject pageCustomized;
	public GameObject menu;
	public GameObject pageBeifBg;
	public GameObject btnOrder;
	public GameObject btnCustomized;

	/// <summary>
	/// Tutorial pointers. ShowGuide turns on at most one of them.
	/// </summary>
	public GameObject imgHandForMakeProcess;
	public GameObject imgHandForWorkshop;

	public GameObject imgRedPoint;

	public Text textPanelMainMoney;
	public Text textLanguage;
	public UIRollMessageBox message;

	/// <summary>
	/// Subscribing here rather than in Start means the display_model_activate event that Start
	/// fires reaches onDisplayModelActivate.
	/// </summary>
	void Awake () {
		Misc.EnableInputGyro(false);

		textPanelMainMoney.text = CharInfo.Instance.Gold.ToString();
		onLangChange(LangSetting.Current);
		GlobalEvent.subscribe<Vector2Int>(ID.charinfo_gold_changed, onGoldChange);
		GlobalEvent.subscribe<bool>(ID.display_model_activate, onDisplayModelActivate);
	}

	/// <summary>
	/// These are taken from CharInfo in Start and read together by index in IsModelReadyForSell.
	/// </summary>
	private List<string> mTimeSavedList;
	private List<int> mModelStatusList;

	/// <summary>
	/// Counts down to the next sell check. A value of exactly zero means "check now".
	/// </summary>
	private float timer;					//计时器
	private float timeInterval;				//计时间隔

	/// <summary>
	/// True when the language page was opened from the main panel's txtLanguage. Leaving the page
	/// then returns all the way to panelMain instead of stopping at pageSettingMain.
	/// </summary>
	private bool fromHomeLanguage;

	// Use this for initialization
	void Start () {
		panelMain.SetActive(true);
		panelSetting.SetActive(false);
		panelDisplayModel.SetActive(false);

		pageSettingMain.SetActive(true);
		pageSettingLangSelect.SetActive(false);
		pageSettingFeedback.SetActive(false);
		pageSettingAbout.SetActive(false);

		// The customized button appears only when GetCurrentOrderModePosition is zero or more. The
		// same rule is used again in onDisplayModelActivate.
		btnCustomized.SetActive(CharInfo.Instance.GetCurrentOrderModePosition() >=0);
		setupMain();
		setupSettingMain();
		setupSettingLangSelect();
		setupSettingFeedback();
		setupSettingAbout();
		CharInfo.Instance.MarkEnteredIndex();
		ShowGuide();

		LangManager.onLangChange += onLangChange;

		// Coming back from a workshop order opens the display model immediately by raising the
		// event this object subscribed to in Awake.
		if(CharInfo.Instance.FromWorkShopOrder){
			GlobalEvent.fire<bool>(ID.display_model_activate, this, true);
			//只有在这种情况下才会toggle为第二个disPlayModel
			CharInfo.Instance.LastDisplayModelIdx = 0;
		}
		//设置下一次计时时间
		mTimeSavedList = CharInfo.Instance.SoldModelTime;
		mModelStatusList = CharInfo.Instance.SellModelStatus;
		// Starting at zero makes the first Update run the check at once. Later checks come every
		// timeInterval seconds.
		timer = 0;
		timeInterval = 2;
	}
	
	public void onLangChange(LanguageID l)
	{
		{
			string langString = null;
			// Language names are written in their own language. Any LanguageID not listed leaves
			// langString null, so the label reads "Language : " with nothing after it.
			switch (l)
			{
			case LanguageID.ChineseSimplified:
				langString = "简体";
				break;
			case LanguageID.ChineseTraditional:
				langString = "繁體";
				break;
			case LanguageID.English:
				langString = "English";
				break;
			case LanguageID.Japanese:
				langString = "日本語";
				break;
			case LanguageID.French:
				langString = "Français";
				break;
			case LanguageID.Portuguese:
				langString = "Português";
				break;
			}

			// onLangChange is called from Awake and from LangManager, so an unassigned label is
			// skipped instead of throwing.
			if(textLanguage!=null)
			{
				textLanguage.text = "Language : " + langString;
			}
		}
	}

	private void OnDestroy()
	{
		GlobalEvent.unsubscribe<Vector2Int>(ID.charinfo_gold_changed, onGoldChange);
		GlobalEvent.unsubscribe<bool>(ID.display_model_activate, onDisplayModelActivate);
	}

	// Update is called once per frame
	void Update () {
		if(timer>0){
			timer-=Time.deltaTime;
		}
		if(timer<0){
			timer=0;
		}
		// Zero is reached only from the start value or the clamp above. For example, 2 s minus
		// frame times goes below zero, is clamped to 0, the check runs, and the timer is reset to
		// 2.
		if(timer==0){
			if(IsModelReadyForSell()==true){
				imgRedPoint.SetActive(true);
			}
			timer=timeInterval;
		}
	}

	/// <summary>
	/// Returns true as soon as any entry with status 1 or more has been waiting longer than
	/// CharInfo.Instance.SellDuration seconds. mTimeSavedList and mModelStatusList are read by the
	/// same index, so the status list must be at least as long as the time list. An empty list
	/// returns false.
	/// </summary>
	private bool IsModelReadyForSell(){
		// Now is formatted and parsed back with the saved pattern, which drops fractional seconds
		// so both sides compare at whole-second precision.
		string timeNow = DateTime.Now.ToString("yyyyMMddHHmmss");
		DateTime myTimeNow = DateTime.ParseExact(timeNow, "yyyyMMddHHmmss", System.Globalization.CultureInfo.CurrentCulture);
		for(int i=0;i<mTimeSavedList.Count;i++){
			//假如没有出售
			if(mModelStatusList[i]>=1){
				DateTime myTimeSaved = DateTime.ParseExact(mTimeSavedList[i], "yyyyMMddHHmmss", System.Globalization.CultureInfo.CurrentCulture);
				// SecondDiff's string result is parsed to whole seconds, and Int64.Parse throws on
				// text that is not numeric. Example: a record saved 100 s ago with SellDuration 60
				// gives 100 > 60, so the method returns true.
				Int64 sellDuration = Int64.Parse(TimeUtil.SecondDiff(myTimeNow,myTimeSaved));
				Debug.Log(sellDuration);
				//假如出售时间小于当前时间，就进入
				if(sellDuration>CharInfo.Instance.SellDuration){
					return true;
				}
			}
		}
		return false;
	}
	
	private bool onGoldChange(object sender, Vector2Int e)
	{
		// e.x carries the new gold total; e.y is not read here.
		textPanelMainMoney.text = e.x.ToString();
		return true;
	}
	/// <summary>
	/// On true, slides the menu right by its own width and fades pageBeifBg to alpha 203/255 (about
	/// 0.8) over 0.7 s. On false, both move back to 0.
	/// </summary>
	private bool onDisplayModelActivate(object sender, bool e)
	{
		RectTransform r = menu.GetComponent<RectTransform>();
		Image i = pageBeifBg.GetComponent<Image>();
		float menuWidth =r.sizeDelta.x;
		if (e)
		{
			r.DOAnchorPos(new Vector2(menuWidth, r.anchoredPosition.y), 0.7f);
			i.DOFade(203f/255f, 0.7f);
		}
		else
		{
			r.DOAnchorPos(new Vector2(0, r.anchoredPosition.y), 0.7f);
			i.DOFade(0, 0.7f);
		}
		// btnOrder is hidden while the display is open.
		btnOrder.SetActive(!e);
		// Closing the display restores btnCustomized only when an order position exists, matching
		// the check in Start.
		btnCustomized.SetActive(!e && CharInfo.Instance.GetCurrentOrderModePosition()>=0);
		panelDisplayModel.SetActive(e);
		return true;
	}

	private void setupMain()
	{
		Transform t = panelMain.transform;

		t.Find("btnOrder").GetComponent<Button>().onClick.AddListener(() =>
		{
			// With three or more finished orders, a message is shown and the Order scene is not
			// loaded.
			if (CharInfo.Instance.GetFinishedOrderNum() >= 3)
			{
				//3个已经满了
				msgBox.Show(string.Empty, LangManager.GetTextItem((int)TextItem.MsgBoxOrderMax),
					msgBox.ButtonArg.OK());
			}
			else
			{
				Misc.LoadScene("Order");
			}
		}
		);

		t.Find("btnCustomized").GetComponent<Button>().onClick.AddListener(() =>
		{
			pageCustomized.SetActive(true);
		}
		);

		t.Find("txtLanguage").GetComponent<Button>().onClick.AddListener(() =>
		{
			// This flag makes the language page's back and language buttons close panelSetting
			// too.
			fromHomeLanguage = true;
			Misc.OneHideOneShow(panelMain, panelSetting);
			Misc.OneHideOneShow(pageSettingMain, pageSettingLangSelect);
			onSettingLangSelectShow();
		}
		);

		t.Find("Menu/btnSetting").GetComponent<Button>().onClick.AddListener(() =>
		{
			Misc.OneHideOneShow(panelMain, panelSetting);
		}
		);

		t.Find("Menu/Money/btnSell").GetComponent<Button>().onClick.AddListener(() =>
		{
			Misc.LoadScene("Sell2");
		}
		);

		// t is reassigned to the Entry container, so the Find paths below are relative to
		// Menu/Entry.
		t = t.Find("Menu/Entry");
		t.Find("btnMake").GetComponent<Button>().onClick.AddListener(() =>
		{
			// Each entry button logs a statistics event before loading its scene.
			StatisticsUtils.GLogEnterMake(this);
			Misc.LoadScene("MakeProcess");
		}
		);

		t.Find("btnTech").GetComponent<Button>().onClick.AddListener(() =>
		{
			StatisticsUtils.GLogEnterTech(this);
			Misc.LoadScene("MakeProcess2");
		}
		);

		t.Find("btnKnowledge").GetComponent<Button>().onClick.AddListener(() =>
		{
			StatisticsUtils.GLogEnterKnow(this);
			Misc.LoadScene("Knowledge");
		}
		);

		t.Find("btnHistory").GetComponent<Button>().onClick.AddListener(() =>
		{
			StatisticsUtils.GLogEnterHistory(this);
			Misc.LoadScene("History");
		}
		);

		t.Find("btnWorkshop").GetComponent<Button>().onClick.AddListener(() =>
		{
			StatisticsUtils.GLogEnterShop(this);
			StatisticsUtils.UMEnterShop();
			Misc.LoadScene("WorkShop");
		}
		);
	}

	private void setupSettingMain()
	{
		Transform t = pageSettingMain.transform;
		
		t.Find("btnBack").GetComponent<Button>().onClick.AddListener(() =>
		{
			Misc.OneHideOneShow(panelSetting, panelMain);
		}
		);

		t.Find("btnShare").GetComponent<Button>().onClick.AddListener(() =>
		{
			// Simplified Chinese shares one page; every other language shares a second page.
			if (LangSetting.Current == LanguageID.ChineseSimplified)
			{
				PluginInterface.SendMessageToPlugin(unity_event.UNITY_SHARE, "http://share.example/cn_free", string.Empty);
			}
			else
			{
				PluginInterface.SendMessageToPlugin(unity_event.UNITY_SHARE, "http://share.example/cn_free/en.html", string.Empty);
			}
		}
		);
		
		t.Find("btnLang").GetComponent<Button>().onClick.AddListener(() =>
		{
			fromHomeLanguage = false;
			Misc.OneHideOneShow(pageSettingMain, pageSettingLangSelect);
			onSettingLangSelectShow();
		}
		);

		Transform btnMuteOn = t.Find("btnMute/On");
		Transform btnMuteOff= t.Find("btnMute/Off");

		// Misc.IsMute() chooses which of the On/Off pair starts visible. Each click then swaps the
		// pair and toggles audio, keeping the visible button in step with the mute state.
		Misc.OneHideOneShow(btnMuteOn.gameObject, btnMuteOff.gameObject, Misc.IsMute());

		t.Find("btnMute/On").GetComponent<Button>().onClick.AddListener(() =>
		{
			Misc.OneHideOneShow(btnMuteOn.gameObject, btnMuteOff.gameObject);
			Misc.ToggleAudioMute();
		}
		);
		t.Find("btnMute/Off").GetComponent<Button>().onClick.AddListener(() =>
		{
			Misc.OneHideOneShow(btnMuteOff.gameObject, btnMuteOn.gameObject);
			Misc.ToggleAudioMute();
		}
		);

		t.Find("btnFeedback").GetComponent<Button>().onClick.AddListener(() =>
		{
			Misc.OneHideOneShow(pageSettingMain, pageSettingFeedback);
		}
		);
		
		t.Find("btnRating").GetComponent<Button>().onClick.AddListener(() =>
		{
			PluginInterface.SendMessageToPlugin(unity_event.UNITY_RATING, string.Empty, string.Empty);
		}
		);

		
		t.Find("btnAbout").GetComponent<Button>().onClick.AddListener(() =>
		{
			Misc.OneHideOneShow(pageSettingMain, pageSettingAbout);
		}
		);
	}

	private void setupSettingLangSelect()
	{
		Transform t = pageSettingLangSelect.transform;
		
		t.Find("btnBack").GetComponent<Button>().onClick.AddListener(() =>
		{
			// Always returns to pageSettingMain, then also back to panelMain when the page was
			// opened from the home screen.
			Misc.OneHideOneShow(pageSettingLangSelect, pageSettingMain);

			if( fromHomeLanguage == true )
			{
				Misc.OneHideOneShow(panelSetting, panelMain);
			}
		}
		);
		
		// Every language button switches the language and then takes the same way out as btnBack.
		t.Find("langs/btnChineseSimplified").GetComponent<Button>().onClick.AddListener(() =>
		{
			LangManager.SwitchLang(LanguageID.ChineseSimplified);
			Misc.OneHideOneShow(pageSettingLangSelect, pageSettingMain);
			if( fromHomeLanguage == true )
			{
				Misc.OneHideOneShow(panelSetting, panelMain);
			}
		}
		);
		t.Find("langs/btnChineseTraditional").GetComponent<Button>().onClick.AddListener(() =>
		{
			LangManager.SwitchLang(LanguageID.ChineseTraditional);
			Misc.OneHideOneShow(pageSettingLangSelect, pageSettingMain);
			if( fromHomeLanguage == true )
			{
				Misc.OneHideOneShow(panelSetting, panelMain);
			}
		}
		);
		t.Find("langs/btnFrench").GetComponent<Button>().onClick.AddListener(() =>
		{
			LangManager.SwitchLang(LanguageID.French);
			Misc.OneHideOneShow(pageSettingLangSelect, pageSettingMain);
			if( fromHomeLanguage == true )
			{
				Misc.OneHideOneShow(panelSetting, panelMain);
			}
		}
		);
		t.Find("langs/btnJapanese").GetComponent<Button>().onClick.AddListener(() =>
		{
			LangManager.SwitchLang(LanguageID.Japanese);
			Misc.OneHideOneShow(pageSettingLangSelect, pageSettingMain);
			if( fromHomeLanguage == true )
			{
				Misc.OneHideOneShow(panelSetting, panelMain);
			}
		}
		);
		t.Find("langs/btnEnglish").GetComponent<Button>().onClick.AddListener(() =>
		{
			LangManager.SwitchLang(LanguageID.English);
			Misc.OneHideOneShow(pageSettingLangSelect, pageSettingMain);
			if( fromHomeLanguage == true )
			{
				Misc.OneHideOneShow(panelSetting, panelMain);
			}
		}
		);
		t.Find("langs/btnPortuguese").GetComponent<Button>().onClick.AddListener(() =>
		{
			LangManager.SwitchLang(LanguageID.Portuguese);
			Misc.OneHideOneShow(pageSettingLangSelect, pageSettingMain);
			if( fromHomeLanguage == true )
			{
				Misc.OneHideOneShow(panelSetting, panelMain);
			}
		}
		);
	}
	
	private void setupSettingFeedback()
	{
		Transform t = pageSettingFeedback.transform;

		t.Find("btnBack").GetComponent<Button>().onClick.AddListener(() =>
		{
			Misc.OneHideOneShow(pageSettingFeedback, pageSettingMain);
		}
		);
	}

	private void setupSettingAbout()
	{
		Transform t = pageSettingAbout.transform;

		t.Find("btnBack").GetComponent<Button>().onClick.AddListener(() =>
		{
			Misc.OneHideOneShow(pageSettingAbout, pageSettingMain);
		}
		);
	}

	private void onSettingLangSelectShow()
	{
		int current = (int)LangSetting.Current;
		Transform t = pageSettingLangSelect.transform.Find("langs");
		// Child i is highlighted when i equals the current LanguageID's int value, so the children
		// under langs must follow the enum order. For example, if Current casts to 2, the third
		// child turns green and the rest turn white.
		for (int i=0; i<t.childCount; ++i)
		{
			Image img = t.GetChild(i).GetComponent<Image>();
			if (current == i)
			{
				img.color = Color.green;
			}
			else
			{
				img.color = Color.white;
			}
		}
	}

	private void ShowGuide()
	{
		//这里没有检查btnMake(第一步)
		if (!CharInfo.Instance.EverGuideCustomized && CharInfo.Instance.GetCurrentOrderModePosition() >= 0)
		{
			msgBox.Show(LangManager.GetTextItem((int)TextItem.MsgBoxGuideCustomizedTitle),
			            LangManager.GetTextItem((int)TextItem.MsgBoxGuideCustomized),
				msgBox.ButtonArg.OK(() =>
		     	{
					// Confirming the prompt opens the same page as btnCustomized; Cancel only
					// closes the box.
					pageCustomized.SetActive(true);
				}),
				msgBox.ButtonArg.Cancel());
		}
		else if (!CharInfo.Instance.EverEnteredMakeProcess)
		{
			imgHandForMakeProcess.SetActive(true);
			//只提示一次首个界面
			UITutorial.EnteredFirstTutorial = false;
		}
		else if (!CharInfo.Instance.EverEnteredWorkshop)
		{
			imgHandForWorkshop.SetActive(true);
		}
	}
}

/*
 * Drives the color-making screen's UI and touch input. Button taps open or close the color and
 * texture panels. Global events from those panels apply glazes and textures through makeUtil.
 * Injected taps, drags and pinches edit the model according to the current EditState: a texture
 * pick sets Big or Narrow, and later touches read it. Paid edits first pass through ShowIncGold,
 * which deducts coins and spawns a floating indicator, and edits refresh the history lights. The
 * money panel and three buttons slide as one group, with upOrDown and upDownLock shared by every
 * caller that starts the slide.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using qhEvent;
using qhInput;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using dorlaTor;

public class ColorMakeUIManager : ModelController {

	/// <summary>
	/// Gates click, touch-begin, touch-move and pinch handling; LapeiDecalControl sets it when
	/// entering or leaving the decal view.
	/// </summary>
	public bool isTouchEnable = false;

	/// <summary>
	/// Set at touch begin from where the finger first lands, then read for the rest of the drag; at
	/// most one is true.
	/// </summary>
	private bool isMoveOnOuter = false, isMoveOnHistoryBar = false;
	/// <summary>
	/// Last floor that received a strip in this drag; -1 means none yet, so the first floor hit is
	/// never skipped as a repeat.
	/// </summary>
	private int lastDragFloor = -1;

	public ColorMakeUtil makeUtil;

	public GameObject setColorButton, setTextureButton, bookButton, bigTexturePanel, narrowTexturePanel, burnUI, lapeiUI, commonUI;

    public GameObject moneyPanel;
    public GameObject[] historyLightIcon = new GameObject[6];
    Vector3 oneVec = new Vector3(1f, 1f, 1f), bigVec = new Vector3(1.1f, 1.1f, 1.1f);
    private bool isColorButtonActive = false, isTextureButtonActive = false;
    /// <summary>
    /// None, Big or Narrow; chooses what taps, drags and pinches on the model do.
    /// </summary>
    private EditState state;
    /// <summary>
    /// True while MoveMoneyAndButton is sliding, so the reset paths don't start a second slide.
    /// </summary>
    private bool upDownLock = false;
    /// <summary>
    /// Sign of the next slide's y change. Starts at -1 and flips after each finished slide, so 1
    /// means the group is currently displaced.
    /// </summary>
    private float upOrDown = -1;

    private MultiLangImage textureButtonLang;

    public GameObject incGoldPrefab;
    /// <summary>
    /// Local spawn point of the coin indicator, e.g. (-576, 108, 0) at 1920x1080.
    /// </summary>
    private Vector3 incGoldPosition;
    // Use this for initialization
    void Start () {
        qhEvent.GlobalEvent.subscribe<int>(ID.makeprocess_glazecolor_onclick, OnGlazeColorClick);
        qhEvent.GlobalEvent.subscribe<int>(ID.makeprocess_maintexture_onclick, OnMainTextureClick);
        qhEvent.GlobalEvent.subscribe<int>(ID.makeprocess_narrowcolor_onclick, OnNarrowColorClick);
        qhEvent.GlobalEvent.subscribe<int>(ID.makeprocess_narrowtexture_onclick, OnNarrowTextureClick);
        qhEvent.GlobalEvent.subscribe<int>(ID.makeprocess_resetbutton, ResetMoneyAndButton);

        // InitButton also caches textureButtonLang, which ShowTexturePanel and ChangeButtonState
        // use.
        InitButton();

        incGoldPosition = new Vector3(-0.3f * Screen.width, 0.1f * Screen.height, 0);
    }

    void Update()
    {
    }

	void OnDestroy() {
		base.OnDestroy ();
		qhEvent.GlobalEvent.unsubscribe<int> (ID.makeprocess_glazecolor_onclick, OnGlazeColorClick);
		qhEvent.GlobalEvent.unsubscribe<int> (ID.makeprocess_maintexture_onclick, OnMainTextureClick);
		qhEvent.GlobalEvent.unsubscribe<int> (ID.makeprocess_narrowcolor_onclick, OnNarrowColorClick);
        qhEvent.GlobalEvent.unsubscribe<int>(ID.makeprocess_narrowtexture_onclick, OnNarrowTextureClick);
        qhEvent.GlobalEvent.unsubscribe<int>(ID.makeprocess_resetbutton, ResetMoneyAndButton);
	}

	
    /// <summary>
    /// 更新历史背景，tex记录的是历史的总次数
    /// </summary>
    private void UpdateHistoryLight()
    {
        // With a count of 3, slots 1–3 light and 4–5 go dark; slot 0 is never touched. The count
        // must stay at 5 or below to index the six-element array.
        for (int i = 1; i <= makeUtil.GetHistoryCount(); i++)
        {
            historyLightIcon[i].SetActive(true);
        }

        for (int i = makeUtil.GetHistoryCount()+1; i < 6; i++)
        {
            historyLightIcon[i].SetActive(false);
        }
    }

    #region panel control
    /// <summary>
    /// 初始化按钮
    /// </summary>
    private void InitButton()
    {
        setColorButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            ShowColorPanel();
        });

        setTextureButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            ShowTexturePanel();
        });

        bookButton.GetComponent<Button>().onClick.AddListener(() =>
        {
                ShowBook();
        });
        textureButtonLang = setTextureButton.GetComponent<MultiLangImage>();
    }

    /// <summary>
    /// 显示颜色面板
    /// </summary>
    private void ShowColorPanel()
    {
        // Fired on every tap, before the panel opens or closes.
        GlobalEvent.fire<string>(ID.makeprocess_showcolorpanel, this, string.Empty);

        // A second tap on the color button closes all panels.
        if (isColorButtonActive)
        {
            HideAllPanel();
        }
        else
        {
            OnPanelButtonClick(2);
            // Opening the color panel only slides the group back up if it is displaced and idle.
            if (upOrDown == 1 && (upDownLock == false))
                StartCoroutine(MoveMoneyAndButton());
        }
    }

    /// <summary>
    /// 显示纹理面板
    /// </summary>
    private void ShowTexturePanel()
    {
        // With the narrow panel showing, the tap asks for the main-texture panel, and vice versa.
        if (narrowTexturePanel.activeSelf)
        {
            textureButtonLang.setId(70);
            GlobalEvent.fire<string>(ID.makeprocess_showmaintexturepanel, this, string.Empty);
        }
        else
        {
            textureButtonLang.setId(15);
            GlobalEvent.fire<string>(ID.makeprocess_shownarrowtexturepanel, this, string.Empty);
        }

        // If the texture panel is already open, the tap swaps big and narrow panels; otherwise it
        // opens it. Either way the group slides, and each finished slide flips direction.
        if (isTextureButtonActive)
        {
            StartCoroutine(SwitchPanelAnim());
            StartCoroutine(MoveMoneyAndButton());
        }
        else
        {
            OnPanelButtonClick(3);
            StartCoroutine(MoveMoneyAndButton());
        }
    }

    /// <summary>
    /// 封面书
    /// </summary>
    private void ShowBook()
    {
        // Closes panels and restores the slid group before the book is shown.
        HideAllPanel();
        ResetMoneyAndButton();
        GlobalEvent.fire<object>(ID.makeprocess_showbook, null, null);
    }

    /// <summary>
    /// Swaps texture panels in about 0.1 s at 1000 units per second: the incoming panel rises and
    /// the outgoing one sinks for 0.05 s (about 50 units), then the incoming one moves first in
    /// sibling order and both move back. At the end both snap to their saved y and the outgoing
    /// panel is hidden.
    /// </summary>
    IEnumerator SwitchPanelAnim()
    {
        // The texture button stays disabled during the swap, and after it while the bar still
        // slides, so a second tap can't start an overlapping animation.
        setTextureButton.GetComponent<Button>().enabled = false;

        // view1 is the panel being shown, view2 the one being hidden.
        GameObject view1 = null, view2 = null;

        if (narrowTexturePanel.activeSelf)
        {
            view1 = bigTexturePanel;
            view2 = narrowTexturePanel;
        }
        else
        {
            view1 = narrowTexturePanel;
            view2 = bigTexturePanel;
        }
        view1.SetActive(true);

        float totalTime = 0;

        Vector2 view1Pos = view1.transform.position;
        Vector2 view2Pos = view2.transform.position;

        float view1_y = view1Pos.y;
        float view2_y = view2Pos.y;

        float deltaY = 0;
        while (true)
        {
            totalTime += Time.deltaTime;
            deltaY = Time.deltaTime * 1000;
            if (totalTime < 0.05f)
            {
                view1Pos.y += deltaY;
                view1.transform.position = view1Pos;

                
                view2Pos.y -= deltaY;
                view2.transform.position = view2Pos;
            }
            else if (totalTime >= 0.05)
            { 
                view1.transform.SetAsFirstSibling();
                view1Pos.y -= deltaY;
                view1.transform.position = view1Pos;

                view2Pos.y += deltaY;
                view2.transform.position = view2Pos;
            }
            
            // Restoring the saved y removes drift from uneven frame times, so repeated swaps don't
            // accumulate offset.
            if (totalTime > 0.1)
            {
                view1Pos.y = view1_y;
                view2Pos.y = view2_y;

                view1.transform.position = view1Pos;
                view2.transform.position = view2Pos;
                break;
            }
            yield return null;
        }
        
        view2.SetActive(false);
        // Stays disabled while a slide started alongside is still running; MoveMoneyAndButton
        // re-enables it when that ends.
        setTextureButton.GetComponent<Button>().enabled = !upDownLock;
        yield return null;
    }

    /// <summary>
    /// 移动金币和3个按键
    /// </summary>
    /// <returns></returns>
    public IEnumerator MoveMoneyAndButton()
    {
        setTextureButton.GetComponent<Button>().enabled = false;
        float totalTime = 0;
        
        Vector2 moneyPos = moneyPanel.transform.position;
        Vector2 setColorPos = setColorButton.transform.position;
        Vector2 setTexturePos = setTextureButton.transform.position;
        Vector2 bookPos = bookButton.transform.position;
        // Slide length is 12% of camera pixel height, e.g. 129.6 at 1080 px.
        float slideDistance = 0.12f * Camera.main.pixelHeight;

        float moneyPos_y = moneyPos.y;
        float setColorPos_y = setColorPos.y;
        float setTexturePos_y = setTexturePos.y;
        float bookPos_y = bookPos.y;

        // This yields for a single frame and then continues, so it only delays the slide. Callers
        // check upDownLock, or keep the texture button disabled, before starting it.
        if (upDownLock)
            yield return null;

        upDownLock = true;
        float deltaY = 0;
        while (true)
        {
            totalTime += Time.deltaTime;
            deltaY = Time.deltaTime * 1000;

            moneyPos.y += deltaY*upOrDown;
            setColorPos.y += deltaY*upOrDown;
            setTexturePos.y += deltaY*upOrDown;
            bookPos.y += deltaY*upOrDown;

            // On overshoot all four elements clamp to start plus exactly slideDistance, so every
            // slide ends at the same offset.
            if (Math.Abs(moneyPos.y-moneyPos_y) > slideDistance)
            {

                moneyPos.y = moneyPos_y + slideDistance*upOrDown;
                setColorPos.y = setColorPos_y + slideDistance*upOrDown;
                setTexturePos.y = setTexturePos_y+slideDistance*upOrDown;
                bookPos.y = bookPos_y + slideDistance*upOrDown;
                
                moneyPanel.transform.position = moneyPos;

                setColorButton.transform.position = setColorPos;
                setTextureButton.transform.position = setTexturePos;
                bookButton.transform.position = bookPos;
                break;
            }
            
            moneyPanel.transform.position = moneyPos;

            setColorButton.transform.position = setColorPos;
            setTextureButton.transform.position = setTexturePos;
            bookButton.transform.position = bookPos;

            yield return null;
        }

        upDownLock = false;
        setTextureButton.GetComponent<Button>().enabled = true;
        // Flipping direction makes the next call undo this slide.
        upOrDown = -upOrDown;
        yield return null;
    }

    public void ResetMoneyAndButton()
    {
        // Only undoes a slide already made, and only when none is running.
        if (upOrDown == 1 && (upDownLock == false))
            StartCoroutine(MoveMoneyAndButton());
    }

    /// <summary>
    /// Event-handler form of the same reset; the int argument is ignored.
    /// </summary>
    public bool ResetMoneyAndButton(object sender, int i)
    {
        if (upOrDown == 1 && (upDownLock == false))
            StartCoroutine(MoveMoneyAndButton());
        return true;
    }
    
    /// <summary>
    /// 界面按钮点击
    /// </summary>
    /// <param name="index">0 -> 收起按钮, 1 -> 关闭所有面板, 2 -> 颜色面板, 3 -> 纹理面板</param>
    private void OnPanelButtonClick(int index)
    {

        ChangeButtonSize(index);
        ChangeButtonState(index);
        GlobalEvent.fire(ID.makeprocess_changepanelstate, null, index);
    }

    /// <summary>
    /// 改变按钮大小
    /// </summary>
    /// <param name="index"></param>
    private void ChangeButtonSize(int index)
    {
        // 2 enlarges the color button to 1.1, 3 the texture button; 0 and 1 reset both; other
        // values change nothing.
        switch (index)
        {
            case 1:
                setColorButton.transform.localScale = oneVec;
                setTextureButton.transform.localScale = oneVec;
                break;

            case 2:
                setColorButton.transform.localScale = bigVec;
                setTextureButton.transform.localScale = oneVec;
                break;

            case 3:
                setColorButton.transform.localScale = oneVec;
                setTextureButton.transform.localScale = bigVec;
                break;
            case 0:
                setColorButton.transform.localScale = oneVec;
                setTextureButton.transform.localScale = oneVec;
                break;
        }
    }

    private void ChangeButtonState(int index)
    {
        isColorButtonActive =(index==2);

        isTextureButtonActive = (index == 3);

        if (index == 0)
        {
            // Collapsing resets the texture button label to text id 70.
            textureButtonLang.setId(70);
        }
    }

    /// <summary>
    /// 隐藏全部面板
    /// </summary>
    public void HideAllPanel()
    {
        OnPanelButtonClick(0);
    }
    #endregion

    #region public method
    private bool OnGlazeColorClick(object sender, int id)
    {
        // Id 52 skips the confirmation; other ids ask first when the piece already has a texture.
        if (id != 52)
        {
            if (makeUtil.HasTexture() == true)
            {
                string title = LangManager.GetTextItem(130);
                string content = LangManager.GetTextItem(131);

                // The edit runs only in the OK callback, so Cancel takes no coins and changes
                // nothing. The handler returns true without waiting for the dialog.
                msgBox.Show(title, content, new msgBox.ButtonArg[] { msgBox.ButtonArg.OK(() =>
                {
                    if (!ShowIncGold()) return;
                    HideAllPanel();
                    makeUtil.OnGlazeColorClick(id);
                    UpdateHistoryLight();
                    state = EditState.None;
                }), msgBox.ButtonArg.Cancel() });
                return true;
            }
        }

        // A refused charge stops before any change.
        if (!ShowIncGold()) return true;
        HideAllPanel();
        makeUtil.OnGlazeColorClick(id);
        UpdateHistoryLight();
        state = EditState.None;
        return true;
    }
    
    bool OnNarrowColorClick(object sender, int index)
    {
        // Recolors the main texture with no charge and no state change.
        makeUtil.OnSetMainTextureColor(index);
        return true;
    }
    
    /// <summary>
    /// A whole-surface texture is charged before it is applied; a refused charge leaves the piece as it was.
    /// </summary>
    bool OnMainTextureClick(object sender, int id)
    {
        CF_ModelTexture_DataEntry d = CF_ModelTexture.Instance.getItemByIdx(id);
        if (!ShowIncGold()) return true;
        makeUtil.SetMainTexture(d);
        UpdateHistoryLight();
        // Big makes later drags move and pinches scale the main texture.
        state = EditState.Big;
        return true;
    }

    public bool OnNarrowTextureClick(object sender, int id)
    {
        CF_ModelTexture_DataEntry d = CF_ModelTexture.Instance.getItemByIdx(id);
        // Picking a strip texture is free; the charge comes when a strip is placed by tap or drag.
        GlobalEvent.fire(ID.makeprocess_showchoosedback, null, id);
        makeUtil.OnTextureClick(d);
        state = EditState.Narrow;

        return true;
    }
    #endregion

    public void EndEdit()
    {
        state = EditState.None;
    }
    #region ModelController
	public override void injectClick(ArgTap t)
	{
		if (isTouchEnable)
		{
            Vector3 inputV = new Vector3(t.mPosition.x, t.mPosition.y, 0);
            // No layer mask here; only a hit on an object named "outer" counts.
            Ray ray = Camera.main.ScreenPointToRay(inputV);
			RaycastHit hit;
			var result = Physics.Raycast (ray, out hit);
			if (result && hit.transform.name == "outer" && state == EditState.Narrow && !makeUtil.IsNarrowTextureSame(hit.point)) 
			{
				// Placing the alpha strip costs 1 coin and other strips cost the default 5; a
				// refused charge sets no strip.
				if(makeUtil.IsCurrentNarrowAlpha())
				{
                    // 1 coin for the alpha strip, 5 for others; a refused charge places nothing.
                    if (!ShowIncGold(1)) return;
				} 
				else
				{
                    if (!ShowIncGold()) return;
				}
				makeUtil.SetNarrowTexture (hit.point);
                UpdateHistoryLight();
			}
		}
	}

	public override void injectTouchBegin(ArgTouch t)
	{
		if (isTouchEnable) {

            // The history strip is 20–80% of width and below 10% of pixel height, e.g. x 384–1536
            // and y under 108 at 1920x1080.
            float screenWidth = Camera.main.pixelWidth;
            float screenHeight = Camera.main.pixelHeight;

            float leftBoundry = 0.2f * screenWidth;
            float rightBoundry = 0.8f * screenWidth;
            float upBoundry = 0.1f * screenHeight;
            float downBoundry = 0.7f * screenHeight;
            Vector2 pos = new Vector2(t.mPosition.x, t.mPosition.y);

            if (pos.x > leftBoundry && pos.x < rightBoundry && pos.y < upBoundry)
            {
                isMoveOnHistoryBar = true;
                isMoveOnOuter = false;
                return;
            }

            Ray ray = Camera.main.ScreenPointToRay(t.mPosition);
            RaycastHit hit;
            bool result = Physics.Raycast(ray, out hit, Mathf.Infinity, LayerMask.GetMask("Model"));
            if (result) {
                isMoveOnOuter = true;
                isMoveOnHistoryBar = false;
                if (state == EditState.Narrow) {
                    // Each narrow-mode touch on the model adds a history entry and clears
                    // lastDragFloor.
                    makeUtil.AddTexHistory();
                    lastDragFloor = -1;
                }
            }
            else
            {
                isMoveOnOuter = false;
                isMoveOnHistoryBar = false;
            }
        }
	}

	public override void injectTouchMove(ArgTouch t)
	{
        if (isTouchEnable == false)
        {
            return;
        }
        // Only finger 0 drives edits.
        if (t.mFingureId != 0)
        {
            return;
        }

		if (state == EditState.Big && isMoveOnOuter) 
		{
			makeUtil.MoveBigTexture(new Vector2(t.mDeltaPosition.x, t.mDeltaPosition.y));
		} 
		else if (state == EditState.Narrow && isMoveOnOuter) 
		{
            Vector2 pos = new Vector2(t.mPosition.x, t.mPosition.y);
            Ray ray = Camera.main.ScreenPointToRay(pos);
            RaycastHit hit;
            bool result = Physics.Raycast(ray, out hit, Mathf.Infinity, LayerMask.GetMask("Model"));
            if (result)
            {
				int floorIdx = makeUtil.GetValidFloorIdxFromPoint(hit.point);
				// Charges only when the drag reaches a floor other than the last painted one and
				// its strip differs; staying on a floor costs nothing more.
				if (floorIdx != lastDragFloor && (!makeUtil.IsNarrowTextureSame(hit.point))) 
				{
					if(makeUtil.IsCurrentNarrowAlpha())
					{
						if (!ShowIncGold(1)) return;
					} 
					else 
					{
						if (!ShowIncGold()) return;
					}
					makeUtil.SetNarrowTextureByDrag (floorIdx);
					lastDragFloor = floorIdx;
				}
			}
		} 
		else if (isMoveOnHistoryBar && t.mDeltaPosition.x < -40)
		{
            // A leftward move of more than 40 units on the strip steps back. With no history, a
            // dialog offers a full reset and fires TurnPage; otherwise one entry is reverted.
            if (makeUtil.GetHistoryCount() == 0)
            {
                string title = LangManager.GetTextItem(125);
                string content = LangManager.GetTextItem(126);

                msgBox.Show(title,content,new msgBox.ButtonArg[]{
                    msgBox.ButtonArg.OK (() => {
                    makeUtil.ResetTexHistory ();
                        if (state == EditState.Big)
                        {
                            state = EditState.None;
                        }
                        GlobalEvent.fire(ID.TurnPage, this, 0);
                    }),
                    msgBox.ButtonArg.Cancel ()
                });
                
            }
            else 
            {
                makeUtil.RevertTexHistory();
                if (state == EditState.Big)
                    state = EditState.None;
            }
			// Cleared so one swipe steps back at most once; a new touch must start on the strip.
			isMoveOnHistoryBar = false;
		}
	}

	public override void injectTouchEnd(List<ArgTouch> tl)
	{
        // Runs on every touch end, even while isTouchEnable is false.
        UpdateHistoryLight();
	}

	public override void injectZoomBegin(qhInput.ArgPinch t)
	{
	}
  
	public override void injectZoomMove(qhInput.ArgPinch t)
	{
		if (isTouchEnable) {
			if (state == EditState.Big) 
			{
				makeUtil.ScaleBigTexture (t.mScale);
			}
		}
	}
    
	public override void injectZoomEnd(qhInput.ArgPinch t)
	{
	}

	public override void injectPhotoAlbum(WB_String t)
	{
		// Skipped while inactive; otherwise the photo becomes the main texture free of charge and
		// Big editing begins.
		if (this.gameObject.activeSelf) 
		{
			Debug.Log ("Album photo receive success!");
			makeUtil.PersonalMainTexture (t.value);
            UpdateHistoryLight();
			state = EditState.Big;
		}
	}

    /// <summary>
    /// Deducts money coins, 5 by default, via IncGold with a negative amount. On false it shows a
    /// message and returns false so the caller drops the edit. On success it spawns an indicator
    /// under this object if a prefab is set.
    /// </summary>
    public bool ShowIncGold(int money = 5)
    {
        if (!Singleton<CharInfo>.Instance.IncGold(-money))
        {
            string title = LangManager.GetTextItem(127);
            string content = LangManager.GetTextItem(268);

            msgBox.Show(title, content, new msgBox.ButtonArg[] { msgBox.ButtonArg.OK() });
            return false;
        }

        if (incGoldPrefab != null)
        {
            GameObject incGoldObj = GameObject.Instantiate(incGoldPrefab);
            incGoldObj.transform.SetParent(this.transform);
            incGoldObj.transform.localPosition = incGoldPosition;
            incGoldObj.GetComponent<IncGoldControl>().StartIncMoney(money);
        }

        return true;
    }
#endregion
}

/*
 * Runs a step-by-step tutorial overlay only when CharInfo's current tutorial is 2; otherwise the
 * component disables itself. It subscribes to global qhEvent events and advances a TutorialState
 * machine by one step per matching event. Each handler acts only if mState holds its expected
 * state: it hides the previous pointer image, shows the next one and updates the description text.
 * Events arriving in any other state are ignored, so the steps must happen in order. Pointers 2 to
 * 5 are recorded in currentGameobject for Update to fade out, and OnDestroy removes the
 * subscriptions.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UITutorial3 : MonoBehaviour
{
    public GameObject imgPointerToDraw;
    public GameObject imgPointerToGlaze;
    public GameObject imgPointerToColor;

    public GameObject imgPointer1;
    public GameObject imgPointer2;
    public GameObject imgPointer3;
    public GameObject imgPointer4;
    public GameObject imgPointer5;
    public GameObject imgPointer6;
    public GameObject txtDes;
    public GameObject btnSumbit;
    public GameObject btnBurn;
    public GameObject btnDraw;
    private string initTxt;
    private float mStartTime;
    private bool isStartShowingHint = false;
    private Text mTxtDes;
    private Vector2 referenceResolution;

    /// <summary>
    /// Each state names the pointer the next handler will show. For example, in ShowPointerToGlaze,
    /// OnBtnDrawClick shows imgPointerToGlaze.
    /// </summary>
    private TutorialState mState = TutorialState.ShowPointerToDraw;
    /// <summary>
    /// The pointer that Update fades after 5 seconds. It is set together with mStartTime and
    /// isStartShowingHint.
    /// </summary>
    private GameObject currentGameobject;

    void Start()
    {
        // Checked only once, at Start; a tutorial change later in the scene does not re-enable or
        // subscribe.
        if (Singleton<CharInfo>.Instance.GetCurrentTutorial() == 2)
        {
            btnBurn.SetActive(false);
            // The draw button stays disabled until TriggerHint sees a star value above 6.
            btnDraw.GetComponent<Button>().interactable = false;
            mTxtDes = txtDes.GetComponent<Text>();
            mState = TutorialState.ShowPointerToDraw;
            dorlaTor.msgBox.Show(dorlaTor.LangManager.GetTextItem(208), dorlaTor.LangManager.GetTextItem(263), new dorlaTor.msgBox.ButtonArg[]
        {
            dorlaTor.msgBox.ButtonArg.Ack()
        });
            // Reads the CanvasScaler on this same object; GetScaleFactorShrink divides the screen
            // size by its reference resolution.
            CanvasScaler mCanvasScale = gameObject.GetComponent<CanvasScaler>();
            referenceResolution = mCanvasScale.referenceResolution;
            // Every handler returns true. OnDestroy unsubscribes the same nine handlers from the
            // same nine event IDs.
            qhEvent.GlobalEvent.subscribe<int>(qhEvent.ID._Order_OnStarChange, TriggerHint);
            qhEvent.GlobalEvent.subscribe<int>(qhEvent.ID.makeprocess_changepanelstate, OnBtnDrawClick);
            qhEvent.GlobalEvent.subscribe<string>(qhEvent.ID.makeprocess_showcolorpanel, OnBtnGlazeClick);
            qhEvent.GlobalEvent.subscribe<int>(qhEvent.ID.makeprocess_glazecolor_onclick, OnBtnColorClick);
            qhEvent.GlobalEvent.subscribe<string>(qhEvent.ID.makeprocess_shownarrowtexturepanel, DisableImgPointer1);
            qhEvent.GlobalEvent.subscribe<int>(qhEvent.ID.makeprocess_narrowtexture_onclick, DisableImgPointer2);
            qhEvent.GlobalEvent.subscribe<int>(qhEvent.ID.makeprocess_narrowcolor_onclick, DisableImgPointer3);
            qhEvent.GlobalEvent.subscribe<int>(qhEvent.ID.makeprocess_setnarrowtexture_success, DisableImgPointer4);
            qhEvent.GlobalEvent.subscribe<string>(qhEvent.ID.makeprocess_ongotoburn, DisableImgPointer5);
        }
        else
        {
            // Disabling stops Update from running; no events were subscribed in this branch.
            GetComponent<UITutorial3>().enabled = false;
        }
    }
    void OnDestroy()
    {
        qhEvent.GlobalEvent.unsubscribe<int>(qhEvent.ID._Order_OnStarChange, TriggerHint);
        qhEvent.GlobalEvent.unsubscribe<int>(qhEvent.ID.makeprocess_changepanelstate, OnBtnDrawClick);
        qhEvent.GlobalEvent.unsubscribe<string>(qhEvent.ID.makeprocess_showcolorpanel, OnBtnGlazeClick);
        qhEvent.GlobalEvent.unsubscribe<int>(qhEvent.ID.makeprocess_glazecolor_onclick, OnBtnColorClick);
        qhEvent.GlobalEvent.unsubscribe<string>(qhEvent.ID.makeprocess_shownarrowtexturepanel, DisableImgPointer1);
        qhEvent.GlobalEvent.unsubscribe<int>(qhEvent.ID.makeprocess_narrowtexture_onclick, DisableImgPointer2);
        qhEvent.GlobalEvent.unsubscribe<int>(qhEvent.ID.makeprocess_narrowcolor_onclick, DisableImgPointer3);
        qhEvent.GlobalEvent.unsubscribe<int>(qhEvent.ID.makeprocess_setnarrowtexture_success, DisableImgPointer4);
        qhEvent.GlobalEvent.unsubscribe<string>(qhEvent.ID.makeprocess_ongotoburn, DisableImgPointer5);
    }


    
    /// <summary>
    /// Pointers 2 to 5 auto-hide: 5 seconds after mStartTime the current pointer fades over 0.5 s
    /// and is then deactivated.
    /// </summary>
    void Update()
    {
        if (isStartShowingHint)
        {
            if (Time.time - mStartTime > 5)
            {
                // Copied to a local so the fade's completion deactivates this pointer even if a
                // later step has since replaced currentGameobject.
                GameObject fading = currentGameobject;
                fading.GetComponent<Image>().DOFade(0, 0.5f).OnComplete(() =>
                {
                    fading.SetActive(false);
                });
                // Cleared at once so each step starts only one fade.
                isStartShowingHint = false;
            }
        }
    }

    private bool TriggerHint(object sender, int star)
    {
        Debug.Log(star);
        // For example, star 7 advances the tutorial, while star 6 or below leaves the draw step
        // waiting for a later change.
        if (mState == TutorialState.ShowPointerToDraw && star > 6)
        {
            mState = TutorialState.ShowPointerToGlaze;
            imgPointerToDraw.SetActive(true);
            btnDraw.GetComponent<Button>().interactable = true;
        }
        return true;
    }

    private bool OnBtnDrawClick(object sender, int panelState)
    {

        if (mState == TutorialState.ShowPointerToGlaze)
        {
            imgPointerToDraw.SetActive(false);
            // The submit button stays hidden from here until DisableImgPointer4 shows it again.
            btnSumbit.SetActive(false);
            imgPointerToGlaze.SetActive(true);
            mState = TutorialState.ShowPointerToColor;
        }
        
        return true;
    }

    private bool OnBtnGlazeClick(object sender, string s)
    {

        if (mState == TutorialState.ShowPointerToColor)
        {
            imgPointerToGlaze.SetActive(false);
            imgPointerToColor.SetActive(true);
            mState = TutorialState.ShowPointer1;
        }

        return true;
    }

    private bool OnBtnColorClick(object sender, int colorId)
    {

        if (mState == TutorialState.ShowPointer1)
        {
            imgPointerToColor.SetActive(false);
            imgPointer1.SetActive(true);
            mState = TutorialState.ShowPointer2;
        }

        return true;
    }

    private bool ShowImgPointer1(object sender, int i)
    {
        if (mState == TutorialState.ShowPointer1)
        {
            initTxt = mTxtDes.text;
            imgPointer1.SetActive(true);
            mState = TutorialState.ShowPointer2;
        }
        return true;
    }

    private bool DisableImgPointer1(object sender, string s)
    {
        if (mState == TutorialState.ShowPointer2)
        {
            mStartTime = Time.time;
            isStartShowingHint = true;
            currentGameobject = imgPointer2;
            imgPointer1.SetActive(false);
            imgPointer2.SetActive(true);
            // The pointer's x is three scroll cells of the colour panel divided by the
            // screen-to-reference scale, and y is fixed at 1500. For example, cell width 200 and
            // scale 2 give x = 200 / 2 * 3 = 300.
            float scaleFactorShrink = GetScaleFactorShrink();
            float mScrollCellsizeX = ColorMakePanelControl.GetScrollCellSize().x;
            float mScrollCellsizeY = ColorMakePanelControl.GetScrollCellSize().y;
            imgPointer2.GetComponent<RectTransform>().anchoredPosition = new Vector2(mScrollCellsizeX/scaleFactorShrink * 3, 1500);
            txtDes.SetActive(true);
            txtDes.GetComponent<Text>().text = dorlaTor.LangManager.GetTextItem(218);
            mState = TutorialState.ShowPointer3;
        }
        return true;
    }

    private bool DisableImgPointer2(object sender, int s)
    {
        if (mState == TutorialState.ShowPointer3)
        {
            mStartTime = Time.time;
            isStartShowingHint = true;
            currentGameobject = imgPointer3;
            imgPointer2.SetActive(false);
            imgPointer3.SetActive(true);
            float scaleFactorShrink = GetScaleFactorShrink();
            float mScrollCellsizeX = ColorMakePanelControl.GetScrollCellSize().x;
            float mScrollCellsizeY = ColorMakePanelControl.GetScrollCellSize().y;
            // Same placement as pointer 2, but four cells across and y 1700. With cell width 200
            // and scale 2, x = 400.
            imgPointer3.GetComponent<RectTransform>().anchoredPosition = new Vector2(mScrollCellsizeX / scaleFactorShrink * 4, 1700);
            txtDes.GetComponent<Text>().text = dorlaTor.LangManager.GetTextItem(219);
            mState = TutorialState.ShowPointer4;
        }
        return true;
    }

    private bool DisableImgPointer3(object sender, int s)
    {
        if (mState == TutorialState.ShowPointer4)
        {
            mStartTime = Time.time;
            isStartShowingHint = true;
            currentGameobject = imgPointer4;
            imgPointer3.SetActive(false);
            imgPointer4.SetActive(true);
            // Pointer 4 keeps its position from the scene; no placement is computed for it.
            txtDes.GetComponent<Text>().text = dorlaTor.LangManager.GetTextItem(220);
            mState = TutorialState.ShowPointer5;
        }
        return true;
    }

    private bool DisableImgPointer4(object sender, int s)
    {
        if (mState == TutorialState.ShowPointer5)
        {
            mStartTime = Time.time;
            isStartShowingHint = true;
            currentGameobject = imgPointer5;
            imgPointer4.SetActive(false);
            imgPointer5.SetActive(true);
            // Submit reappears here after being hidden since OnBtnDrawClick.
            btnSumbit.SetActive(true);
            txtDes.GetComponent<Text>().text = dorlaTor.LangManager.GetTextItem(221);
            mState = TutorialState.ShowPointer6;
        }
        return true;
    }

    private bool DisableImgPointer5(object sender, string s)
    {
        if (mState == TutorialState.ShowPointer6)
        {
            imgPointer5.SetActive(false);
            imgPointer6.SetActive(true);
            // Pointer 6 is not tracked by Update. It waits 2 s, fades over 1 s, then is
            // deactivated and the description is set to initTxt.
            imgPointer6.GetComponent<Image>().DOFade(0, 1).SetDelay(2).OnComplete(() =>
            {
                imgPointer6.SetActive(false);
                txtDes.GetComponent<Text>().text = initTxt;
            });
            txtDes.GetComponent<Text>().text = dorlaTor.LangManager.GetTextItem(221);
            // Finish matches no handler's state, so any later event leaves the tutorial unchanged.
            mState = TutorialState.Finish;
        }

        return true;
    }

    /// <summary>
    /// Returns the larger of the width and height ratios, and scaleH when they are equal. For
    /// example, a 2160x1080 screen against a 1080x1920 reference gives 2.0 and 0.5625, so the
    /// result is 2.0.
    /// </summary>
    private float GetScaleFactorShrink()
    {
        var scaleW = Screen.width / referenceResolution.x;
        var scaleH = Screen.height / referenceResolution.y;
        if (scaleW < scaleH)
        {
            return scaleH;
        }
        else if (scaleH < scaleW)
        {
            return scaleW;
        }
        return scaleH;
    }




    /// <summary>
    /// Handlers compare states only with ==, so each state is reached solely by the handler that
    /// sets it.
    /// </summary>
    enum TutorialState
    {
        ShowPointerToDraw,
        ShowPointerToGlaze,
        ShowPointerToColor,
        ShowPointer1,
        ShowPointer2,
        ShowPointer3,
        ShowPointer4,
        ShowPointer5,
        ShowPointer6,
        Finish,
    }

}

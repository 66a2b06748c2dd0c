/*
 * Drives the model-making screen through three stages by toggling UI panels, meshes, buttons, the
 * gyro camera and turntable materials: a starting stage with the lapei UI and mesh, a decal
 * editing stage and a burning stage. Start shows first-visit hints, subscribes to the turntable
 * and book events, enters the lapei stage and wires the buttons, whose handlers move between
 * stages. Leaving the lapei stage switches the UI first and then builds the decal model from
 * whichever lapei model is active. Every frame, Update checks the sold-model lists cached at the
 * end of Start to show or hide a red dot.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;
using System.Collections.Generic;
using dorlaTor;
using qhEvent;
using qhUtil;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class MakeProcessSwitchControl : MonoBehaviour {
    public GameObject mEditUI;
    public GameObject mBurnUI;
    public GameObject mBurnBG;
    public GameObject mLapeiUI;
    public GameObject mCommonUI;
    public GameObject mBackButton;
    public GameObject mLapeiDrawButton;
    public GameObject mLapeiBurnButton;
    public GameObject mDecalBurnButton;
    public GameObject mBookButton;

    public GameObject mEditMesh;
    public GameObject mLapeiMesh;
    public MeshRenderer mLapeiTurntable;
    public MeshRenderer mDecalTurntable;

    public MeshRenderer mDecalModelRender;
    public MeshRenderer mDecalPreModelRender;
    public MeshRenderer mDecalInnerRender;
    public Material mCommonTurnTableMaterial;
    public Material mBurnTurnTableMaterial;
    public Material mDecalTurnTableMaterial;
    public Material mDecalInnerMaterial;
    public Material mBurnedInnerMaterial;
    public Material mBurnedMaterial;
    public Material mCommonMaterial;

    public GameObject mLapeiPreModel;
    public GameObject mLapeiModel;
    public GameObject mDecalPreModel;
    public GameObject mDecalModel;
    public MeshTiledDecal meshTiledDecal;
    public GameObject backMaskObject;
    public AudioClip takingPhoto;

    public Camera backUICamera;

    public ColorMakeUIManager colorMakeUIManager;
    public ColorMakeUtil makeUtil;
    private CameraGyroController gyroController;
    public GameObject lightLapei;
    public GameObject lightBurned;

    public GameObject book;
    public GameObject imgRedPoint;
    public GameObject imgHand;
    public GameObject imgBookHand;

    /// <summary>
    /// Filled from CharInfo at the end of Start and read every frame by IsModelReadyForSell, which
    /// pairs each time string with the status at the same index.
    /// </summary>
    List<string> mTimeSavedList;
    List<int> mModelStatusList;

    private void Start()
	{
	    // The hint shows only on the first visit outside the Order scene. The visit is marked
	    // right away rather than on acknowledgement, and pressing Ack shows the book hand only if
	    // the book has never been opened.
	    if (!Singleton<CharInfo>.Instance.EverEnteredMakeProcess)
	    {
            if (SceneManager.GetActiveScene().name != "Order")
            {
                msgBox.Show(string.Empty, LangManager.GetTextItem(264), new msgBox.ButtonArg[]{
                       msgBox.ButtonArg.Ack(
                           () => { if (!Singleton<CharInfo>.Instance.EverEnterBook) { imgBookHand.SetActive(true); }
                   })
               });
                Singleton<CharInfo>.Instance.MarkEnteredMakeProcess();
            }
	    }

        // On the first visit after a model has been put up for sale, outside the Order scene, this
        // overwrites slot 0's saved time with a fixed string and shows the hand hint. The string
        // must keep the yyyyMMddHHmmss form, since IsModelReadyForSell parses it with ParseExact.
        if (!Singleton<CharInfo>.Instance.EverMadeModel && Singleton<CharInfo>.Instance.SellModelStatus.Count != 0)
        {
            if (SceneManager.GetActiveScene().name != "Order")
            {
                Singleton<CharInfo>.Instance.ChangeSoldModelTime(0, "20181031174054");
                imgHand.SetActive(true);
                Singleton<CharInfo>.Instance.MarkMadeModel();
            }
        }
        // In the Order scene the book hand appears once the tutorial is over and the book has
        // never been opened.
        if (SceneManager.GetActiveScene().name == "Order" && !Singleton<CharInfo>.Instance.EverEnterBook && Singleton<CharInfo>.Instance.IsTutorialEnd())
        {
            imgBookHand.SetActive(true);
        }
	    // OnDestroy removes these subscriptions with the same handlers, so the two places must
	    // stay paired.
	    GlobalEvent.subscribe<bool>(ID.makeprocess_changeturntable, SetTurntableMaterial);
	    GlobalEvent.subscribe<object>(ID.makeprocess_showbook, ShowBook);
        // Entering the lapei stage here also applies the non-burned materials through
        // SetTurntableMaterial.
        gotoLapei();

        Button backButton = mBackButton.GetComponent<Button>();
        Button drawButton = mLapeiDrawButton.GetComponent<Button>();
        Button lapeiBurnButton = mLapeiBurnButton.GetComponent<Button>();
        backButton.onClick.AddListener(
            pageLapei_onBack);
        drawButton.onClick.AddListener(
            pageLapei_gotoDecal);
        lapeiBurnButton.onClick.AddListener(
            pageLapei_gotoBurn);

        Button decalBurnButton = mDecalBurnButton.GetComponent<Button>();
        decalBurnButton.onClick.AddListener(
            gotoBurn);

        // The burn panel's success page sends the player back to the decal stage. If the
        // pageSuccess/btnDraw path is renamed, Find returns null and GetComponent throws here.
        Button successBurnButton = mBurnUI.transform.Find("pageSuccess/btnDraw").GetComponent<Button>();
        successBurnButton.onClick.AddListener(
            gotoDecal);

        // These are assigned after gotoLapei and the button wiring. Update runs only after Start
        // finishes, so the lists are set before their first read.
        mTimeSavedList = Singleton<CharInfo>.Instance.SoldModelTime;
        mModelStatusList = Singleton<CharInfo>.Instance.SellModelStatus;
	}

    /// <summary>
    /// Re-evaluated every frame, so the red dot follows the sale timers without any event.
    /// </summary>
    void Update()
    {
        imgRedPoint.SetActive(IsModelReadyForSell());
    }

    /// <summary>
    /// Returns true as soon as any slot with status 1 or more has a reported time difference
    /// strictly above CharInfo.SellDuration. For example, with SellDuration 60 a difference of 61
    /// lights the dot and 60 does not. With no slots it returns false.
    /// </summary>
    private bool IsModelReadyForSell()
    {
        // Formatting now and parsing it back drops the sub-second part, so both sides of the
        // difference have whole-second precision.
        string timeNow = System.DateTime.Now.ToString("yyyyMMddHHmmss");
        System.DateTime now = System.DateTime.ParseExact(timeNow, "yyyyMMddHHmmss", System.Globalization.CultureInfo.CurrentCulture);
        for (int i = 0; i < mTimeSavedList.Count; i++)
        {
            if (mModelStatusList[i] >= 1)
            {
                // ParseExact throws FormatException for any saved string not in the 14-digit form.
                System.DateTime savedTime = System.DateTime.ParseExact(mTimeSavedList[i], "yyyyMMddHHmmss", System.Globalization.CultureInfo.CurrentCulture);
                long diff = long.Parse(TimeUtil.SecondDiff(now, savedTime));

                if (diff > Singleton<CharInfo>.Instance.SellDuration)
                {
                    return true;
                }
            }
        }
        return false;
    }

	void OnDestroy()
	{
		GlobalEvent.unsubscribe<bool>(ID.makeprocess_changeturntable, SetTurntableMaterial);
        GlobalEvent.unsubscribe<object>(ID.makeprocess_showbook, ShowBook);
	}

    /// <summary>
    /// The gyro starts on the lapei mesh only when a back UI camera is assigned, and the burn
    /// background is optional. The lapei page's burn button is shown while the decal page's one is
    /// hidden.
    /// </summary>
    void gotoLapei()
    {
        if (backUICamera != null)
        {
            Camera.main.GetComponent<CameraGyroController>().StartGyro(mLapeiMesh, backUICamera); 
        }
        mEditUI.SetActive(false);
        mBurnUI.SetActive(false);
        if (mBurnBG != null)
        {
            mBurnBG.SetActive(false);
        }
        mLapeiUI.SetActive(true);
        mEditMesh.SetActive(false);
        mLapeiMesh.SetActive(true);

        mLapeiBurnButton.SetActive(true);
        mDecalBurnButton.SetActive(false);
        SetTurntableMaterial(null, false);
    }

    /// <summary>
    /// Switches to editing: stops the gyro, shows the edit and common UI with the back mask, and
    /// swaps which burn button is visible. It also collapses the scroll panel, tells listeners to
    /// reset their buttons and enables touch on the colour editor.
    /// </summary>
    void gotoDecal()
    {
        if (backUICamera != null)
        {
            Camera.main.GetComponent<CameraGyroController>().StopGyro();
        }
        mEditUI.SetActive(true);
        mBurnUI.SetActive(false);
        if (mBurnBG != null)
        {
            mBurnBG.SetActive(false);
        }
        mLapeiUI.SetActive(false);
        mEditMesh.SetActive(true);
        mLapeiMesh.SetActive(false);
        mCommonUI.SetActive(true);

        mLapeiBurnButton.SetActive(false);
        mDecalBurnButton.SetActive(true);
        backMaskObject.SetActive(true);
        HideScrollPanel();

        GlobalEvent.fire<int>(ID.makeprocess_resetbutton, null, default(int));
        colorMakeUIManager.isTouchEnable = true;
    }

    /// <summary>
    /// The burn stage log and the ongotoburn event fire before any UI changes. Music is paused and
    /// the BurnCurve on the burn UI is reset. The back button, common UI and book hand are hidden,
    /// colour editing is ended and touch is disabled for the burn stage.
    /// </summary>
    void gotoBurn()
    {
        StatisticsUtils.GLogEnterMakeStove(this);
        GlobalEvent.fire<string>(ID.makeprocess_ongotoburn, this, string.Empty);
        if (backUICamera != null)
        {
            Camera.main.GetComponent<CameraGyroController>().StopGyro();
        }
        MusicControl._instance.Pause();
        mEditUI.SetActive(false);
        mBurnUI.SetActive(true);
        mDecalBurnButton.SetActive(false);
        if (mBurnBG != null)
        {
            mBurnBG.SetActive(true);
        }
        mBurnUI.GetComponent<BurnCurve>().reset();
        mLapeiUI.SetActive(false);
        mEditMesh.SetActive(true);
        mLapeiMesh.SetActive(false);
        backMaskObject.SetActive(false);
        HideScrollPanel();
        mCommonUI.SetActive(false);
        mBackButton.SetActive(false);
        imgBookHand.SetActive(false);
        colorMakeUIManager.EndEdit();
        colorMakeUIManager.isTouchEnable = false;
    }

    /// <summary>
    /// Asks for confirmation: OK loads the Index scene and turns off input gyro, and Cancel just
    /// closes the box.
    /// </summary>
    void pageLapei_onBack()
    {
        string title = LangManager.GetTextItem(130);
        string content = LangManager.GetTextItem(132);
        msgBox.Show(title, content, new msgBox.ButtonArg[]{
                       msgBox.ButtonArg.OK(
                           () => 
                           {
                               qhUtil.Misc.LoadScene("Index");
                               qhUtil.Misc.EnableInputGyro(false);
                             
                           }),
                        msgBox.ButtonArg.Cancel()
                   });
    }

    /// <summary>
    /// The stage switch runs before SetDecalModel, so the edit mesh and decal objects are active
    /// when the decal model is built from the lapei model.
    /// </summary>
    void pageLapei_gotoDecal()
    {
        imgBookHand.SetActive(false);
        gotoDecal();
        SetDecalModel();
    }

    /// <summary>
    /// Music is paused here and again inside gotoBurn. The decal model is built after the switch,
    /// just as when going to the decal stage.
    /// </summary>
    void pageLapei_gotoBurn()
    {
        MusicControl._instance.Pause();
        gotoBurn();
        SetDecalModel();
    }

    public void onBtnSellClick()
    {
        Misc.LoadScene("Sell2");
    }

    /// <summary>
    /// Serves as the turntable event handler and is also called directly with a null sender. If
    /// either turntable renderer is unassigned, it returns false and changes nothing. Otherwise it
    /// swaps the turntables, the model and inner renderers and the two lights between the burned
    /// and the normal set. In the normal set the lapei and decal turntables get different
    /// materials, while burning gives both the same one.
    /// </summary>
    private bool SetTurntableMaterial(object sender, bool isBurn)
	{
        if (mLapeiTurntable == null || mDecalTurntable == null)
        {
            return false;
        }
        if (isBurn)
	    {
            mLapeiTurntable.material = mBurnTurnTableMaterial;
            mDecalTurntable.material = mBurnTurnTableMaterial;
            mDecalModelRender.material = mBurnedMaterial;
            mDecalPreModelRender.material = mBurnedMaterial;
            mDecalInnerRender.material = mBurnedInnerMaterial;
            lightLapei.SetActive(false);
            lightBurned.SetActive(true);
        }
        else
        {
            mLapeiTurntable.material = mCommonTurnTableMaterial;
            mDecalTurntable.material = mDecalTurnTableMaterial;
            mDecalModelRender.material = mCommonMaterial;
            mDecalPreModelRender.material = mCommonMaterial;
            mDecalInnerRender.material = mDecalInnerMaterial;

            lightLapei.SetActive(true);
            lightBurned.SetActive(false);
        }
        return true;
	}


    /// <summary>
    /// Hides the book hand and opens the book. The message is shown again on every call until the
    /// player acknowledges it, which marks the book as entered.
    /// </summary>
    private bool ShowBook(object sender, object e)
    {
        imgBookHand.SetActive(false);
        book.SetActive(true);

        string content = LangManager.GetTextItem(265);

        if (!Singleton<CharInfo>.Instance.EverEnterBook)
        {
            msgBox.Show(string.Empty, content, new msgBox.ButtonArg[]{
                           msgBox.ButtonArg.Ack(
                            () => Singleton<CharInfo>.Instance.MarkEnterBook())
                       });
        }
        return true;
    }



    /// <summary>
    /// Fires the panel-state event with 0 as its value. Every stage change and SetDecalModel call
    /// this.
    /// </summary>
    void HideScrollPanel()
    {
        GlobalEvent.fire<int>(ID.makeprocess_changepanelstate, null, default(int));
    }

    /// <summary>
    /// Chooses the source by whether the custom lapei model is active. If it is, its MeshMaker data
    /// feeds the tiled decal, the decal model mesh, the value calculation and the colour tool.
    /// Otherwise the preset model's ProModelMaker data goes to the outer child of the preset decal
    /// model, while the tiled decal is built from its default.
    /// </summary>
    void SetDecalModel()
    {
        if (mLapeiModel.activeSelf)
        {
            mDecalModel.SetActive(true);
            if (mDecalPreModel != null)
            {
                mDecalPreModel.SetActive(false);
            }
            MeshMaker mesh = mLapeiModel.transform.GetComponentInChildren<MeshMaker>();
            // mDecalModel is activated before this lookup because GetComponentInChildren without
            // arguments skips inactive objects.
            MeshBase meshBase = mDecalModel.transform.GetComponentInChildren<MeshBase>();
            SimpleManualMeshData data = mesh.SerializeOut();
            meshTiledDecal.createFromSimpleMesh(data);
            meshBase.createFromSimpleMesh(data);
            Singleton<ValueCalculate>.Instance.GetValueFromSimple(data);
            makeUtil.InitColorMakeUtil(meshBase);
        }
        else
        {
            mDecalModel.SetActive(false);
            mDecalPreModel.SetActive(true);

            ProModelMaker proMesh = mLapeiPreModel.transform.GetComponentInChildren<ProModelMaker>();
            SimpleManualMeshData data = proMesh.SerializeOut();
            meshTiledDecal.createFromDefault();

            GameObject outerObject = mDecalPreModel.transform.Find("outer").gameObject;
            MeshBase mb = outerObject.GetComponent<MeshBase>();
            mb.createFromSimpleMesh(data);
            outerObject.transform.localScale = new Vector3(3.3f, 3.3f, 3.3f);
            Singleton<ValueCalculate>.Instance.GetValueFromSimple(data);
            makeUtil.InitColorMakeUtil(mb);
        }
        HideScrollPanel();
    }
}

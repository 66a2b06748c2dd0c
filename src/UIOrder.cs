/*
 * Runs the order screen: it picks a random order, shows its title and reference model, and scores
 * the player's piece every frame as shape stars plus colour stars on the star display. The shape
 * score compares the normalized floor-radius profiles of the player's mesh and the ordered mesh.
 * The colour score combines a glaze-match flag, kept current by a global glaze-change event, with
 * an entry-by-entry texture comparison against the player's colour maker. The reference image can
 * be dragged and is tweened back inside the screen edges on release, but not while a pinch is in
 * progress. Finishing pays gold from the displayed stars, records the result and picks the next
 * scene from tutorial progress.
 */
using DG.Tweening;
using qhEvent;
using qhInput;
using dorlaTor;
using qhUtil;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using qhConsts;

public class UIOrder :
  MonoBehaviour,
  IDragHandler, IPointerDownHandler, IEndDragHandler
{
  public RectTransform canvas;
  public RectTransform imgRect;
  public Button btnBack;
  public Button btnBurn;
  public Button btnDraw;
  public Button btnFinish;
  public Button btnSkip;
  public Text txtTitle;

  public GameObject imgHeader;
  public GameObject imgBackgroundBurn;

  public GameObject preOrderModel; // 주문 표시 요담
  public GameObject screenShotCamera;

  public GameObject meshOuter;
  public GameObject Model_ColorMakeUtil;
  public GameObject displayedMesh;
  public GameObject Stars;

  public Image imgBackground;
  public Sprite[] imgsForRandom;
  // For Star
  MeshMaker meshMaker;
  /// <summary>
  /// Colour maker on the displayed order model; ShowOrderModel uses it to load the ordered mesh
  /// data.
  /// </summary>
  ColorMakeUtil colorMaker;
  ColorMakeUtil lapeiColorMaker; //라페이에서 사용하는 컬러메이커
  /// <summary>
  /// Simple mesh data of the ordered piece; its floor radii are the reference profile in
  /// CompareModel.
  /// </summary>
  SimpleManualMeshData simpleMeshData;
  /// <summary>
  /// Ordered texture data: its glaze id drives the glaze match and its narrow textures feed
  /// CompareTexture. ShowOrderModel may replace it with a blank set.
  /// </summary>
  TexedManualMeshData texedMeshData;
  UIStarDisplay _uiStarDisplay;

  Order order;
  /// <summary>
  /// Difference between the image's anchored position and the pointer's canvas-local point at
  /// press, so the image keeps the same grab point while dragged.
  /// </summary>
  Vector2 offset = new Vector3();
  /// <summary>
  /// Screen size expressed in canvas units, used as the right-hand limit in OnEndDrag.
  /// </summary>
  Vector2 scaledResolution;

  #region 주문평가 관련
  /// <summary>
  /// Set by glaze-change events, and set true from the start for 'r' orders without colour.
  /// </summary>
  bool isGlazeColorMatched; //유약 색 체크
  bool isNarrowTextureMatched; //그리기 색 체크
  #endregion

  void Start()
  {

    StatisticsUtils.GLogEnterCourse(this);
    // Skip is offered only while tutorial progress is below 3; otherwise the back button is shown
    // instead.
    bool isIndexEnabled = (Singleton<CharInfo>.Instance.GetCurrentTutorial() < 3);
    btnSkip.gameObject.SetActive(isIndexEnabled);
    btnBack.gameObject.SetActive(!isIndexEnabled);

    //문의하러 오면 안내하기
    if (
        !Singleton<CharInfo>.Instance.EverEnteredQuest
        && Singleton<CharInfo>.Instance.GetFinishedOrderNum() == 0
        && Singleton<CharInfo>.Instance.IsTutorialEnd()
    )
    {
      msgBox.Show(
        string.Empty,
        LangManager.GetTextItem(267),
        new msgBox.ButtonArg[]
        {
          msgBox.ButtonArg.Ack()
        }
      );
      // Recording the visit keeps the guide message from showing again on later entries.
      Singleton<CharInfo>.Instance.MarkEnteredQuest();
    }
    // Computed only here, before any drag can end.
    scaledResolution = GetScaledCanvasResolution();
    btnFinish.onClick.AddListener(OnFinish);
    btnDraw.onClick.AddListener(OnDraw);
    btnSkip.onClick.AddListener(OnSkip);
    ApplyRandomOrderBackground();
    // The order must be chosen before the title and model setup below, which read its fields.
    GetRandomOrder();
    if (order.colorId != 0)
    {
      // colorId from the Order constructor lies in 53..64, so the colour name comes from text
      // items 156..167.
      txtTitle.text = LangManager.GetTextItem(209) + LangManager.GetTextItem(order.colorId + 103) + order.nameTitle;
    }
    else
    {
      txtTitle.text = LangManager.GetTextItem(209) + order.nameTitle;
    }
    // Both components must be fetched before ShowOrderModel, which uses colorMaker and fills the
    // mesh data that CompareModel reads.
    meshMaker = meshOuter.GetComponent<MeshMaker>();
    colorMaker = displayedMesh.GetComponent<ColorMakeUtil>();
    ShowOrderModel(order.namePath);
    // Assigned before the first Update, which uses it every frame.
    _uiStarDisplay = Stars.GetComponent<UIStarDisplay>();
    // Each subscription here has a matching unsubscribe in OnDestroy.
    GlobalEvent.subscribe<int>(ID.makeprocess_onglazecolorchange, OnGlazeColorChanged);
    GlobalEvent.subscribe<string>(ID.makeprocess_ongotoburn, OnBurn);
    GlobalEvent.subscribe<qhInput.ArgPinch>(ID.input_pinch_start, OnZoomingImgBegin);
    GlobalEvent.subscribe<qhInput.ArgPinch>(ID.input_pinch_end, OnZoomingImgEnd);
    _uiStarDisplay.DisplayStars(0);
  }

  void Update()
  {
    // Shape stars (0 to 8) plus colour stars (0 to 2) give 0 to 10 each frame; UIStarDisplay fires
    // its change event only when this total differs from the last one.
    _uiStarDisplay.DisplayStars(SimilarityToStar(CompareModel()) + CompareColor());
  }

  void OnDestroy()
  {
    GlobalEvent.unsubscribe<int>(ID.makeprocess_onglazecolorchange, OnGlazeColorChanged);
    GlobalEvent.unsubscribe<string>(ID.makeprocess_ongotoburn, OnBurn);
    GlobalEvent.unsubscribe<qhInput.ArgPinch>(ID.input_pinch_start, OnZoomingImgBegin);
    GlobalEvent.unsubscribe<qhInput.ArgPinch>(ID.input_pinch_end, OnZoomingImgEnd);
  }


  #region 주문 핸들링 
  public void OnPointerDown(PointerEventData eventData)
  {
    // While a pinch is active, a press doesn't reset the drag offset.
    if (isZoomingOrderImg)
      return;
    Vector2 localPoint = new Vector2();
    Vector2 position = eventData.position;
    bool success = RectTransformUtility.ScreenPointToLocalPointInRectangle(
        canvas,
        position,
        eventData.enterEventCamera,
        out localPoint);
    // Example: an image at (300, 200) pressed at local (320, 180) gives offset (-20, 20), so
    // moving the pointer to (400, 180) places the image at (380, 200).
    offset = imgRect.anchoredPosition - localPoint;
  }

  public void OnDrag(PointerEventData eventData)
  {
    if (isZoomingOrderImg)
      return;

    if (eventData.pointerEnter == null)
      return;

    // Drags move the image only while the pointer is over the object named ImageModel.
    if (eventData.pointerEnter.name.Equals("ImageModel"))
    {
      Vector2 position = eventData.position;
      Vector2 localPoint = new Vector2();
      bool success = RectTransformUtility.ScreenPointToLocalPointInRectangle(
        canvas,
        position,
        eventData.enterEventCamera,
        out localPoint);

      // If the point can't be mapped into the canvas plane, the image stays where it is.
      if (success)
      {
        imgRect.anchoredPosition = offset + localPoint;
      }
    }
  }

  public void OnEndDrag(PointerEventData eventData)
  {
    // Tweens the image back over one second when it ends left of x = 20 or more than 20 units past
    // the scaled width; vertically only the bottom edge is limited, to y = 20.
    if (imgRect.anchoredPosition.x < 20.0f)
    {
      imgRect.DOAnchorPos(new Vector2(20.0f, imgRect.anchoredPosition.y), 1.0f);
    }
    else if (imgRect.anchoredPosition.x > scaledResolution.x - 20.0f)
    {
      imgRect.DOAnchorPos(new Vector2(scaledResolution.x - 20.0f, imgRect.anchoredPosition.y), 1.0f);
    }

    if (imgRect.anchoredPosition.y < 20.0f)
    {
      imgRect.DOAnchorPos(new Vector2(imgRect.anchoredPosition.x, 20.0f), 1.0f);
    }
  }
  #endregion

  #region 주문 이미지 확대 버튼 핸들링
  /// <summary>
  /// True between pinch start and pinch end events; OnPointerDown and OnDrag ignore input while it
  /// is set.
  /// </summary>
  bool isZoomingOrderImg = false;

  public bool OnZoomingImgBegin(object sender, qhInput.ArgPinch t)
  {
    Debug.Log("begin");
    isZoomingOrderImg = true;
    return true;
  }

  public bool OnZoomingImgEnd(object sender, qhInput.ArgPinch t)
  {
    Debug.Log("end");
    isZoomingOrderImg = false;
    return true;
  }
  #endregion

  /// <summary>
  /// With no ordered texture data loaded, the event leaves the flag unchanged.
  /// </summary>
  bool OnGlazeColorChanged(object sender, int colorId)
  {
    if (texedMeshData != null)
    {
      if (texedMeshData.glazeColorID == colorId)
      {
        isGlazeColorMatched = true;
      }
      else
      {
        isGlazeColorMatched = false;
      }
    }
    return true;
  }

  bool CompareTexture()
  {
    // Entries are compared by index over the player's list, so the ordered list needs at least as
    // many entries; any differing colour, texture or alpha fails the match.
    TexedManualMeshData lapeiTexedManualMeshData = lapeiColorMaker.GetCurrentTexedData();
    TextureDrawData[] lapeiTextureList = lapeiTexedManualMeshData.narrowTextures;
    TextureDrawData[] orderedTextureList = texedMeshData.narrowTextures;
    for (int i = 0; i < lapeiTextureList.Length; i++)
    {
      TextureDrawData lapeiTexture = lapeiTextureList[i];
      TextureDrawData orderedTexture = orderedTextureList[i];
      if (
        (lapeiTexture.colorID != orderedTexture.colorID)
        || (lapeiTexture.textureID != orderedTexture.textureID)
       || (lapeiTexture.alpha != orderedTexture.alpha)
      )
      {
        return false;
      }
    }
    return true;
  }

  /// <summary>
  /// With no glaze required: a matched glaze gives 2, and an unmatched glaze gives 1, or 0 when the
  /// player's colour maker exists and its textures differ. With a glaze required: a match gives 2
  /// if textures also match and 1 otherwise, and no match gives 0.
  /// </summary>
  int CompareColor()
  {
    //유약 색 평가 포함안함
    if (order.hasColor == false)
    {
      //유약 색이 일치하지 않는경우
      if (isGlazeColorMatched == false)
      {
        //라페이가 존재할 경우
        if (lapeiColorMaker != null && !CompareTexture())
        {
          return 0;
        }
        //라페이가 없으면
        return 1;
      }
      return 2;
    }
    //유약 색 평가 포함
    else
    {
      //유약 색이 일치하는 경우
      if (order.hasColor && isGlazeColorMatched == true)
      {
        if (CompareTexture())
        {
          return 2;
        }
        return 1;
      }
    }
    return 0;
  }

  float CompareModel()
  {
    float result = 0.0f;

    // The loop runs over the player's radius count, so the ordered profile must have at least as
    // many floors.
    float[] originRadiuses = meshMaker.FloorRadius;
    float[] otherRadiuses = simpleMeshData.mFloorRadius;

    float[] originUnitVector;
    // Normalizing removes overall size, so only proportions count: a piece twice as wide with the
    // same profile scores 0.
    GetNormalized(originRadiuses, out originUnitVector);
    float[] otherUnitVector;
    GetNormalized(otherRadiuses, out otherUnitVector);

    for (int i = 0; i < originUnitVector.Length; i++)
    {
      result += Mathf.Pow(originUnitVector[i] - otherUnitVector[i], 2.0f);
    }

    // Root-mean-square difference scaled by 10000. Example: four floors whose unit vectors differ
    // by 0.01 in each entry give sqrt(0.0004 / 4) = 0.01, so 100, which SimilarityToStar rates 8.
    result /= originUnitVector.Length;
    result = Mathf.Sqrt(result);
    result *= 10000f;

    return result;
  }

  void GetNormalized(float[] vec, out float[] result)
  {
    // An all-zero vector gives size 0 and makes every entry NaN; NaN fails every comparison in
    // SimilarityToStar, which then returns 0.
    result = new float[vec.Length];

    float size = 0.0f;
    for (int i = 0; i < vec.Length; i++)
    {
      size += vec[i] * vec[i];
    }
    size = Mathf.Sqrt(size);
    for (int i = 0; i < vec.Length; i++)
    {
      result[i] = vec[i] / size;
    }
  }


  /// <summary>
  /// Lower values mean closer shapes: below 120 gives 8 stars, each higher band gives one fewer
  /// down to 2 below 390, and 390 or more gives 0.
  /// </summary>
  int SimilarityToStar(float similarity)
  {
    if (similarity < 120)
    {
      return 8;
    }
    if (similarity < 130)
    {
      return 7;
    }
    if (similarity < 150)
    {
      return 6;
    }
    if (similarity < 180)
    {
      return 5;
    }
    if (similarity < 200)
    {
      return 4;
    }
    if (similarity < 250)
    {
      return 3;
    }
    if (similarity < 390)
    {
      return 2;
    }
    if (similarity < 33)
    {
      return 1;
    }
    return 0;
  }

  void ShowOrderModel(string fileName)
  {
    // Both files share the order's path name, one under the simple-mesh folder and one under the
    // textured-mesh folder, and they fill simpleMeshData and texedMeshData.
    colorMaker.SerializeInFromRealPath("Assets/Orders/SimpleManualMesh/" + fileName + ".txt",
                                       "Assets/Orders/TexedManualMesh/" + fileName + ".txt",
                                      out simpleMeshData, out texedMeshData);
    //색안하는 주문일경우
    TexedManualMeshData newtexedManualMeshData = new TexedManualMeshData();

    // A blank texture set with one entry per floor and the order's glaze id, used only when the
    // path contains 'r'.
    newtexedManualMeshData.narrowTextures = new TextureDrawData[simpleMeshData.mFloorCnt];
    newtexedManualMeshData.glazeColorID = order.colorId;

    // For 'r' orders with colour, the blank set replaces the loaded textures both on the colour
    // maker and as the comparison target; without colour, the glaze counts as matched from the
    // start.
    if (fileName.Contains("r"))
    {
      if (order.hasColor == true)
      {
        colorMaker.ReSerializable(newtexedManualMeshData);
        texedMeshData = newtexedManualMeshData;
      }
      else if (order.hasColor == false)
      {
        isGlazeColorMatched = true;
      }
    }
  }

  void ApplyRandomOrderBackground()
  {
    // Integer Random.Range excludes its upper bound, so every sprite index can be picked; the
    // array must not be empty, or the lookup at index 0 throws.
    int indexOfImgForRandom = UnityEngine.Random.Range(0, imgsForRandom.Length);
    imgBackground.sprite = imgsForRandom[indexOfImgForRandom];
  }

  bool CanDrawAndBurn(object sender, int star)
  {
    if (star < 4)
    {
      SetInteractable(btnBurn, false, 0.7f);
      SetInteractable(btnDraw, false, 0.7f);
    }
    else
    {
      SetInteractable(btnBurn, true, 0.7f);
      SetInteractable(btnDraw, true, 0.7f);
    }
    return true;
  }

  /// <summary>
  /// Tints the button's Image white with the given alpha, independent of the interactable state.
  /// </summary>
  void SetInteractable(Button btn, bool interactable, float transparency)
  {
    btn.interactable = interactable;
    btn.gameObject.GetComponent<Image>().color = new Color(1, 1, 1, transparency);
  }

  #region 버튼
  void OnFinish()
  {
    UITutorial.EnteredFirstTutorial = false;
    // Assigned here as well as in OnDraw, so it is set however the player reached finish.
    lapeiColorMaker = Model_ColorMakeUtil.GetComponent<ColorMakeUtil>();
    TexedManualMeshData lapeiTexedManualMeshData = lapeiColorMaker.GetCurrentTexedData();
    // Example: 7 displayed stars pay 70 × 2 = 140 gold, doubled to 280 when the kiln change type
    // is not 0.
    int salaryMoney = StarToMoney(_uiStarDisplay.currentDisplayedStars) * 2;
    if (lapeiTexedManualMeshData.kilnChangeType != 0)
      salaryMoney *= 2;
    Singleton<CharInfo>.Instance.IncGold(salaryMoney);
    //주문을 완료하면 세이브 가능하게
    if (_uiStarDisplay.currentDisplayedStars >= 0)
    {
      string lapeiName = meshMaker.Name;
      // Drops the path's first character and parses the rest, so "r12" gives shape id 12; a
      // non-numeric remainder makes int.Parse throw.
      int order_shapeID = int.Parse(order.namePath.Substring(1));
      Singleton<CharInfo>.Instance.AddOrderModel(lapeiName);//비트맵
      Singleton<CharInfo>.Instance.AddOrderColorID(lapeiTexedManualMeshData.glazeColorID);

      Singleton<CharInfo>.Instance.AddOrderShapeID(order_shapeID);//비트맵에 대응하는 메쉬

      Singleton<CharInfo>.Instance.AddOrderStars(_uiStarDisplay.currentDisplayedStars);
      lapeiColorMaker.SerializeOut();
      // The PNG is taken from the screenshot camera's target texture and saved under
      // ModelShotPath, named after the player's mesh.
      ScreenShot.SaveRenderTextureToPNG(screenShotCamera.GetComponent<Camera>().targetTexture, Path.ModelShotPath, meshMaker.Name);
    }
    switch (Singleton<CharInfo>.Instance.GetCurrentTutorial())
    {
      case 1:
        StatisticsUtils.GLogFinishCourse1(this);
        break;
      case 2:
        StatisticsUtils.GLogFinishCourse2(this);
        break;
      default:
        break;
    }
    // In tutorial 2 the Ack path loads the Order scene for another order unless tutorial progress
    // reaches 3 or three orders are finished; the OK path below loads Index in every case.
    if (Singleton<CharInfo>.Instance.GetCurrentTutorial() == 2)
    {
      msgBox.Show(
        string.Empty,
        EndingString(salaryMoney.ToString()),
        new msgBox.ButtonArg[]
        {
          msgBox.ButtonArg.Ack(delegate()
          {
            Singleton<CharInfo>.Instance.ChangeSavedOrder(new Order(string.Empty, string.Empty, false));
            if (Singleton<CharInfo>.Instance.IsTutorialEnd() == false)
            {
              Singleton<CharInfo>.Instance.IncCurrentTutorialProgress();
              if (Singleton<CharInfo>.Instance.GetCurrentTutorial() == 3)
              {
                Misc.LoadScene("Index");
                return;
              }
            }
            else
            {
              Singleton<CharInfo>.Instance.IncFinishedOrderNum();
              if (Singleton<CharInfo>.Instance.GetFinishedOrderNum() >= 3)
              {
                Misc.LoadScene("Index");
                return;
              }
            }
            Misc.LoadScene("Order");
          })
        }
      );
    }
    else
    {
      msgBox.Show(
      string.Empty,
      EndingString(salaryMoney.ToString()),
      new msgBox.ButtonArg[]
      {
        msgBox.ButtonArg.OK(delegate()
        {
          Singleton<CharInfo>.Instance.ChangeSavedOrder(new Order(string.Empty, string.Empty, false));
          if (Singleton<CharInfo>.Instance.IsTutorialEnd() == false)
          {
            Singleton<CharInfo>.Instance.IncCurrentTutorialProgress();
            if (Singleton<CharInfo>.Instance.GetCurrentTutorial() == 3)
            {
              Misc.LoadScene("Index");
              return;
            }
          }
          else
          {
            Singleton<CharInfo>.Instance.IncFinishedOrderNum();
            if (Singleton<CharInfo>.Instance.GetFinishedOrderNum() >= 3)
            {
              Misc.LoadScene("Index");
              return;
            }
          }
          Misc.LoadScene("Index");
        })
      }
    );
    }
  }
  /// <summary>
  /// Progress 0 and a finished tutorial use text item 212, progress 1 uses 213 and progress 2 uses
  /// 234; any other in-tutorial value returns null.
  /// </summary>
  string EndingString(string money)
  {
    if (Singleton<CharInfo>.Instance.IsTutorialEnd() == false)
    {
      switch (Singleton<CharInfo>.Instance.GetCurrentTutorial())
      {
        case 0:
          {
            return string.Format(LangManager.GetTextItem(212), money);
          }
        case 1:
          {
            return string.Format(LangManager.GetTextItem(213), money);
          }
        case 2:
          {
            return string.Format(LangManager.GetTextItem(234), money);
          }
      }
    }
    else
    {
      return string.Format(LangManager.GetTextItem(212), money);
    }
    return null;
  }

  /// <summary>
  /// Below 6 stars pays 10, 6 to 9 stars pay 10 per star, and 10 or more pays 100.
  /// </summary>
  int StarToMoney(int star)
  {
    if (star < 6)
      return 10;
    switch (star)
    {
      case 6:
        return 60;
      case 7:
        return 70;
      case 8:
        return 80;
      case 9:
        return 90;
      default:
        break;
    }
    return 100;
  }
  void OnSkip()
  {
    msgBox.Show(
          LangManager.GetTextItem(335),
          LangManager.GetTextItem(336),
          new msgBox.ButtonArg[]
          {
          dorlaTor.msgBox.ButtonArg.Ack(delegate()
          {
          // Confirming advances tutorial progress by one step and returns to Index; Cancel leaves
          // the screen as it is.
          Singleton<CharInfo>.Instance.IncCurrentTutorialProgress();
          Misc.LoadScene("Index");
          }),
          msgBox.ButtonArg.Cancel()
          }
        );
  }

  void OnBack()
  {
    string title = LangManager.GetTextItem(130);
    string msg = LangManager.GetTextItem(132);
    msgBox.Show(title, msg,
      new msgBox.ButtonArg[]
      {
        msgBox.ButtonArg.OK(delegate() {
          Misc.LoadScene("Index");
        }),
        msgBox.ButtonArg.Cancel()
      });
  }

  void OnDraw()
  {
    // Fires the panel-state event, fetches the player's colour maker so CompareColor and
    // CompareTexture can use it, and resets the glaze to id 0, which OnGlazeColorChanged turns
    // into a match flag against the ordered glaze.
    GlobalEvent.fire(ID.makeprocess_changepanelstate, null, 0);
    lapeiColorMaker = Model_ColorMakeUtil.GetComponent<ColorMakeUtil>();
    GlobalEvent.fire(ID.makeprocess_onglazecolorchange, this, 0);
    preOrderModel.SetActive(false);
  }
  bool OnBurn(object obj, string s)
  {
    // Hides the order controls, reference image and preview model and shows the burn background;
    // nothing in this class shows them again.
    btnDraw.gameObject.SetActive(false);
    txtTitle.gameObject.SetActive(false);
    btnBurn.gameObject.SetActive(false);
    imgRect.gameObject.SetActive(false);
    imgHeader.SetActive(false);
    imgBackgroundBurn.SetActive(true);
    preOrderModel.SetActive(false);
    return true;
  }

  void GetRandomOrder()
  {
    order = Singleton<OrderInfo>.Instance.GetRandomOrder();
  }

  Vector2 GetScaledCanvasResolution()
  {
    CanvasScaler canvScaler = gameObject.GetComponent<CanvasScaler>();
    Vector2 referenceRes = canvScaler.referenceResolution;
    // Example: a 1920×1080 screen with a 1280×720 reference gives both ratios as 1.5 and a scaled
    // resolution of 1280×720.
    float widthRatio = Screen.width / referenceRes.x;
    float heightRatio = Screen.height / referenceRes.y;
    float min = 0.0f;
    if (widthRatio < heightRatio)
    {
      min = heightRatio;
    }
    else
    {
      if (heightRatio > widthRatio)
        min = widthRatio;
      else
        min = heightRatio;
    }
    return new Vector2(Screen.width / min, Screen.height / min);
  }
  #endregion
}

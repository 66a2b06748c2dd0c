/*
 * Builds and switches the selection panels of a model-making screen: body models, glaze colors,
 * narrow strip textures, gradient colors and main textures, each drawn as cells instantiated from
 * the one colorItem template. Panels are built lazily the first time ChangePanelShowState or the
 * model button asks for them, and a flag per build keeps each one to a single run. Most cells do
 * not act on their own; a click fires a GlobalEvent carrying a config entry index, and other
 * events come back in to unlock cells, tint strip icons and mark the chosen strip. Picking a
 * bought model replaces the preview model and sets up its ProModelMaker, while an unbought one
 * opens a purchase dialog first.
 */
using qhEvent;
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using dorlaTor;

public class ColorMakePanelControl : MonoBehaviour
{

	/// <summary>
	/// Texture turned into a sprite at runtime for the album cell that heads the main texture list.
	/// </summary>
	public Texture2D photoAlbumSprite;
	public GameObject colorContent;
    public GameObject mainTextureContent;
	public GameObject narrowTextureContent;
	public GameObject narrowColorContent;
	public GameObject modelContent;

	public GameObject colorPanel;
	public GameObject mainTexturePanel;
	public GameObject narrowTexturePanel;
    public GameObject preModelPanel;
	public GameObject lapeiUI;
    public GameObject backPanel;
    public GameObject lapeiModel;
    public GameObject preModel;
	public GameObject colorItem;


	public GameObject setModelButton;
	public GameObject bookButton;

	/// <summary>
	/// Preview instance under preModel; it is destroyed before a new one is made, so at most one
	/// exists at a time.
	/// </summary>
	private GameObject currentModel;

	/// <summary>
	/// Model cells indexed by CF_ModelShop entry index; slot 0 and slots whose icon sprite was
	/// missing stay null.
	/// </summary>
	private GameObject[] modelIcons;
    /// <summary>
    /// Cells of the glaze, narrow and main texture panels, indexed by CF_ModelTexture entry index
    /// and shared by all three builders, so UnlockTexturePanelItem can reach any of them by entry
    /// index.
    /// </summary>
    private GameObject[] textureIcons;
    /// <summary>
    /// Highlight images of narrow strip cells, indexed by entry index over the first 18 entries;
    /// slots of other entry types stay null.
    /// </summary>
    private GameObject[] textureBackImages;
    /// <summary>
    /// Strip icon images collected while building, so RefreshNarrowColor can tint them all
    /// together.
    /// </summary>
    private List<Image> iconImages;
    /// <summary>
    /// True while the model list is open; ShowModelPanel toggles it and SetModel clears it.
    /// </summary>
    private bool isModelButtonActive;
    private ProModelMaker maker;

    private string model_icon_dir = "Assets/Models/makeprocess/";
    private string icon_path_dir = "Assets/UI/makeprocess/";
    private string icon_back_path_dir = "Assets/UI/makeprocess/icon_stripe_back/";
    private string icon_type_name = ".png";
    /// <summary>
    /// Sprites of type 3 entries in config order; the glaze and gradient builders read it with
    /// their own counters, so InitColorIcons has to run before either of them.
    /// </summary>
    private List<Sprite> colorIconList;
    private bool hasColorIconsInit;
    private bool hasModelPanelInit;
    private bool hasGlazeColorPanelInit;
    private bool hasNarrowTexturePanelInit;
    /// <summary>
    /// Normal scale of the model button; bigVec is its enlarged scale.
    /// </summary>
    private Vector3 oneVec = new Vector3(1, 1, 1);
    private Vector3 bigVec = new Vector3(1.3f, 1.3f, 1.3f);

    private SpriteAtlas iconAtlas;

	void Start()
	{
		// Each subscription made here is removed in OnDestroy with the same handler.
		GlobalEvent.subscribe<Color>(ID.makeprocess_getnarrowcolor, RefreshNarrowColor);
		GlobalEvent.subscribe<int>(ID.makeprocess_showchoosedback, ShowChoosedBack);
		GlobalEvent.subscribe<int>(ID.makeprocess_unlocktexture, UnlockTexturePanelItem);
		GlobalEvent.subscribe<int>(ID.makeprocess_changepanelstate, ChangePanelShowState);

        if (setModelButton != null)
        {
            setModelButton.GetComponent<Button>().onClick.AddListener(ShowModelPanel);
        }
		if (bookButton != null)
		{
			bookButton.GetComponent<Button>().onClick.AddListener(ShowBook);
		}
        // The atlas has to be loaded before any Init method runs, since every cell icon is read
        // from it.
        iconAtlas = Resources.Load<SpriteAtlas>("icon_atlas");
        iconImages = new List<Image>();
    }

    private void OnDestroy()
	{
		GlobalEvent.unsubscribe<Color>(ID.makeprocess_getnarrowcolor, RefreshNarrowColor);
		GlobalEvent.unsubscribe<int>(ID.makeprocess_showchoosedback, ShowChoosedBack);
		GlobalEvent.unsubscribe<int>(ID.makeprocess_unlocktexture, UnlockTexturePanelItem);
		GlobalEvent.unsubscribe<int>(ID.makeprocess_changepanelstate, ChangePanelShowState);
    }

	public void InitColorIcons()
	{
		// The list is rebuilt from scratch on each call; ChangePanelShowState guards the call so
		// it runs once.
		colorIconList = new List<Sprite>();
		List<CF_ModelTexture_DataEntry> item = CF_ModelTexture.Instance.Entries;
		for (int i = 0; i < item.Count; i++)
		{
            if (item[i].type != 3)
                continue;
            Sprite sprite = iconAtlas.GetSprite(item[i].icon_path);
			colorIconList.Add(sprite);
		}
	}
    //初始化中间主色界面
    private void InitGlazeColorPanel()
    {
        float width = Camera.main.pixelWidth;
        float height = Camera.main.pixelHeight;
        List<CF_ModelTexture_DataEntry> item = CF_ModelTexture.Instance.Entries;

        // The shared array is created by whichever builder runs first and sized to the whole
        // config, so any entry index fits.
        if (textureIcons == null)
        {
            textureIcons = new GameObject[item.Count];
        }

        // idx counts only type 3 entries, so it stays aligned with colorIconList, which
        // InitColorIcons fills in the same order. For example, if entries 0 and 2 are the only
        // type 3 entries, entry 2 gets colorIconList[1].
        int idx = 0;
        for (int i = 0; i < item.Count; i++)
        {
            if (item [i].type != 3)
                continue;
            
            GameObject maskPanel = GameObject.Instantiate(colorItem);
            GameObject colorText = maskPanel.transform.Find("Text").gameObject;
            GameObject colorButton = maskPanel.transform.Find("Button").gameObject;
            GameObject colorImage = maskPanel.transform.Find("Image").gameObject;

            colorImage.SetActive(false);
            // Copy of the loop variable, so each listener fires its own entry index rather than
            // the value i has after the loop.
            int j = i;
            colorButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                GlobalEvent.fire<int>(ID.makeprocess_glazecolor_onclick, null, j);
            });
            colorButton.GetComponent<Image>().sprite = colorIconList[idx];
            Text text = colorText.GetComponent<Text>();
            text.text = LangManager.GetTextItem(item [i].string_id);
            textureIcons [i] = maskPanel;

            maskPanel.transform.SetParent(colorContent.transform);

            // Cell size is reset on every pass; the result is the same each time because it
            // depends only on screen height.
            FitCellSizeByCamera(colorContent, 0);
            idx++;
        }
    }

    //初始化窄条图片界面
    private void InitNarrowTexturePanel()
    {
        List<CF_ModelTexture_DataEntry> item = CF_ModelTexture.Instance.Entries;
        if (textureIcons == null)
        {
            textureIcons = new GameObject[item.Count];
        }
        // Only the first 18 config entries are scanned, so strip textures past them get no cell;
        // the config needs at least 18 entries.
        textureBackImages = new GameObject[18];
        for (int i = 0; i < 18; i++)
        {
            // A type 1 entry with no icon path ends the scan, and later entries are not examined.
            if (item [i].type == 1 && item [i].icon_path == null)
                break;
            if (item [i].type != 1)
                continue;
            GameObject maskPanel = GameObject.Instantiate(colorItem);
            GameObject colorText = maskPanel.transform.Find("Text").gameObject;
            colorText.SetActive(false);
            GameObject colorButton = maskPanel.transform.Find("Button").gameObject;
            // Stored at the entry's own index, so ShowChoosedBack can match it against the index
            // fired by the click.
            textureBackImages[i] = maskPanel.transform.Find("BackImage").gameObject;
            Image colorButtonImage = colorButton.GetComponent<Image>();
            // The button shows the "_back" variant of the icon, while the icon itself is drawn
            // above it in the Image child.
            Sprite backButtonSprite = iconAtlas.GetSprite(item[i].icon_path + "_back");
            colorButtonImage.sprite = backButtonSprite;
            int j = i;
            GameObject colorImage = maskPanel.transform.Find("Image").gameObject;
            colorImage.SetActive(true);
            Sprite iconSprite= iconAtlas.GetSprite(item[i].icon_path);
            Image image = colorImage.GetComponent<Image>();
            image.sprite = iconSprite;
            // Default tint, kept until a makeprocess_getnarrowcolor event sets another color.
            image.color = new Color(130f / 255, 190f / 255, 190f / 255);
            iconImages.Add(image);
            textureIcons [i] = maskPanel;
            colorButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                GlobalEvent.fire<int>(ID.makeprocess_narrowtexture_onclick, null, j);
            });

            maskPanel.transform.SetParent(narrowTextureContent.transform);
            FitCellSizeByCamera(narrowTextureContent, 0);
        }
    }

    //初始化图片列表界面
    private void InitBigTexturePanel()
    {
        List<CF_ModelTexture_DataEntry> item = CF_ModelTexture.Instance.Entries;
        if (textureIcons == null)
        {
            textureIcons = new GameObject[item.Count];
        }
        // The album cell is parented first, so it sits ahead of every texture cell in the grid.
        GameObject albumPanel = GameObject.Instantiate(colorItem);
        GameObject albumText = albumPanel.transform.Find("Text").gameObject;
        GameObject albumButton = albumPanel.transform.Find("Button").gameObject;
        albumText.GetComponent<Text>().text = LangManager.GetTextItem(135);
        Sprite sprite = Sprite.Create(photoAlbumSprite, new Rect(0, 0, photoAlbumSprite.width, photoAlbumSprite.height), new Vector2(0.5f, 0.5f));
        albumButton.GetComponent<Image>().sprite = sprite;
        albumButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            OpenAlbum();
        });
        albumPanel.transform.SetParent(mainTextureContent.transform);

        for (int i = 0; i < item.Count; i++)
        {
            // A type 2 entry with an empty icon path ends the list; type 2 entries with an empty
            // res_name are skipped, but scanning goes on.
            if (item[i].type == 2 && item[i].icon_path == string.Empty)
            {
                break;
            }
            if (item[i].type != 2 || item[i].res_name == string.Empty)
                continue;
            GameObject maskPanel = GameObject.Instantiate(colorItem);
            GameObject colorText = maskPanel.transform.Find("Text").gameObject;
            colorText.SetActive(false);

            GameObject colorButton = maskPanel.transform.Find("Button").gameObject;
            int j = i;
            colorButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                GlobalEvent.fire<int>(ID.makeprocess_maintexture_onclick, null, j);
            });

            GameObject colorImage = maskPanel.transform.Find("Image").gameObject;

            Sprite iconSprite = iconAtlas.GetSprite(item[i].icon_path);
            Image image = colorButton.GetComponent<Image>();
            image.sprite = iconSprite;
            textureIcons [i] = maskPanel;
            maskPanel.transform.SetParent(mainTextureContent.transform);

            FitCellSizeByCamera(mainTextureContent, 0);
        }
    }
    //初始化主界面渐变色板
    private void InitTextureColorPanel()
    {
        List<CF_ModelTexture_DataEntry> item = CF_ModelTexture.Instance.Entries;
        // Same idx pairing with colorIconList as in InitGlazeColorPanel.
        int idx = 0;
        for (int i = 0; i < item.Count; i++)
        {
            if (item [i].type != 3)
                continue;
            GameObject maskPanel = GameObject.Instantiate(colorItem);
            GameObject colorText = maskPanel.transform.Find("Text").gameObject;
            GameObject colorButton = maskPanel.transform.Find("Button").gameObject;
            GameObject colorImage = maskPanel.transform.Find("Image").gameObject;
            int j = i;

            colorButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                // Unlike the other panels, this fires the entry's atlas_index rather than its
                // position in the config list; item is read at click time.
                GlobalEvent.fire<int>(ID.makeprocess_narrowcolor_onclick, null, item[j].atlas_index);
            });

            colorText.SetActive(false);
            colorButton.GetComponent<Image>().sprite = colorIconList[idx];
            // Gradient cells show only the button sprite, with the text and image children hidden.
            colorImage.SetActive(false);

            maskPanel.transform.SetParent(narrowColorContent.transform);

            FitCellSizeByCamera(narrowColorContent, 0);
            idx++;
        }
    }
    //初始化模型界面
    private void InitModelPanel()
    {
        List<CF_ModelShop_DataEntry> item = CF_ModelShop.Instance.Entries;
        List<int> modelIds = CharInfo.Instance.BoughtModelId;
        modelIcons = new GameObject[item.Count];
        // Counting starts at 1, so entry 0 never gets a cell.
        for (int i = 1; i < item.Count; i++)
        {
            GameObject maskPanel = GameObject.Instantiate(colorItem);
            GameObject colorText = maskPanel.transform.Find("Text").gameObject;
            GameObject colorButton = maskPanel.transform.Find("Button").gameObject;
            GameObject colorImage = maskPanel.transform.Find("Image").gameObject;
            int j = i;
            colorButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                SetModel(j);
            });
            Text colorTextCom = colorText.GetComponent<Text>();
            colorTextCom.text = LangManager.GetTextItem(item[i].string_id);

            // Priced, unbought models get red text; free models are recorded as bought at once, so
            // SetModel accepts them without a dialog.
            if (item [i].unlock_price > 0 && !CharInfo.Instance.IsModelBought(j))
            {
                colorTextCom.color = Color.red;
            } else if (item [i].unlock_price == 0 && !CharInfo.Instance.IsModelBought(j))
            {
                CharInfo.Instance.MarkModelBought(j);
            }

            Sprite colorSprite = iconAtlas.GetSprite(item [i].icon_res_name);
            // Cells with no atlas sprite are destroyed and left out of modelIcons.
            if (colorSprite == null)
            {
                GameObject.Destroy(maskPanel);
            } else
            {
                colorButton.GetComponent<Image>().sprite = colorSprite;
                modelIcons [i] = maskPanel;
                maskPanel.transform.SetParent(modelContent.transform);
                FitCellSizeByCamera(modelContent, 0);
            }

        }
    }

	/// <summary>
	/// 设置身体模型
	/// </summary>
	/// <param name="modelID">Model I.</param>
	private void SetModel(int modelID)
	{
		CF_ModelShop_DataEntry info = CF_ModelShop.Instance.getItemByIdx(modelID);
		// For an unbought model, the price dialog opens and the preview is left unchanged; the
		// model loads only on a later click, once it has been bought.
		if (!CharInfo.Instance.IsModelBought(modelID))
		{
            string title = LangManager.GetTextItem(127);
            string msg = LangManager.GetTextItem(134) + "\n" + LangManager.GetTextItem(211) + ": " + info.unlock_price + " " + LangManager.GetTextItem(111);
            string failed = LangManager.GetTextItem(129);
            msgBox.Show(title, msg,
                new msgBox.ButtonArg[]{ 
                        msgBox.ButtonArg.OK(delegate() {
                            // IncGold with the negated price withdraws it; when it returns false
                            // nothing is marked and a failure message shows instead.
                            if(CharInfo.Instance.IncGold(-info.unlock_price))
                            {
                                CharInfo.Instance.MarkModelBought(modelID);
                                // Sets the cell's name text back to black so it no longer reads as
                                // locked.
                                UnlockModelPanelItem(null, modelID);
                            }
                            else
                            {
                                msgBox.Show(title, failed,
                                    new msgBox.ButtonArg[]{ 
                                        msgBox.ButtonArg.OK(null),
                                    });
                            }
                        }),
                        msgBox.ButtonArg.Cancel(),
                });
			return;
		}
        // Switches from lapeiModel to the preview root before the new model is added.
        lapeiModel.SetActive(false);
        preModel.SetActive(true);

		if (currentModel != null)
		{
			GameObject.Destroy(currentModel);
		}
		GameObject model = Singleton<AssetMgr>.Instance.LoadAsset<GameObject>(info.res_name);
		currentModel = GameObject.Instantiate(model);
		// Passing false keeps local values, so the model takes preModel's frame before its scale
		// is set to 0.3.
		currentModel.transform.SetParent(preModel.transform, false);
		preModelPanel.SetActive(false);
		backPanel.SetActive(true);
		isModelButtonActive = false;
		currentModel.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
		maker = currentModel.GetComponentInChildren<ProModelMaker>();
		// The name is built from the current local time down to the second, so models started in
		// different seconds get different names.
		maker.Name = "mesh_" + System.DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss");
		maker.modelID = info.ID;
		maker.FloorHeight = info.high;
        // Floor count is fixed here, while floor height comes from the config entry.
        maker.FloorCnt = 24;
	}
    /// <summary>
    /// 显示模型界面
    /// </summary>
    private void ShowModelPanel()
    {
        // The first open builds the model list.
        if (!hasModelPanelInit)
        {
            InitModelPanel();
            hasModelPanelInit = true;
        }
        // Closing the list restores backPanel and the normal button scale; opening it hides
        // backPanel.
        if (isModelButtonActive)
        {
            preModelPanel.SetActive(false);
            isModelButtonActive = false;
            setModelButton.transform.localScale = oneVec;
            backPanel.SetActive(true);
        } else
        {
            preModelPanel.SetActive(true);
            isModelButtonActive = true;
            backPanel.SetActive(false);
        }
    }
    //显示图书界面
	private void ShowBook()
	{
		// Fires with a null sender and payload, then closes the model list.
		GlobalEvent.fire<object>(ID.makeprocess_showbook, null, null);
		preModelPanel.SetActive(false);
	}
    /// <summary>
    /// 修改设置按钮的状态
    /// </summary>
    /// <param name="isModelButtonActive"></param>
    private void ChangePanelState(bool isModelButtonActive)
    {

        // With false, the list and backPanel are shown at normal button scale; with true, both are
        // hidden and the button is enlarged.
        preModelPanel.SetActive(!isModelButtonActive);
        isModelButtonActive = !isModelButtonActive;
        setModelButton.transform.localScale = isModelButtonActive ? oneVec : bigVec;
        backPanel.SetActive(isModelButtonActive);
    }
    /// <summary>
    /// 解锁模型面板item
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="index"></param>
    /// <returns></returns>
    private bool UnlockModelPanelItem(object sender, int index)
	{
        // The model list has not been built yet, so there is no cell to update.
        if (modelIcons == null)
        {
            return false;
        }
        // index has to be an entry that got a cell, because slot 0 and skipped entries hold null.
        GameObject icon = modelIcons[index];
		GameObject text = icon.transform.Find("Text").gameObject;
		GameObject image = icon.transform.Find("Image").gameObject;
		CF_ModelShop_DataEntry item = CF_ModelShop.Instance.getItemByIdx(index);
        text.GetComponent<Text>().text = LangManager.GetTextItem(item.string_id);
		text.GetComponent<Text>().color = Color.black;
        return true;
	}
    /// <summary>
    /// 解锁颜色面板item
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="index"></param>
    /// <returns></returns>
    private bool UnlockTexturePanelItem(object sender, int index)
	{
        // Nothing to show until the panel holding this entry has been built; true keeps this
        // handler subscribed, since GlobalEvent drops a handler that returns false.
        if (textureIcons == null || textureIcons[index] == null)
        {
            return true;
        }
        GameObject icon = textureIcons[index];
		GameObject text = icon.transform.Find("Text").gameObject;
		GameObject image = icon.transform.Find("Image").gameObject;
		CF_ModelTexture_DataEntry item = CF_ModelTexture.Instance.getItemByIdx(index);
        // Type 3 glaze cells show their localized name in black; other cells hide their text
        // child.
        if (item.type == 3)
        {
            text.GetComponent<Text>().text = LangManager.GetTextItem(item.string_id);
            text.GetComponent<Text>().color = Color.black;
        } else
        {
            text.SetActive(false);
        }

        return true;
	}

    private void FitCellSizeByCamera(GameObject content, int spaceX)
    {
        // Both lookups expect a GridLayoutGroup on content; spacing is horizontal only.
        content.GetComponent<GridLayoutGroup>().cellSize = GetScrollCellSize();
        content.GetComponent<GridLayoutGroup>().spacing = new Vector2(spaceX, 0);
    }

    public static Vector2 GetScrollCellSize()
    {
        // Square cells one tenth of the screen height; for example, 1080 pixels gives 108 by 108.
        float h = 0.1f * Camera.main.pixelHeight;
        return new Vector2(h, h);
    }

    // 打开相册
    public void OpenAlbum()
    {
        // Hands the request to the native plugin; no result comes back through this method.
        PluginInterface.SendMessageToPlugin(unity_event.UNITY_GET_PHOTO_ALBUM, string.Empty, string.Empty);
    }

    private bool RefreshNarrowColor(object sender, Color color)
    {
        // Only the strip icons collected in InitNarrowTexturePanel are tinted, and the list is
        // empty before that panel is built.
        for (int i = 0; i < iconImages.Count; i++)
        {
            iconImages [i].color = color;
        }
        return true;
    }

    public bool ShowChoosedBack(object sender, int index)
    {
        // The strip panel has not been built yet, so false is returned and nothing changes.
        if (textureBackImages == null)
        {
            return false;
        }

        // Exactly the back image whose entry index equals index is shown and the others are
        // hidden; an index that matches no cell hides them all.
        for(int i = 0 ;i< textureBackImages.Length;i++) 
        {
            if (textureBackImages[i] == null)
            {
                continue;
            }
            if (index == i)
            {
                textureBackImages[i].SetActive(true);
            }
            else
            {
                textureBackImages[i].SetActive(false);
            }
        }
        return true;
    }

    /// <summary>
    /// 修改面板的显示状态
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="index"></param>
    /// <returns></returns>
    private bool ChangePanelShowState(object sender, int index)
    {
        //颜色面板
        if(index == 2)
        {
            // Panel 2 needs the color sprites before the glaze cells can take them.
            if (!hasColorIconsInit)
            {
                InitColorIcons();
                hasColorIconsInit = true;
            }
            if (!hasGlazeColorPanelInit)
            {
                InitGlazeColorPanel();
                hasGlazeColorPanelInit = true;
            }
        }
        //图片界面
        if (index == 3)
        {
            // The strip, gradient and main texture panels are all built together the first time
            // panel 3 is shown; showing panel 4 adds no content of its own.
            if (!hasColorIconsInit)
            {
                InitColorIcons();
                hasColorIconsInit = true;
            }
            if (!hasNarrowTexturePanelInit)
            {
                InitNarrowTexturePanel();
                InitTextureColorPanel();
                InitBigTexturePanel();
                hasNarrowTexturePanelInit = true;
            }
        }
        // Exactly one of panels 1 to 4, or backPanel for 0, becomes active; any other index hides
        // all five.
        preModelPanel.SetActive(index == 1);
        colorPanel.SetActive(index == 2);
        narrowTexturePanel.SetActive(index == 3);
        mainTexturePanel.SetActive(index == 4);
        backPanel.SetActive(index == 0);

        return true;
    }
}

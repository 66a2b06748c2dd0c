/*
 * Builds every config table on Awake, and each table loads one named file from the config path:
 * .json files for the text and layer-scale tables, .csv files for the rest. OnDestroy clears the
 * static Instance reference of each table's generic base type and drops the component's own
 * references, so those statics no longer reach the tables once the component is gone.
 */
using UnityEngine;

public class ConfigManager : MonoBehaviour {

    private CF_ModelShop mModelShop;

    private CF_ModelColor mModelColor;

    private CF_ModelTexture mModelTexture;

    private CF_Language_Text mLanguageText;

    private CF_Language_Image mLanguageImage;

    private CF_Language_Sfx mLanguageSfx;

    private CF_ModelLayerScale mModelLayerScale;

    private CF_ModelShapeLink mModelShapeLink;

    private CF_ModelHyperLink mModelHyperLink;

    void Awake()
    {
        Debug.Log("<color=green>[unity]: CSVManager Awake</color>");
        
        mModelShop = new CF_ModelShop();
        mModelColor = new CF_ModelColor();
        mModelTexture = new CF_ModelTexture();
        mLanguageText = new CF_Language_Text();
        mLanguageImage = new CF_Language_Image();
        mLanguageSfx = new CF_Language_Sfx();
        mModelLayerScale = new CF_ModelLayerScale();
        mModelShapeLink = new CF_ModelShapeLink();
        mModelHyperLink = new CF_ModelHyperLink();
        
        // Tables load in this order, so a file that fails to load throws here and leaves the
        // tables after it unloaded.
        mModelShop.Load("model_shop.csv");
        mModelColor.Load("color.csv");
        mModelTexture.Load("model_texture.csv");
        mLanguageText.Load("language_text.json");
        mLanguageImage.Load("language_image.csv");
        mLanguageSfx.Load("language_sfx.csv");
        mModelLayerScale.Load("model_layer_scale.json");
        mModelShapeLink.Load("model_shape.csv");
        mModelHyperLink.Load("model_hyperlink.csv");
    }

    void OnDestroy()
    {
        CF_INT_Base<CF_ModelShop_DataEntry>.Instance = null;
        CF_INT_Base<CF_ModelColor_DataEntry>.Instance = null;
        CF_INT_Base<CF_ModelTexture_DataEntry>.Instance = null;
        CF_Language_Text.Instance = null;
        CF_INT_Base<CF_LanguageImage_DataEntry>.Instance = null;
        CF_INT_Base<CF_LanguageSfx_DataEntry>.Instance = null;
        JS_INT_Base<CF_ModelLayerScale_DataEntry>.Instance = null;
        CF_INT_Base<CF_ModelShpae_DataEntry>.Instance = null;
        CF_INT_Base<CF_ModelHyperLink_DataEntry>.Instance = null;
        
        mModelShop = null;
        mModelColor = null;
        mModelTexture = null;
        mLanguageText = null;
        mLanguageImage = null;
        mLanguageSfx = null;
        mModelLayerScale = null;
        mModelShapeLink = null;
        mModelHyperLink = null;
    }
}

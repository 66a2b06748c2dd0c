/*
 * Paints a pottery model by driving shader properties on this object's own material. It sets a
 * glaze background, a main picture that can be moved and scaled, per-floor narrow stripe decals
 * whose colours are sampled from an atlas, and kiln colour-change layers. Each edit is mirrored
 * into the live record currentTexedData, and a copy of that record is pushed onto a five-entry
 * undo list before most edits. ReSerializable rebuilds the whole look from a record, starting from
 * RevertModel. The load methods build a mesh maker from saved mesh data, rebind through
 * InitColorMakeUtil, and then replay the saved texture record.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class ColorMakeUtil : MonoBehaviour
{
    // 裁切图最大宽高
    const float WIDTH_MAX = 1024f;
    const float HEIGHT_MAX = 1024f;

    /// <summary>
    /// Supplies FloorCnt, whichFloor and isValidFloor for floor lookups. It is replaced whenever
    /// InitColorMakeUtil runs after a model load.
    /// </summary>
    public MeshBase meshMaker;
	/// <summary>
	/// Receives per-floor UV2 rects and colours. Its mFloorMergeCnt groups floors, so every stripe
	/// write lands on the first floor of a group.
	/// </summary>
	public MeshTiledDecal meshDecal;                                                                                      //四方连续贴花

    Material mainMaterial;                                                                                              // 主要贴图
    /// <summary>
    /// Rects parsed from the text resource, in file line order. The list is indexed by narrowIndex,
    /// which comes from an entry's atlas_index.
    /// </summary>
    List<TextureData> textureList;                                                                                      //窄贴图图集
	/// <summary>
	/// Sprites loaded in InitDefaultTexture. Only their rects are used, as the places where
	/// GetTextureColor samples a colour.
	/// </summary>
	Sprite[] narrowTextures;                                                                                            //备用窄贴图？
    string narrow_texture_path = "texture_test_with_alpha";
    string picture_path_dir = "Assets/UI/makeprocess/";                                                                 //贴图资源目录
    string picture_type_name = ".png";                                                                                  //贴图后缀类型
    string narrow_texture_path_txt = "texture_test_with_alpha_txt";

    //-----------[数据储存备份] 贴图+模型(只支持单施釉)
    List<TexedManualMeshData> meshHistory;                                                                              //贴图和模型数据
    /// <summary>
    /// Live texture record that every edit writes into. It is swapped out by undo, by a covering
    /// glaze click and by ResetTexHistory; narrowTextures is indexed by floor.
    /// </summary>
    TexedManualMeshData currentTexedData = new TexedManualMeshData();

    //默认贴图列表
    public Texture defaultBackTexture;                                                                                  //默认窑变坯
    public Texture defaultBigTexture;                                                                                   //默认主贴图
    public Texture defaultNarrowTexture;                                                                                //默认窄贴图
    public Texture defaultWhiteTexture;                                                                                 //纯白贴图
    public Texture defaultTransparentTexture;                                                                           //全透明贴图
    public Texture burnedBackTexture;                                                                                   //釉烧坯，黑色
    public Texture2D defaultNarrowTexture2D;                                                                            //窄贴图
    /// <summary>
    /// Selected stripe type. Index 12 is handled specially: its alpha is built up over repeated
    /// paints and it blends with neighbouring floors.
    /// </summary>
    int narrowIndex = 0;                                                                                                //窄贴图索引

    //主贴图位移
    Vector2 bigTextureOffset = new Vector2(0, 0);
    /// <summary>
    /// Kept between 0.3 and 2 by ScaleBigTexture. It also scales the offset limits in
    /// MoveBigTexture.
    /// </summary>
    float bigTextureScale = 1;

    /// <summary>
    /// Index into the narrowTextures sprites. It picks the stripe colour and is stored as the main
    /// picture's colour.
    /// </summary>
    int colorIndex = 4;                                                                                                 //颜色贴图索引

    public GameObject mOuter;                                                                                            //陶器外部模型
    public GameObject mInner;                                                                                            //陶器内部模型
    //--------------------------------------------UV记录统计
    private float mAlphaGrad = 0.1f;

    /// <summary>
    /// When assigned, this camera renders into a 256x256 temporary texture that Start shows on
    /// mOuter's material.
    /// </summary>
    public Camera mRTCamera;
    RenderTexture renderTexture;
    /// <summary>
    /// Awake must run before any other call. The atlas rects, the colour sprites and the material
    /// instance are needed by every painting method.
    /// </summary>
    private void Awake()
    {
        // Resources.Load returns null for a missing asset, and t.text would then throw, so the
        // text asset must exist.
        textureList = ReadTextureSheetFile(narrow_texture_path_txt);
        InitDefaultTexture();
        // Reading .material gives this renderer its own material instance, so the edits do not
        // change the shared asset.
        mainMaterial= GetComponent<MeshRenderer>().material;
        meshHistory = new List<TexedManualMeshData>();                                                                  //陶土历史数据
    }


    void Start()
    {
        //屏幕离屏渲染初始化
        if (mRTCamera != null)
        {
            // A temporary render texture, returned to the pool in OnDestroy.
            renderTexture = RenderTexture.GetTemporary(256, 256);
            mRTCamera.targetTexture = renderTexture;
            if (mOuter == null)
            {
                Debug.LogError("Error: ColorMakeUtil has no outer");
            }
            else
            {
                mOuter.GetComponent<MeshRenderer>().material.mainTexture = renderTexture;
            }
        }
        //每次捏新模型后(reverseModel) 窄贴图
        if (meshMaker != null && currentTexedData.narrowTextures == null)
        {
            currentTexedData.narrowTextures = new TextureDrawData[meshMaker.FloorCnt];
        }
    }  

    /// <summary>
    /// Rebinds to a newly built mesh and sizes a fresh stripe array to its FloorCnt. RevertModel
    /// then clears the material and decal to defaults; the rest of the record is kept.
    /// </summary>
    public void InitColorMakeUtil(MeshBase meshBase)                                                                    //重新生成模型
    {
        meshMaker = meshBase;
        currentTexedData.narrowTextures = new TextureDrawData[meshMaker.FloorCnt];
        RevertModel();
    }
    void Update()
    {

    }

    private void OnDestroy()
    {
        if (renderTexture != null)
        {
            // Temporary textures must be released through ReleaseTemporary to go back to the pool.
            RenderTexture.ReleaseTemporary(renderTexture);
        }
    }


    /// <summary>
    /// The id is looked up with getItemByIdx, not by ID. Entry 53 only swaps the glaze and keeps
    /// the stripes and main picture. Any other entry clears the model, snapshots, replaces the
    /// record with a covering one, and then applies the glaze.
    /// </summary>
    public void OnGlazeColorClick(int id)                                                                                //施釉按钮点击(这个id不是索引)
    {
        CF_ModelTexture_DataEntry entry = CF_ModelTexture.Instance.getItemByIdx(id);
        CF_ModelColor_DataEntry item= CF_ModelColor.Instance.getItem(entry.color_id);
        if(entry.ID==53)                                                                                                //无色情况
        {
            SetGlazeColor(item.res_name);
            // Snapshot taken before the record changes, so undo returns to the look before this
            // click.
            AddTexHistory();
            UpdateTexMeshData(entry, false);
        }
        else
        {
            // RevertModel sets the default _BackTex, so it must run before SetGlazeColor, not
            // after it.
            RevertModel();
            AddTexHistory();
            UpdateTexMeshData(entry, true);
            SetGlazeColor(item.res_name);
        }

        // Listeners receive the table ID of the entry, not the click index.
        qhEvent.GlobalEvent.fire<int>(qhEvent.ID.makeprocess_onglazecolorchange, this, entry.ID);                                                           //窄贴图启用烧制类型
    }


    #region 主贴图施釉
    /// <summary>
    /// A null or empty path gives the black burned background, and "default" gives the default
    /// background. Any other name is loaded from the picture folder with the .png suffix added; if
    /// that load fails, the previous _BackTex stays in place.
    /// </summary>
    void SetGlazeColor(string path)                                                                                     // 设置釉烧 ,烧制颜色，默认前一次贴图，前面贴背后贴
    {

        if (path == string.Empty || path == null)
        {
            mainMaterial.SetTexture("_BackTex", burnedBackTexture);                                                     // 无釉烧状态
            return;
        }
        if (path == "default")
        {
            mainMaterial.SetTexture("_BackTex", defaultBackTexture);                                                    // 默认状态
            return;
        }
        Texture t = Singleton<AssetMgr>.Instance.LoadAsset<Texture>(picture_path_dir + path + picture_type_name);                                        // 通过路径取得设置的釉烧资源
        if (t == null) return;
        mainMaterial.SetTexture("_BackTex", t);                                                                         // 设置
    }

    /// <summary>
    /// The picture is applied before AddTexHistory, but the snapshot still holds the old record
    /// because UpdateTexMeshData only writes to it afterwards.
    /// </summary>
    public void SetMainTexture(CF_ModelTexture_DataEntry entry)                                                         //主贴图
    {
        ChangeMainTexture(entry.res_name, colorIndex);
        AddTexHistory();
        UpdateTexMeshData(entry);
    }

    /// <summary>
    /// An empty name restores the default big texture and leaves offset and scale untouched. A
    /// loaded picture resets the offset to zero and the scale to 1. Unlike SetGlazeColor, no suffix
    /// is appended, so res_name must carry its own extension.
    /// </summary>
    void ChangeMainTexture(string res_name, int colorIdx)
    {
        if (res_name == string.Empty || res_name == null)                                                                // 默认空图
        {
            mainMaterial.SetTexture("_BigTex", defaultBigTexture);
            return;
        }

        Texture t = Singleton<AssetMgr>.Instance.LoadAsset<Texture>(picture_path_dir + res_name);                                      // 通过路径取得主要贴图资源
        // On a failed load the previous picture, offset and scale all stay.
        if (t == null) return;
        bigTextureOffset = Vector2.zero;
        bigTextureScale = 1;
        mainMaterial.SetFloat("_BigTex_Offset_X", FormatOffsetToUV(-bigTextureOffset.x));
        mainMaterial.SetFloat("_BigTex_Offset_Y", FormatOffsetToUV(-bigTextureOffset.y));
        mainMaterial.SetFloat("_BigTex_Scale", bigTextureScale);
        mainMaterial.SetTexture("_BigTex", t);                                                                           // 设置    

    }

    /// <summary>
    /// Reads raw file bytes into an RGBA32 texture without mipmaps. LoadImage replaces the 2x2
    /// placeholder size with the image's real size. A missing file returns null.
    /// </summary>
    private Texture GetImageFromPath(string filePath)                                                                        //从路径获取图片
    {
        Texture2D texture = null;
        if (System.IO.File.Exists(filePath))
        {
            byte[] fileData = System.IO.File.ReadAllBytes(filePath);
            texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
            texture.LoadImage(fileData);
        }

        if (texture == null) return null;

        // Clamp keeps a shifted picture from tiling around the pot.
        texture.wrapMode = TextureWrapMode.Clamp;

        return texture;
    }

    #endregion

    #region 主贴图相关操作
    
    /// <summary>
    /// Adds the drag delta, then clamps x to ±200×scale and y to ±150×scale. For example, at scale
    /// 0.5 x is held within ±100, and x 100 becomes a shader offset of -0.2. No history snapshot is
    /// taken here.
    /// </summary>
    public void MoveBigTexture(Vector2 offset)                                                                              //大图偏移
    {
        bigTextureOffset += offset;
        if (bigTextureOffset.x > 200 * bigTextureScale)
        {
            bigTextureOffset.x = 200 * bigTextureScale;
        }
        if (bigTextureOffset.x < -200 * bigTextureScale)
        {
            bigTextureOffset.x = -200 * bigTextureScale;
        }
        if (bigTextureOffset.y > 150 * bigTextureScale)
        {
            bigTextureOffset.y = 150 * bigTextureScale;
        }
        if (bigTextureOffset.y < -150 * bigTextureScale)
        {
            bigTextureOffset.y = -150 * bigTextureScale;
        }
        mainMaterial.SetFloat("_BigTex_Offset_X", FormatOffsetToUV(-bigTextureOffset.x));
        mainMaterial.SetFloat("_BigTex_Offset_Y", FormatOffsetToUV(-bigTextureOffset.y));
        // The record follows the drag so that undo and save keep the position.
        currentTexedData.mainTextureOffset = bigTextureOffset;
    }

    /// <summary>
    /// Divides rather than multiplies, so a pinch value of 1.25 turns scale 1 into 0.8. The result
    /// is clamped to 0.3..2. The offset is not re-clamped against the new scale.
    /// </summary>
    public void ScaleBigTexture(float scale)                                                                                //大图缩放
    {
        bigTextureScale /= scale;
        if (bigTextureScale < 0.3f)
        {
            bigTextureScale = 0.3f;
        }
        if (bigTextureScale > 2f)
        {
            bigTextureScale = 2f;
        }
        mainMaterial.SetFloat("_BigTex_Scale", bigTextureScale);
        currentTexedData.mainTextureScale = bigTextureScale;
    }

    /// <summary>
    /// Maps -500..500 linearly to -1..1 and clamps beyond that. For example, -150 gives -0.3.
    /// </summary>
    float FormatOffsetToUV(float x)                                                                                         //移动修正
    {
        if (x > 500)
        {
            return 1;
        }
        if (x < -500)
        {
            return -1;
        }
        return x / 500;
    }


    #endregion
    #region 窄贴图相关操作
    public void OnTextureClick(CF_ModelTexture_DataEntry entry)                                                             //按钮点击获取当前窄图标套图和索引
    {
        // Only selects the stripe type; nothing is painted until SetNarrowTexture or
        // SetNarrowTextureByDrag runs.
        narrowIndex = entry.atlas_index;
    }

    public void OnSetMainTextureColor(int index)                                                                            //更改颜色
    {
        // -100 means keep the current colour and just re-fire the event with it.
        if (index == -100)
        {
            index = colorIndex;
        }
        colorIndex = index;
        qhEvent.GlobalEvent.fire(qhEvent.ID.makeprocess_getnarrowcolor, null, GetTextureColor(index));                                                      // 通知返回按钮 设置按钮颜色
    }

    /// <summary>
    /// Rounds down to the first floor of a merge group. For example, with mFloorMergeCnt 3, floor 7
    /// gives 6. mFloorMergeCnt must be positive.
    /// </summary>
    int GetValidFloorIdx(int floorIdx)
    {
        int idx = floorIdx / meshDecal.mFloorMergeCnt;
        return idx * meshDecal.mFloorMergeCnt;
    }
    public int GetValidFloorIdxFromPoint(Vector3 pos)                                                                       //从坐标中获取有效idx
    {
        return GetValidFloorIdx(meshMaker.whichFloor(pos));
    }

    /// <summary>
    /// Returns true when painting here would change nothing. That is the case for a point off the
    /// valid floors, or when type and colour already match, except a type 12 stripe still below
    /// full alpha.
    /// </summary>
    public bool IsNarrowTextureSame(Vector3 pos)                                                                            //同窄贴图宽度间的颜色判定
    {
        int floorIdx = GetValidFloorIdx(meshMaker.whichFloor(pos));
        if (!meshMaker.isValidFloor(floorIdx))
        {
            return true;
        }
        TextureDrawData data = currentTexedData.narrowTextures[floorIdx];
        if (data.colorID == colorIndex && data.textureID == narrowIndex)
        {
            // A matching type 12 stripe counts as the same only once its alpha reaches 1, so
            // further taps keep deepening it.
            if (data.textureID != 12 || data.textureID == 12 && data.alpha == 1)
            {
                return true;
            }
            else                            //两个混色不同时
            {
                return false;
            }
                 
        }
        return false;
    }

    /// <summary>
    /// The touch point is rounded to its merge group. The UV rect and alpha are then set, the
    /// colour and neighbour blend flags go to the decal, a success event fires, and a snapshot is
    /// taken before the record is updated.
    /// </summary>
    public void SetNarrowTexture(Vector3 pos)                                                                                //设置窄贴图
    {
        //是否是合法的有效区域
        int floorIdx = GetValidFloorIdx(meshMaker.whichFloor(pos));
        if (!meshMaker.isValidFloor(floorIdx))
        {
            // A point off the pot's valid floors places no stripe.
            return;
        }

        //获取当前坐标Idx，修改当前窄贴图颜色UV2
        changeFloorUV2(narrowIndex, floorIdx);                                                                         //修改贴图uv2
        // The stored alpha is read before the UV change matters to it; it is the base for the type
        // 12 step.
        float curAlpha = currentTexedData.narrowTextures[floorIdx].alpha;
        
        //如果是釉下彩则修改alpha
        if (narrowIndex==12)             //釉下彩ID
        {
            // Same type and colour repeats the stroke and steps alpha, for example 0.3 to 0.4. Any
            // other previous stripe restarts at 0.1.
            if (currentTexedData.narrowTextures[floorIdx].textureID == narrowIndex &&
                currentTexedData.narrowTextures[floorIdx].colorID == colorIndex)
            {
                if (curAlpha < 1)
                {
                    curAlpha += mAlphaGrad;
                }
                if (curAlpha > 1)
                {
                    curAlpha = 1;
                }
            }
            else                    //否则curAlpha给0.1
            {
                curAlpha = mAlphaGrad;
            }
        }
        else
        {
            // Every type other than 12 is painted fully opaque.
            curAlpha = 1;
        }
        
        //获得窄贴图混色
        Color color = MixColor(colorIndex,curAlpha);
        // The neighbour one merge group above and the one below are checked, so type 12 can blend
        // across group borders.
        meshDecal.SetTextureColor(color, floorIdx, isNeedMixColor(narrowIndex, floorIdx, meshDecal.mFloorMergeCnt), isNeedMixColor(narrowIndex, floorIdx, -meshDecal.mFloorMergeCnt));

        //更新主面板颜色
        qhEvent.GlobalEvent.fire(qhEvent.ID.makeprocess_setnarrowtexture_success, null, colorIndex);

        //储存
        AddTexHistory();
        // The snapshot comes before the record write, so undo removes this stroke.
        UpdateTexMeshData(narrowIndex,floorIdx,curAlpha);
    }

    /// <summary>
    /// Same alpha and colour logic as SetNarrowTexture, but the caller passes the floor index, and
    /// it is not rounded to a merge group here. It fires no event and adds no history entry.
    /// </summary>
    public void SetNarrowTextureByDrag(int floorIdx)                                            //通过拖拽设置窄贴图
    {
        if (!meshMaker.isValidFloor(floorIdx))
        {
            return;
        }
        changeFloorUV2(narrowIndex, floorIdx);
        float curAlpha = currentTexedData.narrowTextures[floorIdx].alpha;
        
        //如果是釉下彩则修改alpha
        if (narrowIndex==12)             //釉下彩ID
        {
            if (currentTexedData.narrowTextures[floorIdx].textureID == narrowIndex &&
                currentTexedData.narrowTextures[floorIdx].colorID == colorIndex)
            {
                if (curAlpha < 1)
                {
                    curAlpha += mAlphaGrad;
                }
                if (curAlpha > 1)
                {
                    curAlpha = 1;
                }
            }
            else                    //否则curAlpha给0.1
            {
                curAlpha = mAlphaGrad;
            }
           
        }
        else
        {
            curAlpha = 1;
        }
        
        //获得窄贴图混色
        Color color = MixColor(colorIndex,curAlpha);
       
        meshDecal.SetTextureColor(color, floorIdx, isNeedMixColor(narrowIndex, floorIdx, meshDecal.mFloorMergeCnt), isNeedMixColor(narrowIndex, floorIdx, -meshDecal.mFloorMergeCnt));
        //储存
        UpdateTexMeshData(narrowIndex, floorIdx, curAlpha);
    }

    /// <summary>
    /// Turns a stored alpha code into a fraction. For example, 30 gives 0.2 and 34 gives 1.0.
    /// </summary>
    private float GetAlphaByID(int alphaID)
    {
        return 0.2f * (alphaID - 29);
    }
    
    /// <summary>
    /// 釉下彩是否需要组合
    /// </summary>
    /// <param name="narrowIndex">贴图类型</param>
    /// <param name="floorIdx">当前层</param>
    /// <param name="direction">相邻层偏移</param>
    /// <returns></returns>
    int isNeedMixColor(int narrowIndex,int floorIdx,int direction)
    {
        if (narrowIndex != 12)
        {
            return -1;
        }
        if (floorIdx + direction < 0 || floorIdx + direction >= currentTexedData.narrowTextures.Length)
        {
            return 0;
        }
        TextureDrawData data = currentTexedData.narrowTextures[floorIdx + direction];
        if (data.textureID == 0)
        {
            return 2;                                           //需要蒙层，但不需要组合颜色
        }
        if (data.textureID == 12)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// 获取贴图颜色
    /// </summary>
    /// <param name="colorIndex"></param>
    /// <param name="alpha"></param>
    /// <returns></returns>
    Color MixColor(int colorIndex, float alpha)
    {
        Color c = GetTextureColor(colorIndex); //获取指定索引颜色

        return new Color(c.r, c.g, c.b, alpha);    //设置透明度
    }

    /// <summary>
    /// -1 clears the floor's UV2. Any other index must be valid in textureList; its pixel rect is
    /// scaled into UV space, so x 512, y 0, width 64, height 1024 give (0.5, 0)–(0.5625, 1).
    /// </summary>
    void changeFloorUV2(int narrowIdx,int floorIdx)                                                                         //改变当前层的贴图UV
    {
        if (narrowIdx == -1)                                                                                                    //为-1 重置当前UV
        {
            meshDecal.changeFloorUV2(floorIdx, Rect.zero);
            return;
        }
        Rect rect=Rect.zero;
        TextureData data=textureList[narrowIdx];                                                                                 // 全局变量，当前选中贴图数据
        rect.xMin = data.x / WIDTH_MAX;                                                                                     // 个，纯比例大小，最后应该对应到文件内坐标
        rect.yMin = data.y / HEIGHT_MAX;
        rect.xMax = (data.x + data.width) / WIDTH_MAX;
        rect.yMax = (data.y + data.height) / HEIGHT_MAX;
        meshDecal.changeFloorUV2(floorIdx, rect);
    }
    #endregion
    #region 历史记录相关

    /// <summary>
    /// Allocates the stripe array if it is missing or empty, so the copy has floors to restore.
    /// Only the five newest entries are kept: a sixth add drops the oldest.
    /// </summary>
    public void AddTexHistory()
    {
        if (currentTexedData.narrowTextures == null || currentTexedData.narrowTextures.Length == 0)
        {
            currentTexedData.narrowTextures = new TextureDrawData[meshMaker.FloorCnt];
        }
        TexedManualMeshData texData = new TexedManualMeshData(currentTexedData);
        meshHistory.Add(texData);
        if (meshHistory.Count > 5)                                                                                           // 最大容量5
        {
            meshHistory.RemoveAt(0);                                                                                        // 超过时移除第一个
        }

    }

    /// <summary>
    /// Pops the newest snapshot and reapplies it. The list must not be empty, because the List
    /// indexer throws on index -1.
    /// </summary>
    public void RevertTexHistory()                                                                                          //撤销上一步
    {
        TexedManualMeshData data = meshHistory[meshHistory.Count - 1];
        ReSerializable(data);
        currentTexedData = data;
        meshHistory.RemoveAt(meshHistory.Count - 1);
    }

    /// <summary>
    /// Applies a blank record but leaves meshHistory as it is, so earlier steps can still be
    /// undone.
    /// </summary>
    public void ResetTexHistory()                                                                                           //撤销操作
    {
        currentTexedData = new TexedManualMeshData();
        currentTexedData.narrowTextures = new TextureDrawData[meshMaker.FloorCnt];
        ReSerializable(currentTexedData);
    }


    /// <summary>
    /// Restores from scratch in a fixed order: defaults, glaze, stripes, main picture, kiln change,
    /// and finally position. Position must come last because loading the main picture resets offset
    /// and scale.
    /// </summary>
    public void ReSerializable(TexedManualMeshData data)                                                                    //应用贴图数据
    {
        //先恢复起始状态，然后逐步应用相应数据
        RevertModel();
        // Assigned early because SetMainTextureByIDAndColor reads maintexturePath from the live
        // record for photo pictures, and KilnChange writes into it.
        currentTexedData = data;


        //设置施釉颜色
        GlazeColorByModelTextureID(data.glazeColorID);

        //设置窄贴图
        for (int i = 0; i < data.narrowTextures.Length; i += meshDecal.mFloorMergeCnt)
        {
            // The loop visits only the first floor of each merge group, which is where the
            // painting methods store stripes.
            TextureDrawData textureDrawData = data.narrowTextures[i];
            // textureID 0 marks a floor with no stripe; the UV reset from RevertModel is left in
            // place.
            if (textureDrawData.textureID == 0)
            {
                continue;
            }
            changeFloorUV2(textureDrawData.textureID, i);
            // Values above 20 are alpha codes that are decoded by GetAlphaByID. A stored 0 is
            // treated as fully opaque.
            if (textureDrawData.alpha > 20)
            {
                textureDrawData.alpha = GetAlphaByID((int) textureDrawData.alpha);
            }
            else if(textureDrawData.alpha==0)
            {
                textureDrawData.alpha = 1f;
            }
            Color color = MixColor(textureDrawData.colorID, textureDrawData.alpha);
            //混色并应用到当前层
            meshDecal.SetTextureColor(color, i, isNeedMixColor(textureDrawData.textureID, i, meshDecal.mFloorMergeCnt), isNeedMixColor(textureDrawData.textureID, i, -meshDecal.mFloorMergeCnt));
        }



        //设置主贴图
        SetMainTextureByIDAndColor(data.mainTexture.textureID, data.mainTexture.colorID);

        //陶垢
        KilnChange(data.kilnChangeType);

        //位置
        bigTextureOffset = data.mainTextureOffset;
        // Reapplies the saved position after the main picture has reset it.
        bigTextureScale = data.mainTextureScale;
        mainMaterial.SetFloat("_BigTex_Offset_X", FormatOffsetToUV(-bigTextureOffset.x));
        mainMaterial.SetFloat("_BigTex_Offset_Y", FormatOffsetToUV(-bigTextureOffset.y));
        mainMaterial.SetFloat("_BigTex_Scale", bigTextureScale);

    }

    /// <summary>
    /// Type 2 records a main picture with the current colour index, offset and scale. Type 3
    /// records the glaze ID. Type 1 and other types leave the record unchanged.
    /// </summary>
    void UpdateTexMeshData(CF_ModelTexture_DataEntry entry)                                                                //创建贴图数据  
    {
        switch (entry.type)
        {
            case 1:
                //narrow 
                break;
            case 2:
                // main
                currentTexedData.mainTexture.textureID = entry.ID;
                currentTexedData.mainTexture.colorID = colorIndex;
                currentTexedData.mainTextureOffset = bigTextureOffset;
                currentTexedData.mainTextureScale = bigTextureScale;
                break;
            case 3:
                currentTexedData.glazeColorID = entry.ID;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// A covering glaze replaces the record with a new one. It keeps the name, the main offset and
    /// a blank stripe array of the same length, and every other field comes from the parameterless
    /// constructor. Without cover, only the glaze ID changes.
    /// </summary>
    public void UpdateTexMeshData(CF_ModelTexture_DataEntry entry, bool isCover)                                            //更新整个贴图数据
    {

        if (isCover)                                                                                                        //主贴图和窄贴图重置标识
        {
            TexedManualMeshData newData = new TexedManualMeshData();
            newData.glazeColorID = entry.ID;
            newData.narrowTextures = new TextureDrawData[currentTexedData.narrowTextures.Length];
            newData.mName = currentTexedData.mName;
            newData.mainTextureOffset = currentTexedData.mainTextureOffset;
            currentTexedData = newData;

        }
        else
        {
            currentTexedData.glazeColorID = entry.ID;
        }
    }
    /// <summary>
    /// Writes one floor's stripe entry, using the current colorIndex for its colour.
    /// </summary>
    public void UpdateTexMeshData(int textureIndex, int floorIdx,float alpha)
    {
        Debug.Log("floorIdx:" + floorIdx);
        currentTexedData.narrowTextures[floorIdx].colorID = colorIndex;
        currentTexedData.narrowTextures[floorIdx].textureID = textureIndex;
        currentTexedData.narrowTextures[floorIdx].alpha = alpha;
    }

    #endregion

    #region 通用功能
    /// <summary>
    /// Each kept line holds name;x;y;width;height, and its position in the file becomes its index.
    /// Lines starting with '#', ':', CR or LF are skipped. A line with fewer than five fields
    /// throws, and float.Parse follows the current culture.
    /// </summary>
    private List<TextureData> ReadTextureSheetFile(string path)                                                             //读取sprite作为texture中扫描点
    {
        TextAsset t = Resources.Load(path) as TextAsset;
        string text = t.text;
        string[] lines = text.Split(qhConsts.Separator.NewLine, System.StringSplitOptions.RemoveEmptyEntries);              //获取组

        string line;
        List< TextureData > textureDatas = new List<TextureData>();
        for (int i = 0; i < lines.Length; i++)
        {
            line = lines[i];
            if (line.Length == 0 || line[0] == '#' || line[0] == ':' || line[0] == '\r' || line[0] == '\n')                //.'#:\n\r'都跳过
            {
                continue;
            }

            string[] decl = line.Split(';');
            TextureData ret = new TextureData();
            ret.name = decl[0];
            ret.x = float.Parse(decl[1]);
            ret.y = float.Parse(decl[2]);
            ret.width = float.Parse(decl[3]);
            ret.height = float.Parse(decl[4]);
            textureDatas.Add(ret);
        }
        return textureDatas;
    }

    /// <summary>
    /// Resets the background, big and narrow textures, the decal UVs and the stored offset. Scale,
    /// the shader offset floats and the kiln layers are left for callers; ReSerializable sets them
    /// again.
    /// </summary>
    public void RevertModel()                                                                                               //恢复默认模型
    {
        //主贴图
        mainMaterial.SetTexture("_BackTex", defaultBackTexture);
        mainMaterial.SetTexture("_BigTex", defaultBigTexture);
        mainMaterial.SetTexture("_NarrowTex", defaultNarrowTexture);

        //窄贴图
        meshDecal.resetUV();

        bigTextureOffset.x = 0;
        bigTextureOffset.y = 0;
    }

    public void InitDefaultTexture()
    {
        // Every sprite under the resource path; their order defines the colour indices.
        narrowTextures = Resources.LoadAll<Sprite>(narrow_texture_path);
    }
    
    /// <summary>
    /// 根据索引取颜色
    /// </summary>
    /// <param name="colorIdx"></param>
    /// <returns></returns>
    public Color GetTextureColor(int colorIdx)
    {
        // Samples the pixel one step in from the sprite rect's lower-left corner. For example, a
        // rect at (64, 32) reads pixel (65, 33). GetPixel needs the texture to be readable.
        Rect textureRect = narrowTextures[colorIdx].rect;

        return defaultNarrowTexture2D.GetPixel((int)textureRect.x + 1, (int)textureRect.y + 1);
    }
    
    /// <summary>
    /// 施釉颜色ID
    /// </summary>
    /// <returns></returns>
    public int GetCurrentColorID()
    {
        return currentTexedData.glazeColorID;
    }

    public TexedManualMeshData GetCurrentTexedData()
    {
        return currentTexedData;
    }

    /// <summary>
    /// Turns the default glaze (0) into -1, which GlazeColorByModelTextureID maps to the black
    /// burned background. Any other glaze is kept.
    /// </summary>
    public void SetBurned()
    {
        if (currentTexedData.glazeColorID == 0)
        {
            currentTexedData.glazeColorID = -1;
        }
    }
    #endregion

    #region 变色

    /// <summary>
    /// Records the type and resets both layers to white and transparent. Types below 40 stop there.
    /// Otherwise the colour item's res_name is loaded, and its type decides the layer: 2 goes to
    /// _YaobianTex, 1 to _YaobianExtraTex, and other types keep the defaults.
    /// </summary>
    public void KilnChange(int type)                                                                                        //陶垢变色，通过index找颜色
    {
        currentTexedData.kilnChangeType = type;
        mainMaterial.SetTexture("_YaobianTex", defaultWhiteTexture);
        mainMaterial.SetTexture("_YaobianExtraTex", defaultTransparentTexture);
        if (type<40)
        {
            return;
        }
        CF_ModelColor_DataEntry item = CF_ModelColor.Instance.getItem(type);
        Texture t = Singleton<AssetMgr>.Instance.LoadAsset<Texture>(picture_path_dir + item.res_name + picture_type_name);      // 通过路径取得变化资源 
        if (item.type==2)
        {
            mainMaterial.SetTexture("_YaobianTex", t);
        }
        else if (item.type == 1)
        {
            mainMaterial.SetTexture("_YaobianExtraTex", t);
        }
    }

    #endregion


    public void GlazeColorByModelTextureID(int id)                                                                         //通过modelTexture的ID变换施釉颜色
    {
        // -1 marks a burned model with no glaze, and 0 marks the default background.
        if (id == -1)
        {
            SetGlazeColor(string.Empty);
            return;
        }
        if (id == 0)
        {
            SetGlazeColor("default");
            return;
        }
        // Looked up by ID, unlike the index lookup in OnGlazeColorClick.
        CF_ModelTexture_DataEntry entry =CF_ModelTexture.Instance.getItem(id);
        CF_ModelColor_DataEntry item =CF_ModelColor.Instance.getItem(entry.color_id);

        SetGlazeColor(item.res_name);
    }

    public void SetMainTextureByIDAndColor(int textureID, int colorID)                                                     //通过贴图ID设置主贴图
    {
        // 0 leaves the default big texture that RevertModel set.
        if (textureID == 0)
        {

            return;
        }
        if (textureID == -1)//从手机相册中读取
        {
            // -1 marks a user photo, whose file path is stored in the live record.
            SetMainTextureByPhotoPath(currentTexedData.maintexturePath);
            return;
        }
        CF_ModelTexture_DataEntry entry = CF_ModelTexture.Instance.getItem(textureID);
        ChangeMainTexture(entry.res_name, colorID);
    }

    /// <summary>
    /// Stamps the mesh name onto the live record itself, not a copy, and returns it whether or not
    /// the save call succeeds.
    /// </summary>
    public TexedManualMeshData SerializeOut(int type = 0)                                                                   //序列化输出
    {
        TexedManualMeshData res = currentTexedData;
        res.mName = meshMaker.Name;
        if (TexedManualMeshData.SerializeOut(res, type))
        {
            return res;
        }
        return res;
    }

    public bool SerializeInFromRealPath(string meshFilePath, string texFilePath)                                                //序列化输入
    {
        SimpleManualMeshData meshData;
        TexedManualMeshData texData;
        return SerializeInFromRealPath(meshFilePath, texFilePath, out meshData, out texData);
    }

    /// <summary>
    /// A null mesh path returns false with both outputs null. modelID 0 builds a MeshMaker, shapes
    /// the decal from the mesh, shows the inner model and sets the outer scale to 1. Other IDs
    /// build a ProModelMaker with a default decal, hide the inner model and set the outer scale to
    /// 3. The new maker reuses the old collider, filter and inner. A null texture path returns
    /// false even though the mesh was loaded.
    /// </summary>
    public bool SerializeInFromRealPath(string meshFilePath, string texFilePath, out SimpleManualMeshData meshData, out TexedManualMeshData texData)
    {

        if (meshFilePath == null)
        {
            meshData = null;
            texData = null;
            return false;
        }
        SimpleManualMeshData mData = SimpleManualMeshData.SerializeInFromPath(meshFilePath);
        meshData = mData;
        texData = null;
        if (mData != null)
        {
            if (mData.modelID == 0)
            {
                meshDecal.createFromSimpleMesh(mData);
                MeshMaker maker = new MeshMaker();
                // The collider and filter are carried over from the previous maker, so the new
                // mesh fills the same scene objects.
                maker.mMeshCollider = meshMaker.mMeshCollider;
                maker.mMeshFilter = meshMaker.mMeshFilter;
                maker.mInner = meshMaker.mInner;
                maker.createFromSimpleMesh(mData);
                if (mInner != null)
                {
                    mInner.SetActive(true);
                }
                if (mOuter != null)
                {
                    mOuter.transform.localScale = new Vector3(1, 1, 1);
                }
                // Rebinding resizes the stripe array to the new floor count before any texture
                // record is replayed.
                InitColorMakeUtil(maker);
            }
            else
            {
                //decal内部为空
                meshDecal.createFromDefault();
                ProModelMaker maker = new ProModelMaker();
                maker.mMeshCollider = meshMaker.mMeshCollider;
                maker.mMeshFilter = meshMaker.mMeshFilter;
                maker.mInner = meshMaker.mInner;
                maker.createFromSimpleMesh(mData);
                if (mInner != null)
                {
                    mInner.SetActive(false);
                }
                if (mOuter != null)
                {
                    mOuter.transform.localScale = new Vector3(3, 3, 3);
                }
                InitColorMakeUtil(maker);
            }

            // Value calculation runs from the mesh first, and from the texture record only when
            // one loads.
            Singleton<ValueCalculate>.Instance.GetValueFromSimple(mData);
            if (texFilePath == null)
            {
                texData = null;
                return false;
            }
            TexedManualMeshData tData = TexedManualMeshData.SerializeInFromPath(texFilePath);
            texData = tData;
            if (tData != null)
            {
                ReSerializable(tData);
                Singleton<ValueCalculate>.Instance.GetValueFromTex(tData);
            }
            // True once the mesh loaded, even if the texture file gave no record.
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same build as SerializeInFromRealPath, but both mesh and texture data are read by file name
    /// and type. mOuter is used here without a null check, so it must be assigned.
    /// </summary>
    public bool SerializeIn(string filename, out SimpleManualMeshData meshData, out TexedManualMeshData texData, int type = 0)
    {
        SimpleManualMeshData mData = SimpleManualMeshData.SerializeIn(filename, type);
        meshData = mData;
        texData = null;
        if (mData != null)
        {
            if (mData.modelID == 0)
            {
                meshDecal.createFromSimpleMesh(mData);
                MeshMaker maker = new MeshMaker();
                maker.mMeshCollider = meshMaker.mMeshCollider;
                maker.mMeshFilter = meshMaker.mMeshFilter;
                maker.mInner = meshMaker.mInner;
                maker.createFromSimpleMesh(mData);
                if (mInner != null)
                {
                    mInner.SetActive(true);
                }
                mOuter.transform.localScale = new Vector3(1, 1, 1);
                InitColorMakeUtil(maker);
            }
            else
            {
                //decal内部为空 
                meshDecal.createFromDefault();
                ProModelMaker maker = new ProModelMaker();
                maker.mMeshCollider = meshMaker.mMeshCollider;
                maker.mMeshFilter = meshMaker.mMeshFilter;
                maker.mInner = meshMaker.mInner;
                maker.createFromSimpleMesh(mData);
                if (mInner != null)
                {
                    mInner.SetActive(false);
                }
                mOuter.transform.localScale = new Vector3(3, 3, 3);
                InitColorMakeUtil(maker);
            }

            Singleton<ValueCalculate>.Instance.GetValueFromSimple(mData);
            TexedManualMeshData tData = TexedManualMeshData.SerializeIn(filename, type);
            texData = tData;
            if (tData != null)
            {
                ReSerializable(tData);
                Singleton<ValueCalculate>.Instance.GetValueFromTex(tData);
            }
            return true;
        }
        return false;
    }

    public bool SerializeIn(string filename, int type = 0)
    {
        SimpleManualMeshData meshData;
        TexedManualMeshData texData;
        return SerializeIn(filename, out meshData, out texData, type);
    }

    /// <summary>
    /// The photo is applied first, which resets offset and scale. The snapshot then holds the
    /// previous record, and the live record is marked as a photo (-1) with its path and the reset
    /// position.
    /// </summary>
    public void PersonalMainTexture(string path)
    {
        SetMainTextureByPhotoPath(path);
        AddTexHistory();
        currentTexedData.mainTexture.textureID = -1;
        currentTexedData.maintexturePath = path;
        currentTexedData.mainTextureOffset = bigTextureOffset;
        currentTexedData.mainTextureScale = bigTextureScale;
    }

    public void SetMainTextureByPhotoPath(string path)
    {
        // A missing file gives a null texture, and _BigTex is then set to null.
        Texture t = GetImageFromPath(path);
        mainMaterial.SetTexture("_BigTex",t);
        bigTextureOffset = Vector2.zero;
        bigTextureScale = 1;
        mainMaterial.SetFloat("_BigTex_Offset_X", FormatOffsetToUV(-bigTextureOffset.x));
        mainMaterial.SetFloat("_BigTex_Offset_Y", FormatOffsetToUV(-bigTextureOffset.y));
        mainMaterial.SetFloat("_BigTex_Scale", bigTextureScale);

    }

    public int GetHistoryCount()                                                    //获取历史记录的条数
    {
        return meshHistory.Count;
    }

    /// <summary>
    /// True when a main picture is set or any floor holds a stripe; the glaze and kiln change are
    /// not counted.
    /// </summary>
    public bool HasTexture()                                                        //检测是否有存在的贴图
    {
        if (currentTexedData == null)
        {
            return false;
        }
        if (currentTexedData.mainTexture.textureID != 0)
        {
            return true;
        }
        for (int i = 0; i < currentTexedData.narrowTextures.Length; i++)
        {
            if (currentTexedData.narrowTextures[i].textureID != 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True while stripe type 12 is selected, the type whose alpha builds up over repeated paints.
    /// </summary>
    public bool IsCurrentNarrowAlpha()                                              //检测是不是UV绘制状态
    {
        return narrowIndex == 12;
    }
}

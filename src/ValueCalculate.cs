/*
 * Computes an integer price for a piece from its shape, textures and firing. GetValueFromSimple
 * scales height and the largest radius against Lapei limits. GetValueFromTex reads the base and
 * increment prices from the first shop entry, sums the texture and glaze prices, and sets the
 * firing flags through SetBurnData. GetFinalValue combines whatever these calls last stored, so
 * they must run before it for a current result.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// 价值计算，单例类
/// 负责规则性的牛胚价值计算
/// </summary>
class ValueCalculate : Singleton<ValueCalculate>
{
    /// <summary>
    /// 构造函数
    /// </summary>
    private ValueCalculate()
    {
        // With these defaults, GetFinalValue gives (10 + 0×30) × 0.9 = 9.
        width = 0;
        height = 0;
        modelBaseValue = 10;
        modelIncrementValue = 30;
        narrowTextureValue = 0;
        mainTextureValue = 0;
        glazeColorValue = 0;
        fireValue = 0.9f;
        isKilnChange = false;
    }
    /// <summary>
    /// 牛胚的宽度(半径)
    /// </summary>
    float width { get; set; }
    /// <summary>
    /// 牛胚的高度（作为指数）
    /// </summary>
    float height { get; set; }
    /// <summary>
    /// 牛胚模版的基础价值
    /// </summary>
    float modelBaseValue { get; set; }
    /// <summary>
    /// 牛胚模版的增加价格（作为指数）
    /// </summary>
    float modelIncrementValue { get; set; }
    /// <summary>
    /// 窄面纹理的价值
    /// </summary>
    float narrowTextureValue { get; set; }

    float mainTextureValue { get; set; }

    float glazeColorValue { get; set; }
    /// <summary>
    /// 窑变值
    /// </summary>
    float fireValue { get; set; }

    /// <summary>
    /// 窑变显示是否正确的标志位
    /// </summary>
    bool isKilnChange { get; set; }

    void Awake()
    {
        Debug.Log("<color=green>[unity]: ValueCalculate Awake</color>");
    }

    /// <summary>
    /// 对比大小
    /// </summary>
    private float GetBigger(float a, float b)
    {
        return a > b ? a : b;
    }

    /// <summary>
    /// isTwo chooses a multiplier of 1 rather than 0.9, and isAccident doubles the final value.
    /// </summary>
    public void SetBurnData(bool isTwo, bool isAccident)
    {
        fireValue = isTwo ? 1 : 0.9f;
        isKilnChange = isAccident;
    }





    /// <summary>
    ///  从简化数据类得出创作值
    /// </summary>
    public void GetValueFromSimple(SimpleManualMeshData data)
    {
        if (data == null)
        {
            return;
        }
        // Gives 0 at cMinHeight and 1 at cMaxHeight, without clamping. Height is stored before the
        // radius check, so a null radius array updates height but keeps the earlier width.
        height = (data.mFloorHeight - Lapei.cMinHeight) / (Lapei.cMaxHeight - Lapei.cMinHeight);
        float maxRadius = 0;
        if (data.mFloorRadius == null)
        {
            return;
        }
        // The loop stops before the last radius, and maxRadius starts at 0. Radii {2,5,7} give 5.
        for (int i = 0; i < data.mFloorRadius.Length - 1; i++)
        {
            maxRadius = GetBigger(maxRadius, data.mFloorRadius[i]);
        }
        width = (maxRadius - Lapei.cMinRadius) / (Lapei.cMaxRadius - Lapei.cMinRadius);
    }


    /// <summary>
    /// 从窄面数据中获取创作数据
    /// </summary>
    public void GetValueFromTex(TexedManualMeshData data)
    {
        if (data == null)
        {
            return;
        }
        List<CF_ModelTexture_DataEntry> entries = CF_INT_Base<CF_ModelTexture_DataEntry>.Instance.Entries;
        // The base and increment prices always come from the shop entry at index 0, whatever the
        // data.
        CF_ModelShop_DataEntry entry = CF_INT_Base<CF_ModelShop_DataEntry>.Instance.getItemByIdx(0);
        modelBaseValue = entry.base_price;
        modelIncrementValue = entry.add_price;

        // Texture ids 0 and −1 both count as no texture and are priced at 0.
        if (data.mainTexture.textureID == 0 || data.mainTexture.textureID == -1)
        {
            mainTextureValue = 0;
        }
        else
        {
            mainTextureValue = CF_INT_Base<CF_ModelTexture_DataEntry>.Instance.getItem(data.mainTexture.textureID).base_price;
        }

        if (data.glazeColorID == 0 || data.glazeColorID == -1)
        {
            glazeColorValue = 0;
        }
        else
        {
            // The glaze colour price is looked up in the texture table.
            glazeColorValue = CF_INT_Base<CF_ModelTexture_DataEntry>.Instance.getItem(data.glazeColorID).base_price;
        }

        float result = 0;
        for (int i = 0; i < data.narrowTextures.Length; i++)
        {
            if (data.narrowTextures[i].textureID != 0 && data.narrowTextures[i].textureID != -1)
            {
                result += CF_INT_Base<CF_ModelTexture_DataEntry>.Instance.getItem(data.narrowTextures[i].textureID).base_price;
            }
        }
        narrowTextureValue = result;
        // Here fireValue is always 1, and any nonzero kilnChangeType doubles the final value.
        SetBurnData(true, data.kilnChangeType != 0);
    }

    /// <summary>
    /// 返回牛胚总价值
    /// </summary>
    public int GetFinalValue()
    {
        // Example: base 10, increment 30, width 0.5, height 0.8, glaze 5, narrow 12 and main 3
        // give 54. With fireValue 1 and a kiln change that becomes 108. The int cast truncates
        // toward zero.
        return (int)((modelBaseValue + GetBigger(width, height) * modelIncrementValue + glazeColorValue + narrowTextureValue + mainTextureValue) * fireValue * (isKilnChange ? 2 : 1));
    }
}

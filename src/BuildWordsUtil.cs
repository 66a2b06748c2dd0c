/*
 * Builds localized name and description strings for an item from a color id and a shape id.
 * getName joins a fixed text entry with entries looked up at offsets from each id. The string
 * getDetail overload parses a compact date and passes it to the DateTime overload, which composes
 * a sentence only for Chinese language settings.
 */
using System;

using dorlaTor;

public class BuildWordsUtil
{

    /// <summary>
    /// 取得建筑名称
    /// </summary>
    /// <param name="colorId"></param>
    /// <param name="shapeId"></param>
    /// <returns></returns>
    public static string getName(int colorId,int shapeId)
    {
        // A negative colorId means no color, so the name is only the fixed prefix plus the shape
        // text.
        if (colorId >= 0)
        {
            var item = CF_ModelTexture.Instance.getItem(colorId);
            UnityEngine.Debug.Log(dorlaTor.LangManager.GetTextItem(330));
            UnityEngine.Debug.Log(dorlaTor.LangManager.GetTextItem(colorId + 103));
            UnityEngine.Debug.Log(dorlaTor.LangManager.GetTextItem(shapeId + 183));
            return dorlaTor.LangManager.GetTextItem(330) + dorlaTor.LangManager.GetTextItem(colorId + 103) + dorlaTor.LangManager.GetTextItem(shapeId + 183);
        }

        return dorlaTor.LangManager.GetTextItem(330) + dorlaTor.LangManager.GetTextItem(shapeId+183);
    }

    /// <summary>
    /// 取得建筑说明
    /// </summary>
    /// <param name="date"></param>
    /// <param name="colorId"></param>
    /// <param name="shapeId"></param>
    /// <returns></returns>
    public static string getDetail(string date,int colorId, int shapeId)
    {

        System.Globalization.DateTimeFormatInfo dtFormat = new System.Globalization.DateTimeFormatInfo();
        // The date must be exactly eight digits, year then month then day, or ParseExact throws
        // FormatException.
        dtFormat.ShortDatePattern = "yyyyMMdd";
        DateTime time = DateTime.ParseExact(date, dtFormat.ShortDatePattern, dtFormat);
        return getDetail(time, colorId, shapeId);
    }

    /// <summary>
    /// 取得建筑说明
    /// </summary>
    /// <param name="date"></param>
    /// <param name="colorId"></param>
    /// <param name="shapeId"></param>
    /// <returns></returns>
    public static string getDetail(DateTime date,int colorId,int shapeId)
    {
        var shape = CF_ModelShapeLink.Instance.getItem(shapeId);

        var calendar = new ChineseCalendar(date);

        // Only the two Chinese settings go on to the composed sentence; every other language gets
        // a single text entry per shape.
        switch (LangSetting.Current)
        {
            case LanguageID.ChineseTraditional:
            case LanguageID.ChineseSimplified:
                break;
            default:
                return dorlaTor.LangManager.GetTextItem(shapeId + 194);
        }


        if (colorId >= 0)
        {
            var item = CF_ModelTexture.Instance.getItem(colorId);
            return calendar.GanZhiDateString + "制成此器。该器物造型别致，通体" + item.name + "，完成度高，质量上乘，堪称佳作。" + shape.res_name;
        }
        return calendar.GanZhiDateString + "制成此器。该器物造型别致，完成度高，质量上乘，堪称佳作。" + shape.res_name;
    }
}

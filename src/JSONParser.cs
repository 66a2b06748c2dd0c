/*
 * Turns config JSON into entry lists. Load<T> takes the per-line object strings from JSONReader
 * and deserializes each with JsonUtility into T. MiniJsonLoad parses the whole text asset with
 * MiniJSON, takes the array under the "list" key and copies each object's ID and language strings
 * into a CF_LanguageText_DataEntry.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class JSONParser
{
    public JSONParser() { }

    public static List<T> Load<T>(string jsFileName)
    {
        JSONReader reader = new JSONReader();

        int record_count = reader.Load(jsFileName, System.Text.Encoding.UTF8);
        List<string> records = reader.mRecords;

        List<T> entries = new List<T>(record_count);

        for (int i = 0; i < records.Count; i++)
        {
            string record = records[i];
            // Each record must be one complete JSON object on its own line.
            var entry = JsonUtility.FromJson<T>(record);

            entries.Add(entry);
        }

        return entries;
    }

    public static List<CF_LanguageText_DataEntry> MiniJsonLoad(string jsFileName)
    {
        TextAsset file = AssetEditorHelper.LoadAsset<TextAsset>(qhConsts.Path.Config, jsFileName);
        string content = file.text;

        object jsonResult = MiniJSON.Json.Deserialize(content);
        Dictionary<string, object> dictDatas = jsonResult as Dictionary<string, object>;

        List<object> items = dictDatas["list"] as List<object>;

        List<CF_LanguageText_DataEntry> entries = new List<CF_LanguageText_DataEntry>(items.Count);

        for (int i = 0; i < items.Count; ++i)
        {
            CF_LanguageText_DataEntry data = new CF_LanguageText_DataEntry();

            Dictionary<string, object> itemData = items[i] as Dictionary<string, object>;
            // The value is unboxed as long, which needs the parsed number to be stored as long,
            // and is then narrowed to int.
            data.ID = (int)((long)itemData["ID"]);
            // A missing key throws KeyNotFoundException, and a non-string value becomes null
            // through as.
            data.ChineseSimplified = itemData["ChineseSimplified"] as string;
            data.ChineseTraditional = itemData["ChineseTraditional"] as string;
            data.Japanese = itemData["Japanese"] as string;
            data.English = itemData["English"] as string;
            data.Portuguese = itemData["Portuguese"] as string;
            data.French = itemData["French"] as string;

            entries.Add(data);
        }
        return entries;
    }
}

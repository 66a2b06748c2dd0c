/*
 * Splits a JSON text into one-object records by line. After removing empty lines it drops the
 * first two and last two, strips tabs, and cuts the trailing comma from lines ending in "},". The
 * file overload reads a text asset from the config path, and the string overload does the same on
 * the given text.
 */
using System;
using System.Collections.Generic;
using System.Text;

public class JSONReader
{

    const int cHeadLineCnt = 2;     // the first n lines: head
    const int cTailLineCnt = 2;

    // data records of JSON
    public List<string>                      mRecords;

    public JSONReader() { }

    public int Load(string filename, System.Text.Encoding encoding)
    {
        UnityEngine.TextAsset file = AssetEditorHelper.LoadAsset<UnityEngine.TextAsset>(qhConsts.Path.Config, filename);

        string content = file.text;
        string[] lines = content.Split(qhConsts.Separator.NewLine, StringSplitOptions.RemoveEmptyEntries);

        // parse records
        mRecords = new List<string>(lines.Length - cHeadLineCnt - cTailLineCnt);
        for (int i = cHeadLineCnt; i < lines.Length - cTailLineCnt; ++i)
        {
            string record = lines[i].Replace("\t", string.Empty);
            if (record.EndsWith("},"))
            {
                // Example: the six lines {, "list":[, {"ID":1} with a trailing comma, {"ID":2}, ]
                // and } yield the records {"ID":1} and {"ID":2}.
                record = record.Remove(record.Length - 1);
            }
            mRecords.Add(record);
        }

        return mRecords.Count;
    }

        public int Load(string content)
    {
        string[] lines = content.Split(qhConsts.Separator.NewLine, StringSplitOptions.RemoveEmptyEntries);

        // parse records
        mRecords = new List<string>(lines.Length - cHeadLineCnt - cTailLineCnt);
        for (int i = cHeadLineCnt; i < lines.Length - cTailLineCnt; ++i)
        {
            string record = lines[i].Replace("\t", string.Empty);
            if (record.EndsWith("},"))
            {
                record = record.Remove(record.Length - 1);
            }
            mRecords.Add(record);
        }

        return mRecords.Count;
    }
}

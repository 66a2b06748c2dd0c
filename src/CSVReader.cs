using System;
using System.Collections.Generic;
using System.Text;

public class CSVReader
{

    private const int cHeadLineCnt = 3;     // the first n lines: head
    private const int cFieldLineIdx = 1;    // line index of fields

    // fields of CSV
    public string[]                            mHeads;

    // fields dict
    public Dictionary<string, int>             mHeadDict;

    // data records of CSV
    public List<string[]>                      mRecords;

    public CSVReader() { }

    public int Load(string filename, System.Text.Encoding encoding)
    {
        UnityEngine.TextAsset file = AssetEditorHelper.LoadAsset<UnityEngine.TextAsset>(qhConsts.Path.Config, filename);

        string content = file.text;
        string[] lines = content.Split(qhConsts.Separator.NewLine, StringSplitOptions.RemoveEmptyEntries);

        // parse heads
        mHeads = lines[cFieldLineIdx].Split(',');
        mHeadDict = new Dictionary<string, int>();
        for (int i = 0; i < mHeads.Length; ++i)
        {
            // A repeated field name keeps the column of its last occurrence.
            mHeadDict[mHeads[i]] = i;
        }

        // parse records
        mRecords = new List<string[]>(lines.Length - cHeadLineCnt);
        for (int i = cHeadLineCnt; i < lines.Length; ++i)
        {
            var record = lines[i].Split(',');
            mRecords.Add(record);
        }

        return mRecords.Count;
    }

}

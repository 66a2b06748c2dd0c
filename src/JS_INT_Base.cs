/*
 * Holds a table of JSON-loaded entries by position and by ID. Load makes the table the static
 * Instance, fills mEntries through JSONParser and indexes the entries in mDict.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class JS_INT_Base<T> where T : INT_DataEntry_Base
{
    public static JS_INT_Base<T> Instance = null;

    protected List<T> mEntries;
    protected Dictionary<int, T> mDict;

    public JS_INT_Base()
    {
    }

    public void Load(string jsFileName)
    {
        Instance = this;
        mEntries = JSONParser.Load<T>(jsFileName);

        mDict = new Dictionary<int, T>(mEntries.Count);
        for (int i = 0; i < mEntries.Count; ++i)
        {
            T item = mEntries[i];
            // A duplicate ID makes Dictionary.Add throw; getItem throws on a missing ID, while
            // tryGetItem returns false.
            mDict.Add(item.ID, item);
        }
    }

    public int Count { get { return mEntries.Count; } }

    public List<T> Entries { get { return mEntries; } }

    public T getItemByIdx(int index) { return mEntries[index]; }

    public T getItem(int id) { return mDict[id]; }

    public bool containID(int id) { return mDict.ContainsKey(id); }

    public bool tryGetItem(int id, out T item) { return mDict.TryGetValue(id, out item); }
}

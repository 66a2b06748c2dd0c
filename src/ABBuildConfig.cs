/*
 * Loads source-directory entries from the "ab_config" text resource and maps an asset path to the
 * entry prefix it starts with. Init parses each JSON record into BuildEntries exactly as written.
 * It then builds a parallel LoadEntries array that holds lowercased paths and no excludes. Find
 * runs Init the first time it is needed, lowercases its input and returns the first entry prefix
 * that matches, checking entries in file order.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ABBuildConfig
{
    [Serializable]
    public class Dir
    {
        public string mSrcPath;
        public List<string> mExcludes;
        public Mode mMode;
        public Dir(string srcPath, Mode mode, List<string> excludes)
        {
            mSrcPath = srcPath;
            mMode = mode;
            mExcludes = excludes;
        }
    }

    public enum Mode
    {
        FileOnly,
        TopOnly,
        All
    }

    // 构建时，ab路径需和编辑器一致
    public static Dir[] BuildEntries;

    // 加载时， 使用构建时的小写
    private static Dir[] LoadEntries;

    public static void Init()
    {
        TextAsset ta = Resources.Load<TextAsset>("ab_config");
        JSONReader reader = new JSONReader();
        int n = reader.Load(ta.text);
        BuildEntries = new Dir[n];

        for (int i = 0; i < n; i++)
        {
            string record = reader.mRecords[i];
            Dir e = JsonUtility.FromJson<Dir>(record);
            BuildEntries[i] = e;
        }

        LoadEntries = new Dir[n];
        for (int i = 0; i < n; i++)
        {
            Dir be = BuildEntries[i];
            // Lowercasing here and in Find makes the prefix match case-insensitive. The excludes
            // are dropped because Find never reads them.
            LoadEntries[i] = new Dir(be.mSrcPath.ToLower(), be.mMode, null);
        }
    }

    /// <summary>
    /// 加载时所需名称
    /// </summary>
    public static string Find(string assetPath)
    {
        if (LoadEntries == null) Init();

        assetPath = assetPath.ToLower();
        for (int i = 0; i < LoadEntries.Length; i++)
        {
            string s = LoadEntries[i].mSrcPath;// 加载和构建一致
            // The first match wins, so a shorter prefix listed earlier shadows a longer one: with
            // "a/" before "a/b/", the path "A/B/x.png" returns "a/". When no prefix matches, the
            // result is null.
            if (assetPath.StartsWith(s))
            {
                return s;
            }
        }

        return null;
    }
}

/*
 * Finds words from the shield.txt list inside a text and masks them with replace_str, allowing up
 * to filter_deep other characters between consecutive letters of a word. Each line of the list is
 * one word. Matching is case-insensitive and keeps the letters in order. Each matched span,
 * including the characters between the letters, is masked. check_only returns true at the first
 * match without changing the text; otherwise result_str receives the masked text and the return
 * value tells whether anything matched.
 */
using UnityEngine;
using System;

public class ShielUtil
{
    // filter_deep:默认深度为1。如"dsf"检测字符"di" 深度为1，检测"dni" 深度为2（n将被替换为*），检测qqdmnf 返回false

    public static bool filter(string content, out string result_str, int filter_deep = 1, bool check_only = false, bool bTrim = false , string replace_str="*")
    {
        TextAsset ta = AssetEditorHelper.LoadAsset<TextAsset>(qhConsts.Path.Config, "shield.txt");
        //去除空行
        var dataArr = ta.text.Split(new string[1] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries);
        // The list is split on CRLF first, then on CR, then on LF, and the first split yielding
        // more than one entry is kept, so any of these line endings works.
        if (dataArr.Length <= 1)
        {
            dataArr = ta.text.Split(new char[1] { '\r' }, System.StringSplitOptions.RemoveEmptyEntries);
        }
        if (dataArr.Length <= 1)
        {
            dataArr = ta.text.Split(new char[1] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
        }

        string strContent = content;
        if (bTrim)
        {
            strContent = strContent.Trim();
        }

        result_str = strContent;

        if (dataArr == null)
        {
            return false;
        }

        bool bFind = false;
        foreach (string line in dataArr)
        {
            string strlineNew = line.Replace(replace_str, string.Empty);
            // Words that contain nothing but replace_str are skipped.
            if (strlineNew.Length == 0)
            {
                continue;
            }
            bool NoBreak = true;   // 继续下一轮
            // One word is searched repeatedly from the start of the text. A masked span consists
            // of replace_str, which the word no longer contains, so the same span cannot match
            // again and the loop ends once a letter is not found.
            while (NoBreak)
            { 
                int nStart = -1;
                int nEnd = -1;
                for (int i = 0; i < strlineNew.Length;i++ )
                {
                    string cur_char = strlineNew.Substring(i, 1);
                    if (cur_char == replace_str)
                    {
                        continue;
                    }
                    if (nEnd + 1 >= strContent.Length)
                    {
                        NoBreak = false;
                        break;
                    }

                    int nfine = strContent.IndexOf(cur_char, nEnd+1, StringComparison.OrdinalIgnoreCase);
                    if (nfine == -1)
                    {
                        NoBreak = false;
                        break;
                    }

                    // With filter_deep 1 and word "di": in "dsi", d is at 0 and i at 2, a gap of
                    // 2, which is not above 2, so it matches. In "dssi" the gap is 3, the search
                    // restarts, no later d is found, and there is no match.
                    if (i>0  && 
                        (nfine - nEnd) > filter_deep+1
                        )
                    {
                        // Too far apart: look again from the next place of the word's first character.
                        nEnd = nStart;
                        nStart = -1;
                        i = -1;
                        continue;
                    }

                    nEnd = nfine;

                    if (nStart == -1)
                    {
                        nStart = nfine;
                    }
                }

                if (NoBreak)
                {
                    if (check_only)
                    {
                        return true;
                    }

                    bFind = true;
                    // Characters nStart through nEnd are each replaced by replace_str, so with a
                    // one-character replace_str the length is kept; "adsib" with word "di" becomes
                    // "a***b".
                    string s1 = strContent.Substring(0, nStart);
                    for (int i = nStart; i <= nEnd;i++ )
                    {
                        s1 += replace_str;
                    }
                    string s2 = strContent.Substring(nEnd + 1);
                    strContent = s1+s2;
                }
            }
        }

        result_str = strContent;

        return bFind;
    }
}

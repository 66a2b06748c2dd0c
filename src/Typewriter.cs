/*
 * Reveals a Text component's content one character per tick. StartWrite saves and clears the text,
 * then InvokeRepeating calls Typing every speed seconds to append the next character; once all are
 * shown, the registered callback runs. EndWrite stops the ticks early, restores the full text and
 * also runs the callback. StartWrite needs Start to have fetched the Text first.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;

public class Typewriter : MonoBehaviour {
    public float speed=0.1f;
    UnityAction action;//回调事件
    public bool autoWrite;

    Text showtext;
    string sContent;//保存要打印的字符串
    int curPos = 0;//当前打印到第几个字符

    void Start()
    {
        showtext = GetComponent<Text>();
        if (autoWrite)
        {
            StartWrite();
        }
    }

    public void StartWrite()
    {
        sContent = showtext.text;
        showtext.text = string.Empty;
        SetContent();
    }

    public void EndWrite()
    {
        Cancel();
        showtext.text = sContent;
        if (action != null)
        {
            action();
        }
    }

    private void SetContent()
    {
        curPos = 0;
        InvokeRepeating("Typing", 0, speed); 
    }

    void Typing()
    {
        if (sContent.Length <= curPos)//表示已经打印完了
        {
            Cancel();
            if (action != null)
            {
                action();
            }
        }
        else
        {
            showtext.text += (sContent.Substring(curPos, 1));
            curPos++;
        }
    }

    void Cancel()
    {
        CancelInvoke("Typing");
    }

    /// <summary>
    /// Only one callback is kept; a later call replaces the earlier one.
    /// </summary>
    public void AddCompleteListener(UnityAction callBack)
    {
        action = callBack;
    }
}

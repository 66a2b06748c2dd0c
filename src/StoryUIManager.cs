/*
 * Runs the story panel's typewriter intro and the step that follows it. Awake finds the child
 * objects and wires two callbacks: when the typewriter completes, the guide appears and isEnd is
 * set, and the close button then opens the message panel and sets isOpen, but only once isEnd is
 * true. A pointer press before both flags are set jumps the typing to its end through EndWrite.
 * Once both are set, a press loads the Order or Index scene by tutorial state. StartWrite is
 * called from outside to begin typing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class StoryUIManager : MonoBehaviour, IPointerDownHandler
{
    private bool isEnd = false;
    private bool isOpen = false;
    private Button imgClose;
    private Typewriter typewriter;
    private ShrinkText textStory;

    private void Awake()
    {
        init();
    }

    void init()
    {
        Transform tranTextStory = transform.Find("textStory");
        Transform tranImgClose = transform.Find("imgClose");
        Transform guideTrans = transform.Find("imgGuide");
        imgClose = tranImgClose.GetComponent<Button>();
        typewriter = tranTextStory.GetComponent<Typewriter>();
        textStory = tranTextStory.GetComponent<ShrinkText>();

        textStory.text = dorlaTor.LangManager.GetTextItem(244);
        imgClose.onClick.AddListener(() =>
        {
            if (isEnd)
            {
                OpenMessage();
                // isOpen follows OpenMessage, so only a press after the message is shown leaves
                // the scene.
                isOpen = true;
            }

        });

        typewriter.AddCompleteListener(() =>
        {
            guideTrans.gameObject.SetActive(true);
            isEnd = true;
        });

    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (isEnd && isOpen)
        {
            if (Singleton<CharInfo>.Instance.IsTutorialInit())
            {
                qhUtil.Misc.LoadScene("Order");
            }
            else
            {
                qhUtil.Misc.LoadScene("Index");
            }
        }
        else
        {
            typewriter.EndWrite();
        }
    }

    public void StartWrite()
    {
        // The ShrinkText is disabled before typing starts.
        textStory.setEnable(false);
        typewriter.StartWrite();
    }

    public void OpenMessage()
    {
        Transform imgOpen = transform.Find("imgOpen");

        Transform imgGuide = transform.Find("imgGuide");

        Transform tranText = transform.Find("imgOpen/text");
        Transform tranTextContinue = transform.Find("textNext");
        Transform tranContinue = transform.Find("textContinue");

        Text text = tranText.GetComponent<Text>();
        Text textNext = tranTextContinue.GetComponent<Text>();
        Text textContinue = tranContinue.GetComponent<Text>();

        // Localized text may hold a literal backslash-n, which is turned into a real line break
        // here.
        text.text = dorlaTor.LangManager.GetTextItem(245).Replace("\\n", "\n");
        textNext.text = dorlaTor.LangManager.GetTextItem(246);
        textContinue.text = dorlaTor.LangManager.GetTextItem(269);

        imgOpen.gameObject.SetActive(true);
        tranTextContinue.gameObject.SetActive(true);
        tranContinue.gameObject.SetActive(true);

        imgGuide.gameObject.SetActive(false);
    }
}

/*
 * Shows the title page for a step, with the title set by id and a back button that loads the
 * "Index" scene. Show fades the CanvasGroup in and runs the callback when the fade ends. Hide
 * makes the page fully visible and blocking at once, holds it for stayTime, then fades it out.
 * Neither method stops an earlier coroutine, so overlapping calls run together.
 */
using System.Collections;
using DG.Tweening;
using dorlaTor;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using qhUtil;

public class StepFrontPage : MonoBehaviour {
    public CanvasGroup _canvasGrop;
    public MultiLangText txtTitle;
    public Button backBtn;
    public Text  textTitle;
    public float disappearTime = 0.5f;
    public float stayTime = 1.5f;

    void Start () {
        backBtn.onClick.AddListener( onBackBtnClicked);
    }

    public void setUp(int id_)
    {
        txtTitle.setId(id_);
        // Only for Simplified Chinese is textTitle passed through LangUtil.AutoLineFeed with
        // argument 1.
        if (dorlaTor.LangSetting.Current == LanguageID.ChineseSimplified)
        {
            textTitle.text = LangUtil.AutoLineFeed(textTitle.text, 1);
        }
    }
    
    /// <summary>
    /// Like PotMsg, this fade leaves other tweens running.
    /// </summary>
    IEnumerator Show(UnityAction onComplete = null)
    {
        DOTween.To(() => _canvasGrop.alpha, x => _canvasGrop.alpha = x, 1, disappearTime).OnComplete( () =>
        {
            if (onComplete != null)
            {
                onComplete();
            }
        });
         yield return new WaitForSeconds(stayTime);
    }

    public void ShowPage(UnityAction onComplete = null)
    {
        StartCoroutine(Show(onComplete));
    }
    public void HidePage(UnityAction onComplete = null)
    {
        
        StartCoroutine(Hide(onComplete));
    }
    IEnumerator Hide(UnityAction onComplete = null)
    {
       
        _canvasGrop.alpha = 1f;
        // The page blocks clicks to the scene behind while it is held and while it fades.
        _canvasGrop.blocksRaycasts = true;
        yield return new WaitForSeconds(stayTime);
        DOTween.To(() => _canvasGrop.alpha, x => _canvasGrop.alpha = x, 0, disappearTime).OnComplete( () =>
        {
            if (onComplete != null)
            {
                onComplete();
            }
            // Blocking is lifted only after the callback has run, so the scene stays unclickable
            // until the next step is set up.
            _canvasGrop.blocksRaycasts = false;
        });
    }

    private void onBackBtnClicked()
    {
        Misc.LoadScene("Index");
    }
}

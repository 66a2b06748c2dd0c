/*
 * Runs a clickable info panel that fades a CanvasGroup in and out with DOTween and fills two
 * multi-language texts from ids given to setUp. Show and Hide both stop every running DOTween
 * tween first, then tween alpha over disappearTime. Raycast blocking changes only when a fade
 * completes. A click hides the panel, and the step scripts hook onFadeOut to move on.
 */
using DG.Tweening;
using dorlaTor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class MsgInfo : MonoBehaviour,IPointerClickHandler
{
    public CanvasGroup _canvasGrop;
    public UnityAction onFadeOut;
    public UnityAction onFadeIn;
    public RectTransform childRec;
    public float disappearTime = 0.5f;

    public dorlaTor.MultiLangText txtContent;
    public dorlaTor.MultiLangText txtTitle;
    public void setUp(int contentId_,int titleId_)
    {
        txtContent.setId(contentId_);
        txtTitle.setId(titleId_);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Hide();
    }

    public void Show(UnityAction onComplete = null)
    {
        // KillAll stops every DOTween tween, not only this panel's, so a half-run Hide ends
        // without its completion callback.
        DOTween.KillAll();
        DOTween.To(() => _canvasGrop.alpha, x => _canvasGrop.alpha = x, 1, disappearTime).OnComplete( () =>
        {
           _canvasGrop.blocksRaycasts = true;
                // A callback passed in replaces onFadeIn for this call; the stored one runs only
                // when none is given.
                if (onComplete != null)
                {
                    onComplete();
                }
                else if(onFadeIn!=null)
                {
                    onFadeIn();
                }
        });
    }

    public void Hide(UnityAction onComplete = null)
    {
        DOTween.KillAll();
        DOTween.To(() => _canvasGrop.alpha, x => _canvasGrop.alpha = x, 0, disappearTime).OnComplete( () =>
        {
            _canvasGrop.blocksRaycasts = false;
                if (onComplete != null)
                {
                    onComplete();
                }
                else if(onFadeOut!=null)
                {
                    onFadeOut();
                }
        });
    }
}

/*
 * Shows a short message with a text set by id and fades a CanvasGroup in or out. ShowPage and
 * HidePage stop this component's coroutines, then start the matching one. Show kills only tweens
 * tagged with this CanvasGroup and fades in. Hide finishes every tween at once, holds the message
 * fully visible for stayTime and then fades it out.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using dorlaTor;
using UnityEngine;
using UnityEngine.Events;

public class PotMsg : MonoBehaviour
{
    public CanvasGroup _canvasGrop;
    public MultiLangText msg;
    public float disappearTime = 0.5f;
    public float stayTime = 1.5f;
    public void setUp(int id_)
    {
        msg.setId(id_);
    }

    IEnumerator Show(UnityAction onComplete = null)
    {
        DOTween.Kill(_canvasGrop);
        // SetTarget tags the tween with the CanvasGroup, which is what lets
        // DOTween.Kill(_canvasGrop) find it on the next Show.
        DOTween.To(() => _canvasGrop.alpha, x => _canvasGrop.alpha = x, 1, disappearTime).SetTarget(_canvasGrop).OnComplete( () =>
        {
            if (onComplete != null)
            {
                onComplete();
            }
        });
        // Nothing follows this wait; the callback runs from the tween, not from the coroutine.
        yield return new WaitForSeconds(stayTime);
    }

    public void ShowPage(UnityAction onComplete = null)
    {
        StopAllCoroutines();
        StartCoroutine(Show(onComplete));
    }
    public void HidePage(UnityAction onComplete = null)
    {
        StopAllCoroutines();
        StartCoroutine(Hide(onComplete));
    }
    IEnumerator Hide(UnityAction onComplete = null)
    {
        // CompleteAll jumps every DOTween tween to its end, not only this one, and runs their
        // completion callbacks.
        DOTween.CompleteAll();
        _canvasGrop.alpha = 1f;
        yield return new WaitForSeconds(stayTime);
        DOTween.To(() => _canvasGrop.alpha, x => _canvasGrop.alpha = x, 0, disappearTime).SetTarget(_canvasGrop).OnComplete( () =>
        {
            if (onComplete != null)
            {
                onComplete();
            }

        });
       
    }
}

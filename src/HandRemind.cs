/*
 * Shows a hint image at a screen position and fades it through the CanvasGroup alpha. setUp picks
 * the sprite and position, ShowPage fades in, and HidePage shows it fully, then fades it out after
 * stayTime.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HandRemind : MonoBehaviour
{
    public CanvasGroup _canvasGrop;
    public Sprite[] handPicArr;
    public Image pic;
    public float disappearTime = 0.2f;
    public float stayTime = 1f;
    public void setUp(int handPicIndex, Vector3 Pos)
    {
        pic.overrideSprite = handPicArr[handPicIndex];
        transform.position = Pos;
    }


    IEnumerator Show(UnityAction onComplete = null)
    {
        //设置为显示
        DOTween.CompleteAll();
        DOTween.To(() => { return _canvasGrop.alpha; }, x => { _canvasGrop.alpha = x; }, 1, disappearTime).OnComplete(() =>
          {
              if (onComplete != null)
                  onComplete();
          });
        yield return new WaitForSeconds(stayTime);
    }
    public void ShowPage(UnityAction onComplete = null)
    {
        // Stops any Show or Hide coroutine still running on this component before starting a new
        // one.
        StopAllCoroutines();
        StartCoroutine(Show(onComplete));
    }

    public void HidePage(UnityAction onComplete = null)
    {
        //播放线性动画  后播放协程
        DOTween.CompleteAll();
        StartCoroutine(Hide(onComplete));//这个一旦开始 将会导致又被开启
    }
    IEnumerator Hide(UnityAction onComplete = null)
    {
        // With the default field values the hint stays fully visible for 1 s, fades over 0.2 s,
        // and only then calls onComplete.
        _canvasGrop.alpha = 1;
        yield return new WaitForSeconds(stayTime);
        DOTween.To(() => { return _canvasGrop.alpha; }, x => { _canvasGrop.alpha = x; }, 0, disappearTime).OnComplete(() =>
          {
              if (onComplete != null)
                  onComplete();
          });
    }
}

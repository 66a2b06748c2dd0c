/*
 * Each time the object is enabled, scales it from 2 down to 1 over 0.4 seconds with an ease-in.
 */
using DG.Tweening;
using UnityEngine;

public class UIStarAnimation : MonoBehaviour
{
  void OnEnable()
  {
    GetComponent<RectTransform>().transform.localScale = new Vector3(2, 2, 0);
    DOTween.To(value => {
        GetComponent<RectTransform>().transform.localScale = new Vector3(value, value, 0);
    }, 2.0f, 1.0f, 0.4f).SetEase(Ease.InQuad);
  }
}

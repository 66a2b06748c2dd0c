/*
 * Fades this object's Text out over one second after a two-second delay, then deactivates the
 * object.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UITitle : MonoBehaviour
{
  // Use this for initialization
  void Start()
  {
    Text txt = this.gameObject.GetComponent<Text>();

    Tweener tw = txt.DOFade(0f, 1f).SetDelay(2f);

    tw.OnComplete(() =>
    {
      this.gameObject.SetActive(false);
    });
  }
}

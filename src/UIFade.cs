using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Waits 2 seconds, fades the image to transparent over 1 second, then hides the object.
/// </summary>
public class UIFade : MonoBehaviour
{
  // Use this for initialization
  void Start()
  {
    Image img = this.gameObject.GetComponent<Image>();

    Tweener tw = img.DOFade(0f, 1f).SetDelay(2f);

    tw.OnComplete(() =>
    {
      this.gameObject.SetActive(false);
    });
  }

  // Update is called once per frame
  void Update()
  {
  }
}

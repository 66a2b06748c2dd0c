/*
 * Scales the attached RectTransform uniformly from pinch input, keeping the scale between
 * fMinScale and fMaxScale.
 */
using qhInput;
using UnityEngine;
using UnityEngine.UI;

public class UIOrderZoom : ModelController
{
  const float cScaleLerpSpeed = 1.5f;
  RectTransform image;
  public float fMinScale = 1.0f;
  public float fMaxScale = 2.0f;
  float mCurrentScale = 1.0f;

  // Use this for initialization
  void Start()
  {
    image = gameObject.GetComponent<RectTransform>();
  }

  public override void injectZoomBegin(ArgPinch t)
  {
    // Starting from the current x scale lets each pinch continue from the previous result.
    mCurrentScale = image.localScale.x;
  }

  public override void injectZoomMove(ArgPinch t)
  {
    // Example: scale 1.5 with a pinch factor of 1.6 gives 2.4, clamped to 2.0 with the default
    // limits.
    mCurrentScale = mCurrentScale * t.mScale;
    mCurrentScale = Mathf.Clamp(mCurrentScale, fMinScale, fMaxScale);
    image.localScale = new Vector3(mCurrentScale, mCurrentScale);
  }

  public override void injectZoomEnd(ArgPinch t)
  {
    mCurrentScale = mCurrentScale * t.mScale;
    mCurrentScale = Mathf.Clamp(mCurrentScale, fMinScale, fMaxScale);
    image.localScale = new Vector3(mCurrentScale, mCurrentScale);
  }
}

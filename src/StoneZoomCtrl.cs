/*
 * Scales this object uniformly with pinch gestures, kept between fMinScale and fMaxScale. Zoom
 * begin reads the current scale, and each move or end event multiplies it by the gesture's scale
 * and clamps the result. Update runs a separate eased blend between two stored scales, but only
 * while mLerp_T is below 1.
 */
using UnityEngine;
using qhInput;

public class StoneZoomCtrl : ModelController
{
    //当前的缩放比率
    private float mCurrentScale = 1f;

    //间隙插值时缩放的起始点
    private float mSlerpBeginScale = 1f;

    //间隙插值时缩放的终点
    private float mSlerpEndScale = 1f;

    //间隙插值的参数
    private float mLerp_T = 1f;

    //插值速度
    private const float cScaleLerpSpeed = 1.5f;

    //最小缩放
    public float fMinScale = 0.5f;

    //最大缩放
    public float fMaxScale = 2f;


    private void Start()
    {

    }

    private void Update()
    {
        //Time.deltaTime在update和lateUpdate中值几乎相同，二个反复执行update和lateUpdate称为一个循环
        if (mLerp_T < 1.0f)
        {
            // The blend advances 1.5 per second, so it finishes in about two thirds of a second,
            // and t is capped at 1.
            mLerp_T += Time.deltaTime * cScaleLerpSpeed;
            if (mLerp_T > 1.0f)
            {
                mLerp_T = 1.0f;
            }
            float scale = Mathf.Lerp(mSlerpBeginScale, mSlerpEndScale, mLerp_T);
            transform.localScale = new Vector3(scale, scale, scale);
        }
    }

    //缩放
    public override void injectZoomBegin(ArgPinch t)
    {
        if (enabled)
        {
            // Reading the scale at zoom start keeps a new pinch from jumping back to an older
            // value.
            mCurrentScale = transform.localScale.x;
        }
    }

    public override void injectZoomMove(ArgPinch t)
    {
        if (enabled)
        {
            // Each event compounds the scale: 1.2 × 1.1 gives 1.32.
            mCurrentScale = mCurrentScale * t.mScale;

            // Clamping each step means that overshooting to 2.2 stores 2, and later factors start
            // from there.
            mCurrentScale = Mathf.Clamp(mCurrentScale, fMinScale, fMaxScale);

            //等比放缩           

            transform.localScale = new Vector3(mCurrentScale, mCurrentScale, mCurrentScale);
        }
    }

    public override void injectZoomEnd(ArgPinch t)
    {
        if (enabled)
        {
            // The end event applies one more factor under the same clamp.
            mCurrentScale = mCurrentScale * t.mScale;
            mCurrentScale = Mathf.Clamp(mCurrentScale, fMinScale, fMaxScale);
            //插值于最大最下之间
            transform.localScale = new Vector3(mCurrentScale, mCurrentScale, mCurrentScale);
        }
    }
}

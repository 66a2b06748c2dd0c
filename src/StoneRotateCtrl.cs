/*
 * Rotates this object on every drag about an axis taken from the inverted screen delta, scaling
 * the turn by cRotateScale and ignoring deltas whose axis length is at most 0.01.
 */
using UnityEngine;
using qhUtil;

public class StoneRotateCtrl : ModelController
{
    public float cRotateScale = 0.0015f;
    public override void injectTouchMove(qhInput.ArgTouch t)
    {

        //方向取反
        t.mDeltaPosition *= -1f;

        //求出物体的转动轴和角度
        Vector3 rotAxis = Misc.RotAxisOfScreenDeltaMove(t.mDeltaPosition);

        float rotRad = rotAxis.magnitude;

        // 如果角度小于0.01，则当作噪声点处理不进行转动
        if (rotRad > 0.01f)
        {

            Vector3 axis = rotAxis.normalized;
            transform.RotateAround(axis, rotRad * cRotateScale);

        }
    }
}

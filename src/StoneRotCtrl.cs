/*
 * Drags rotate this object freely about an axis derived from each screen movement. On release,
 * physics takes over, and a torque that matches the final swipe's speed keeps it spinning. The
 * Rigidbody is kinematic while a finger is down so manual rotation is not overridden. mNegtiveY
 * flips both the drag and the fling direction.
 */
using UnityEngine;
using System.Collections.Generic;
using qhInput;
using qhUtil;

public class StoneRotCtrl : ModelController
{
    //拖动时旋转角度的比率
    private const float cRotateScale = 0.0015f;

    //根据haptic计算出的最后速度方向
    private const float cTouchBackTraceTime = 0.5f;


    private UnityEngine.Rigidbody mRigidBody;

    private Vector3 mRotAxis = new Vector3(0, 0, 0);

    public bool mNegtiveY = false;//通过平行空间进来的相反

    private void Start()
    {
        mRigidBody = gameObject.GetComponent<Rigidbody>();
    }

    private void Update()
    {
    }

    public override void injectTouchBegin(ArgTouch t)
    {
        if (enabled)
        {
            if (mRigidBody != null)
            {
                mRigidBody.isKinematic = true;
            }
            //防止马上松手时没产生拖动事件没有旋转轴
            mRotAxis.Set(0.0f, 0.0f, 0.0f);
        }
    }



    public override void injectTouchMove(ArgTouch t)
    {
        if (enabled)
        {
            if (mNegtiveY)
            {
                // This negates the delta on the ArgTouch object that was passed in.
                t.mDeltaPosition *= -1f;
            }

            // The vector's direction is used as the rotation axis, and its length as the turn
            // amount.
            Vector3 axis = Misc.RotAxisOfScreenDeltaMove(t.mDeltaPosition);
            float rotRad = axis.magnitude;
            // Movements below 0.01 count as noise and leave the previous axis in place.
            if (rotRad > 0.01f)
            {
                mRotAxis = axis.normalized;
                transform.RotateAround(mRotAxis, rotRad * cRotateScale);
            }
        }
    }

    public override void injectTouchEnd(List<ArgTouch> tl)
    {
        if (enabled && (mRigidBody != null))
        {
            mRigidBody.isKinematic = false;
            int tailIndex = tl.Count - 1;
            // tl holds the touch's samples; the last one marks where the finger lifted.
            ArgTouch tail = tl[tailIndex];
            // The returned index selects the sample that starts the final swipe, with
            // cTouchBackTraceTime passed as the time window.
            int turningPoint = Misc.GetFinalTurningPoint(tl, cTouchBackTraceTime);
            ArgTouch tTP = tl[turningPoint];
            // Flipped like the drag deltas, so the spin goes the way the drag turned it.
            Vector2 deltaPosition = (tail.mPosition - tTP.mPosition) * (mNegtiveY ? -1f : 1f);
            float dTimestamp = tail.mTimeStamp - tTP.mTimeStamp;

            // Samples less than 0.01 seconds apart are skipped so the speed is not divided by a
            // tiny time.
            if (dTimestamp > 0.01f)
            {
                Vector3 axis = Misc.RotAxisOfScreenDeltaMove(deltaPosition);
                mRotAxis = axis.normalized;
                float dRad = deltaPosition.magnitude;
                //距离*角度转换系数/时间 = 角速度
                float angularSpeed = dRad * cRotateScale / dTimestamp;

                float angularSpeedScale = 1f;
                float fixedStep = Time.fixedDeltaTime;
                // Dividing by the fixed step makes one physics step of this force add roughly
                // angularSpeed, scaled by the body's inertia. With a step of 0.02, a speed of 3
                // becomes a torque of 150.
                float torqueMag = angularSpeedScale * angularSpeed / fixedStep;

                Vector3 v = mRotAxis * torqueMag;
                mRigidBody.AddTorque(v, ForceMode.Force);
            }
        }

    }
}

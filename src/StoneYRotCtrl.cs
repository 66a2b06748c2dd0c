/*
 * Horizontal drags spin this object about its local up axis, and a sound plays once per drag after
 * enough movement. On release, the sound stops, and a torque about world up from the last moment
 * of the swipe keeps it turning. The Rigidbody is kinematic while a finger is down. Touch begin
 * resets the per-drag sound state.
 */
using UnityEngine;
using System.Collections.Generic;
using qhInput;
using qhUtil;

public class StoneYRotCtrl : ModelController
{
    //拖动时旋转角度的比率
    private const float cRotateScale = 0.15f;

    //根据haptic计算出的最后速度方向
    private const float cTouchBackTraceTime = 0.1f;

    //滑动多少才发出声音
    private const float cMinMoveWithVoiceDis = 30f;

    private UnityEngine.Rigidbody mRigidBody;

    public AudioSource turnAudio;

    private bool hasPlayed;//单次滑动中是否已发出声音
    private float curMoveDis;//当前滑动的距离

    //以y轴，水平方向为旋转轴
    private Vector3 mRotAxis = Vector3.up;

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
            hasPlayed = false;
            curMoveDis = 0;
        }
    }

    public override void injectTouchMove(ArgTouch t)
    {
        if (enabled)
        {
            //只y轴旋转,转动方向与x相反
            float x = -t.mDeltaPosition.x;

            //播放声音
            curMoveDis += Mathf.Abs(t.mDeltaPosition.x);
            if (!hasPlayed && curMoveDis >= cMinMoveWithVoiceDis)
            {
                turnAudio.Play();
                hasPlayed = true;
            }

            // The angle is in degrees, so a 10-pixel drag to the right turns the object -1.5
            // degrees.
            transform.Rotate(mRotAxis, x * cRotateScale);
        }
    }

    public override void injectTouchEnd(List<ArgTouch> tl)
    {
        // The sound is stopped even when the component is disabled.
        turnAudio.Stop();

        if (enabled && (mRigidBody != null))
        {
            mRigidBody.isKinematic = false;
            int tailIndex = tl.Count - 1;
            ArgTouch tail = tl[tailIndex];
            // The returned index selects the sample that starts the last cTouchBackTraceTime of
            // the touch.
            int turningPoint = Misc.FindDurationTouchPoint(tl, cTouchBackTraceTime);
            ArgTouch tTP = tl[turningPoint];
            Vector2 deltaPosition = tail.mPosition - tTP.mPosition;
            float dTimestamp = tail.mTimeStamp - tTP.mTimeStamp;

            if (dTimestamp > 0.01f)
            {
                // Only horizontal motion counts, negated to match the drag's turning direction.
                float dRad = -deltaPosition.x;
                //距离*角度转换系数/时间 = 角速度
                float angularSpeed = dRad * cRotateScale / dTimestamp;

                float angularSpeedScale = 1f;
                float fixedStep = Time.fixedDeltaTime;
                float torqueMag = angularSpeedScale * angularSpeed / fixedStep;

                Vector3 v = mRotAxis * torqueMag;
                mRigidBody.AddTorque(v, ForceMode.Force);
            }
        }

    }
}

/*
 * Spins the object around the world Y axis and can let it coast to a stop. State Normal turns at
 * mRotateSpeed degrees per second. EnableRotate(false) switches to SlowDown, where the speed falls
 * linearly to zero over mDownTimer seconds before the state becomes Stop.
 */
using UnityEngine;

public class RotateYAxis : MonoBehaviour
{
    public float mRotateSpeed = 30.0f;

    private float mCurRotateSpeed;
    public float mDownTimer = 1.5f;
    /// <summary>
    /// Recomputed on each slow-down as mRotateSpeed / mDownTimer; 30 / 1.5 gives 20 degrees per
    /// second squared.
    /// </summary>
    private float mDownAcc = 15.0f;
    private State mState;

    // Use this for initialization
    void Start()
    {
        EnableRotate(true);
    }

    // Update is called once per frame
    void Update()
    {
        switch (mState)
        {
            case State.Stop:
                break;
            case State.Normal:
                {
                    transform.Rotate(Vector3.up, Time.deltaTime * mRotateSpeed, Space.World);
                    break;
                }
            case State.SlowDown:
                {
                    // The check comes before the decrement, so the object still turns one frame at
                    // a small positive speed and stops on the frame after the speed drops below
                    // zero.
                    if (mCurRotateSpeed < 0.0f)
                    {
                        mState = State.Stop;
                    }
                    else
                    {
                        transform.Rotate(Vector3.up, Time.deltaTime * mCurRotateSpeed, Space.World);
                    }
                    mCurRotateSpeed -= mDownAcc * Time.deltaTime;
                    break;
                }
        }
    }

    /// <summary>
    /// Unity also calls Reset in the editor when the component is added or reset. A speed of 0
    /// makes later Normal rotation and slow-downs turn nothing until mRotateSpeed is set again.
    /// </summary>
    public void Reset()
    {
        mRotateSpeed = 0;
        transform.eulerAngles = new Vector3(0, -75, 0);
    }

    public void EnableRotate(bool b)
    {
        if (b)
        {
            mState = State.Normal;
        }
        else
        {
            // Only a Normal rotation starts a slow-down; false while slowing or stopped keeps the
            // current state.
            if (mState == State.Normal)
            {
                mState = State.SlowDown;
                mCurRotateSpeed = mRotateSpeed;
                mDownAcc = mRotateSpeed / mDownTimer;
            }
        }
    }

    enum State
    {
        Stop = 0,
        Normal,
        SlowDown
    }
}

/*
 * Interpolates a float from a start value to an end value over a duration, advanced by calling
 * Update once per frame. mLerpV packs from, to and rate (1/duration) into x, y and z, and mLerpT
 * is the progress from 0 to 1. CurrentValue carries the interpolated value in x and the progress
 * in y.
 */
using UnityEngine;

public class Lerp0To1
{
    public bool LastArriveEnd { get; private set; }

    public Vector2 CurrentValue { get; private set; }

    public bool InProgress { get { return mLerpT < 1.0f; } }

    public bool Increasing { get { return ( mLerpV.x < mLerpV.y); } }

    Vector3 mLerpV;

    float mLerpT = 1.0f;

    public Lerp0To1()
    {
        mLerpT = 1.0f;
        LastArriveEnd = false;
    }

    void calcLerp()
    {
        Vector2 vRst;
        vRst.x = mLerpV.x + (mLerpV.y - mLerpV.x) * mLerpT;
        vRst.y = mLerpT;
        CurrentValue = vRst;
    }

    public bool Update()
    {
        // LastArriveEnd is cleared on every call, so it and the return value are true only on the
        // frame where progress reaches 1.
        LastArriveEnd = false;

        if (mLerpT < 1.0f)
        {
            // Duration 0.5 gives rate 2; at 60 fps progress rises by about 0.033 per frame and
            // reaches 1 after about 30 frames.
            mLerpT += UnityEngine.Time.deltaTime * mLerpV.z;
            if (mLerpT > 1.0f)
            {
                mLerpT = 1.0f;
            }

            calcLerp();
            LastArriveEnd = !InProgress;

            return LastArriveEnd;
        }
        else
        {
            return false;
        }
    }

    public void StartLerp(float from_, float to_, float duration_)
    {
        mLerpV.x = from_;
        mLerpV.y = to_;

        // A zero duration or equal endpoints finish at once; LastArriveEnd is set here, but the
        // next Update clears it and returns false.
        if (duration_ == 0 || from_ == to_)
        {
            mLerpV.z = 0;
            LastArriveEnd = true;
            mLerpT = 1.0f;
        }
        else
        {
            mLerpV.z = 1.0f / duration_;
            LastArriveEnd = false;
            mLerpT = 0.0f;
        }

        calcLerp();
    }

    public void StopLerp()
    {
        // calcLerp runs before progress is forced to 1, so CurrentValue keeps the value from the
        // moment of stopping.
        calcLerp();
        mLerpT = 1.0f;
        LastArriveEnd = false;
    }
}

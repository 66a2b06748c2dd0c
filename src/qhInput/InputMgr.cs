using System.Collections.Generic;
using UnityEngine;
using qhEvent;

namespace qhInput
{
    /// <summary>
    /// A one-finger tap: where the finger was released.
    /// </summary>
    public class ArgTap
    {
        public Vector2 mPosition;
    }

    /// <summary>
    /// One sample of a one-finger drag. A class, so controllers may change mDeltaPosition for the
    /// listeners after them.
    /// </summary>
    public class ArgTouch
    {
        public int mFingureId;
        public Vector2 mPosition;
        public Vector2 mDeltaPosition;
        public float mTimeStamp;
    }

    /// <summary>
    /// One step of a two-finger pinch: the finger distance divided by the previous one.
    /// </summary>
    public class ArgPinch
    {
        public float mScale;
    }

    /// <summary>
    /// Turns the touches of each frame into tap, drag and pinch events fired through GlobalEvent.
    /// A press starts a drag; a release close to where it began and soon after is a tap, any other
    /// release ends the drag with all its samples. Two fingers make a pinch.
    /// </summary>
    public class InputMgr : MonoBehaviour
    {
        const float cTapMaxDistance = 20f;
        const float cTapMaxTime = 0.3f;

        int mViewWidth;
        int mViewHeight;

        List<ArgTouch> mDrag;
        Vector2 mDragStart;
        float mDragStartTime;
        bool mPinching;
        float mPinchDistance;

        public int ViewWidth { get { return mViewWidth; } }
        public int ViewHeight { get { return mViewHeight; } }

        public void onViewResize(int width, int height)
        {
            mViewWidth = width;
            mViewHeight = height;
        }

        void Update()
        {
            int count = Input.touchCount;
            if (count >= 2)
            {
                UpdatePinch(Input.GetTouch(0), Input.GetTouch(1));
                return;
            }
            if (mPinching)
            {
                mPinching = false;
                GlobalEvent.fire(ID.input_pinch_end, this, new ArgPinch { mScale = 1f });
            }
            if (count == 1)
            {
                UpdateDrag(Input.GetTouch(0));
            }
            else if (mDrag != null)
            {
                // The finger went away without an end phase.
                EndDrag(mDrag[mDrag.Count - 1].mPosition);
            }
        }

        void UpdateDrag(Touch t)
        {
            switch (t.phase)
            {
                case TouchPhase.Began:
                    mDragStart = t.position;
                    mDragStartTime = Time.time;
                    mDrag = new List<ArgTouch>();
                    GlobalEvent.fire(ID.input_drag_start, this, Sample(t, Vector2.zero));
                    break;
                case TouchPhase.Moved:
                    if (mDrag == null)
                    {
                        return;
                    }
                    GlobalEvent.fire(ID.input_drag_move, this, Sample(t, t.deltaPosition));
                    break;
                case TouchPhase.Ended:
                case TouchPhase.Canceled:
                    if (mDrag == null)
                    {
                        return;
                    }
                    EndDrag(t.position);
                    break;
            }
        }

        ArgTouch Sample(Touch t, Vector2 delta)
        {
            var sample = new ArgTouch { mFingureId = t.fingerId, mPosition = t.position, mDeltaPosition = delta, mTimeStamp = Time.time };
            mDrag.Add(sample);
            return sample;
        }

        void EndDrag(Vector2 position)
        {
            var drag = mDrag;
            mDrag = null;
            bool near = (position - mDragStart).magnitude <= cTapMaxDistance;
            bool soon = Time.time - mDragStartTime <= cTapMaxTime;
            if (near && soon)
            {
                GlobalEvent.fire(ID.input_tap, this, new ArgTap { mPosition = position });
                return;
            }
            ArgTouch last = drag[drag.Count - 1];
            // The history ends at the release time, so a drag that rests before it lifts ends with no speed.
            if (last.mPosition != position || last.mTimeStamp < Time.time)
            {
                drag.Add(new ArgTouch { mFingureId = last.mFingureId, mPosition = position, mDeltaPosition = position - last.mPosition, mTimeStamp = Time.time });
            }
            GlobalEvent.fire(ID.input_drag_end, this, drag);
        }

        void UpdatePinch(Touch a, Touch b)
        {
            if (mDrag != null)
            {
                // A second finger turns the drag into a pinch; the drag ends where it was.
                var drag = mDrag;
                mDrag = null;
                GlobalEvent.fire(ID.input_drag_end, this, drag);
            }
            float distance = Vector2.Distance(a.position, b.position);
            if (!mPinching)
            {
                mPinching = true;
                mPinchDistance = distance;
                GlobalEvent.fire(ID.input_pinch_start, this, new ArgPinch { mScale = 1f });
                return;
            }
            if (a.phase == TouchPhase.Ended || b.phase == TouchPhase.Ended || a.phase == TouchPhase.Canceled || b.phase == TouchPhase.Canceled)
            {
                mPinching = false;
                GlobalEvent.fire(ID.input_pinch_end, this, new ArgPinch { mScale = 1f });
                return;
            }
            if (mPinchDistance > 0f && distance != mPinchDistance)
            {
                float scale = distance / mPinchDistance;
                mPinchDistance = distance;
                GlobalEvent.fire(ID.input_pinch_move, this, new ArgPinch { mScale = scale });
            }
        }
    }
}

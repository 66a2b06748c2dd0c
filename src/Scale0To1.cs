/*
 * Grows the object's uniform scale from 0.1 to 1 over about two thirds of a second using Lerp0To1,
 * then disables itself.
 */
using UnityEngine;

public class Scale0To1 : MonoBehaviour
{
    Lerp0To1 mLerp = new Lerp0To1();

    // Use this for initialization
    void Start()
    {
        float init_val = 0.1f;
        mLerp.StartLerp(init_val, 1.0f, 0.666667f);
        transform.localScale = new Vector3(init_val, init_val, init_val);
    }

    void Update()
    {
        bool end = mLerp.Update();

        if (mLerp.InProgress)
        {
            float currV = mLerp.CurrentValue.x;

            transform.localScale = new Vector3(currV, currV, currV);
        }
        else if (end)
        {
            float currV = mLerp.CurrentValue.x;

            transform.localScale = new Vector3(currV, currV, currV);
            this.enabled = false;
        }
    }

    public void StopScale()
    {
        // The scale stays at the last value applied in Update.
        mLerp.StopLerp();
        this.enabled = false;
    }
}

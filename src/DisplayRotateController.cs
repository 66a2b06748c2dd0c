/*
 * Spins this object about its local up axis on its own, and lets a horizontal drag turn it by
 * hand. Touches count only inside a vertical band of the screen. A touch that begins inside the
 * band stops the automatic spin, and any touch end restarts it, even one that began outside the
 * band.
 */
using UnityEngine;
using System.Collections.Generic;
using qhInput;

public class DisplayRotateController : ModelController
{
    public float mRotateSpeed = 300;

    private bool canAutoRotate = true;



    public override void injectTouchBegin(qhInput.ArgTouch t)
    {
        if (enabled&&CheckPosition(t))
        {
            canAutoRotate = false;
        }
    }
    public override void injectTouchMove(qhInput.ArgTouch t)
    {
        if (enabled && CheckPosition(t))
        {
            // Each pixel of horizontal drag turns the object half a degree the opposite way.
            transform.Rotate(Vector3.up, -t.mDeltaPosition.x * 0.5f, Space.Self);
        }
    }

    public override void injectTouchEnd(List<ArgTouch> tl)
    {
        if (enabled)
        {
            canAutoRotate = true;
        }
    }

    private bool CheckPosition(qhInput.ArgTouch t) {
        float width = Camera.main.pixelWidth;
        
        float height = Camera.main.pixelHeight;
        
        // The band lies strictly between 20% and 70% of the screen height, so on a screen 1000
        // pixels high, y must fall between 200 and 700.
        float minHeight=0.2f*height;

        float maxHeight=0.7f*height;

        Vector2 pos = t.mPosition;

        if (minHeight<pos.y&&pos.y<maxHeight)
        {
            return true;
        }

        return false;

    }





    private void Update()
    {
        if (canAutoRotate)
        {
            // The object turns mRotateSpeed degrees per second, independent of frame rate.
            transform.Rotate(Vector3.up, Time.deltaTime * mRotateSpeed, Space.Self);
        }

       
    }
}

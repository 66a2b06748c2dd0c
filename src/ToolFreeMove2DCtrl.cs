/*
 * Drags this object by the touch delta in screen space and converts the result back to world
 * space. It is clamped inside the camera's visible world rectangle, which is captured each time
 * the component is enabled.
 */
using UnityEngine;

public class ToolFreeMove2DCtrl : ModelController
{
    private const float cBorderIndent = 0.1f;


    private Transform mainTrans;
    private SpriteRenderer sprite;
    private Vector2 minViewPos, maxViewPos;

    private Vector2 diffVec, curOffset, minPos, maxPos;

    private Vector3 pos;


    private void OnEnable()
    {


        // The viewport corners (0,0) and (1,1) give the world bounds. They are computed only on
        // enable, so later camera moves do not update them.
        minViewPos = Camera.main.ViewportToWorldPoint(new Vector3(0, 0));
        maxViewPos = Camera.main.ViewportToWorldPoint(new Vector3(1, 1));


    }

    public override void injectTouchMove(qhInput.ArgTouch t)
    {
        if (enabled)
        {

            minPos = minViewPos;

            maxPos = maxViewPos;

            // Projecting to the screen keeps the original screen depth, so only the pixel offset
            // changes and the object stays at the same distance from the camera.
            pos = Camera.main.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(transform.localPosition) + new Vector3(t.mDeltaPosition.x, t.mDeltaPosition.y, 0));

            

            if (pos.x < minPos.x)
            {
                pos.x = minPos.x;
            }
            else if (pos.x > maxPos.x)
            {
                pos.x = maxPos.x;
            }


            if (pos.y < minPos.y)
            {
                pos.y = minPos.y;
            }
            else if (pos.y > maxPos.y)
            {
                pos.y = maxPos.y;
            }

            transform.position = pos;
        }
    }



}

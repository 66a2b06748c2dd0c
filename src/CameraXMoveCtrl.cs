/*
 * Pans the main camera horizontally with touch drags while keeping the view inside the horizontal
 * extent of a sprite. OnEnable computes the allowed camera x range once from the sprite's scaled
 * width and the view's half width. The drag handler moves against the drag and clamps to that
 * range.
 */
using UnityEngine;

public class CameraXMoveCtrl : ModelController
{
    private const float cMoveScaleX = 1f;

    public Transform focusSprite;
    private float minPos;
    private float maxPos;

    private Transform camTrans;

    private void OnEnable()
    {
        // Orthographic half height times aspect gives half width: size 5 at 1920x1080 gives about
        // 8.89.
        float halfViewWidth = (Camera.main.orthographicSize * Camera.main.pixelWidth) / (Camera.main.pixelHeight);
        // The camera stops where its right edge meets the sprite's right edge; minPos mirrors this
        // for the left edge.
        maxPos = focusSprite.position.x + focusSprite.GetComponent<SpriteRenderer>().size.x * focusSprite.localScale.x / 2 - halfViewWidth;
        minPos = focusSprite.position.x - focusSprite.GetComponent<SpriteRenderer>().size.x * focusSprite.localScale.x / 2 + halfViewWidth;

        camTrans = Camera.main.transform;
    }

    private void Update()
    {

    }

    public override void injectTouchMove(qhInput.ArgTouch t)
    {
        if (enabled)
        {
            // Subtracting the delta makes the scene follow the finger.
            float newPostionX = camTrans.position.x - t.mDeltaPosition.x * Time.deltaTime * cMoveScaleX;
            if (newPostionX < minPos)
            {
                newPostionX = minPos;
            }
            else if (newPostionX > maxPos)
            {
                newPostionX = maxPos;
            }
            camTrans.position = new Vector3(newPostionX, camTrans.position.y, camTrans.position.z);
        }
    }
}

using UnityEngine;
using DG.Tweening;
/// <summary>
/// Bobs a hint arrow back and forth along its pointing direction for as long as it is active.
/// </summary>
public class UITutorialHint : MonoBehaviour
{
    private RectTransform ImageRect;
    public float duration = 1f;
    public float offset = 10;


    private void Awake()
    {
        ImageRect = gameObject.GetComponent<RectTransform>();
    }

    private void OnEnable()
    {

        // The start position is read on every enable, so moving the arrow between enables changes
        // where the loop starts.
        Vector2 initPos = ImageRect.anchoredPosition;
        Vector2 movepos = Vector2.zero;
        // Rotations of 0, 90, 180 and 270 degrees, to the nearest degree, map to a direction; any
        // other angle leaves movepos at zero and the arrow moves toward the anchor origin.
        float angle = Mathf.Round(ImageRect.eulerAngles.z) % 360;
        if (angle == 0)
        {
            movepos = new Vector2(0, offset) + initPos;
        }
        else if (angle == 90)
        {
            movepos = new Vector2(-offset, 0) + initPos;
        }
        else if (angle == 180)
        {
            movepos = new Vector2(0, -offset) + initPos;
        }
        else if (angle == 270)
        {
            movepos = new Vector2(offset, 0) + initPos;
        }
        // Restart loops snap back to the start position each cycle; -1 means the loop never ends
        // until killed.
        ImageRect.DOAnchorPos(movepos, duration).SetLoops(-1, LoopType.Restart);

    }

    private void OnDisable()
    {
        // Killing the tween on disable stops a second loop from stacking up when the object is
        // enabled again.
        ImageRect.DOKill();
    }

}

/*
 * Drags movTrans with the touch. On each move, it casts a ray from the main camera through a point
 * offset from focusTrans. Each time the ray newly enters an object on the mask, the count at that
 * object's sibling index rises, and the object is hidden once its count reaches clearTimes.
 * isLastIn ensures one count per entry. The component disables itself when judgeObj has no active
 * children left.
 */
using UnityEngine;

public class ToolFreeMoveCtrl : ModelController
{
    private const float cMaxRayDis = 1e+10f;

    public Transform movTrans;
    public GameObject judgeObj;
    public LayerMask mask;

    public Transform focusTrans;
    public Vector3 focusOffset;

    public int clearTimes;
    private int[] times;
    private bool isLastIn;

    private Vector3 offsetPos;


    private void OnEnable()
    {

        // There is one counter per child of judgeObj. Counts are indexed by the hit object's
        // sibling index, which matches only when the collider is a direct child.
        times = new int[judgeObj.transform.childCount];
        times.Initialize();
        isLastIn = false;

        Vector3 offset = focusTrans.TransformDirection(focusOffset);
        // The direction is scaled component by component by the focus object's world scale.
        offsetPos = new Vector3(offset.x * focusTrans.lossyScale.x, offset.y * focusTrans.lossyScale.y, offset.z * focusTrans.lossyScale.z);


    }

    public override void injectTouchMove(qhInput.ArgTouch t)
    {
        if (enabled)
        {

            // The vertical delta is negated, unlike the horizontal one.
            movTrans.position = Camera.main.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(movTrans.localPosition) + new Vector3(t.mDeltaPosition.x, -t.mDeltaPosition.y, 0));

            RaycastHit hit;
            Ray ray = Camera.main.ScreenPointToRay(Camera.main.WorldToScreenPoint(focusTrans.position + offsetPos));
            bool isCol = Physics.Raycast(ray, out hit, cMaxRayDis, mask);
            if (isCol)
            {
                // Only the frame on which the ray enters counts; staying on a target adds nothing
                // until the ray leaves and comes back.
                if (!isLastIn)
                {
                    times[hit.transform.GetSiblingIndex()]++;
                    if (times[hit.transform.GetSiblingIndex()] >= clearTimes)
                    {

                        hit.transform.gameObject.SetActive(false);
                    }


                    isLastIn = true;




                    // Without inactive objects, the list holds judgeObj itself plus its active
                    // descendants, so a length of 1 or less means every child has been hidden.
                    Transform[] trans = judgeObj.GetComponentsInChildren<Transform>();
                    if (trans.Length <= 1)
                    {
                        enabled = false;
                    }


                }

            }
            else
            {
                isLastIn = false;
            }



        }
    }
}

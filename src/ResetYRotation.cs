/*
 * When enabled, this turns the object from its current rotation toward the Euler angles in
 * targetRot. It then snaps exactly to them and disables itself once within 5 degrees, so enabling
 * it again starts a fresh turn from wherever the object is.
 */
using UnityEngine;

public class ResetYRotation : MonoBehaviour
{
    private const float cFinishTime = 0.5f;
    private const float cMinAngle = 5f;

    public Vector3 center;
    public Vector3 targetRot;


    private Quaternion begin_rotation;
    private Quaternion end_rotation;
    private float slerp_T;

    private Vector3 axis;
    private float totalAngle;
    private float speed;

    private void OnEnable()
    {
        begin_rotation = transform.rotation;
        end_rotation = Quaternion.Euler(targetRot);
        slerp_T = 0;
    }

    private void Update()
    {
        //如果两个角度接近小于5度，就直接旋转到目标角度
        slerp_T += Time.deltaTime;
        // slerp_T grows by elapsed seconds, so a full turn takes about one second; Slerp clamps t
        // at 1.
        transform.rotation = Quaternion.Slerp(begin_rotation, end_rotation, slerp_T);

        if (Quaternion.Angle(transform.rotation, Quaternion.Euler(targetRot)) <= cMinAngle)
        {
            transform.eulerAngles = targetRot;
            enabled = false;
        }
    }
}

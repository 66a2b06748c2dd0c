/*
 * Moves and turns this camera over one second toward a pose relative to a focus transform, while
 * blending the main camera's orthographic size. SetParams must run before the component is
 * enabled, because LateUpdate reads focusTrans. OnEnable captures the starting pose and size for
 * the blend. AdjustOnce applies the final pose at once. LateUpdate snaps to the end pose and
 * disables itself when it is within 1 degree and 0.01 units.
 */
using UnityEngine;

/// <summary>
/// 相机的动画--移动，转向
/// </summary>
public class SetCamera : MonoBehaviour
{
    private const float cSpeed = 0.1f;
    private const float cFinishTime = 1f;
    private const float cMinAngle = 1f;
    private const float cMinDistance = 0.01f;
    public int curIndexStep;
    private Transform focusTrans;
    private float camSize;
    private Vector3 posOffset;
    private Vector3 focusOffset;
    private float curTime;
    private Quaternion targetRot;

    private Vector3 initPos;
    private Quaternion initRot;
    private Vector3 focusPoint;
    private float initSize;

    /// <summary>
    /// _posOffset为相机位置偏移，_focusOffset为相机焦点偏移
    /// </summary>
    /// <param name="_focusTrans"></param>
    /// <param name="_posOffset"></param>
    /// <param name="_focusOffset"></param>
    public void SetParams(Transform _focusTrans, Vector3 _posOffset, Vector3 _focusOffset, float _camSize)
    {
        focusTrans = _focusTrans;
        focusOffset = _focusOffset;
        posOffset = _posOffset;
        camSize = _camSize;
    }

    public void AdjustOnce()
    {
        // focusOffset is rotated into the focus object's local frame, while posOffset is added in
        // world space.
        focusPoint = focusTrans.position + focusTrans.TransformDirection(focusOffset);
        transform.position = focusTrans.position + posOffset;

        Camera.main.orthographicSize = camSize;

        transform.LookAt(focusPoint);
    }

    private void OnEnable()
    {
        curTime = 0;

        initPos = transform.position;
        initRot = transform.rotation;

        initSize = Camera.main.orthographicSize;
    }


    private void LateUpdate()
    {
        focusPoint = focusTrans.position + focusTrans.TransformDirection(focusOffset);
        // The target rotation is recomputed every frame from the camera's current position, so it
        // follows a moving focus.
        targetRot = Quaternion.LookRotation(focusPoint - transform.position);

        curTime += Time.deltaTime;
        // Heads to the focus position plus posOffset, as AdjustOnce does.
        transform.position = Vector3.Slerp(initPos, focusTrans.position + posOffset, curTime / cFinishTime);
        // t is curTime over one second; Slerp clamps at 1, so the rotation holds at the target
        // afterward.
        transform.rotation = Quaternion.Slerp(initRot, targetRot, curTime / cFinishTime);
        // The orthographic size uses the same timing as position and rotation, blending from the
        // size captured on enable to camSize.
        Camera.main.orthographicSize = Mathf.LerpUnclamped(initSize, camSize, curTime / cFinishTime);


        // Both the angle and the distance must be within tolerance before the pose is snapped and
        // the component stops.
        if (Quaternion.Angle(transform.rotation, targetRot) <= cMinAngle && Vector3.Distance(transform.position, focusTrans.position + posOffset) <= cMinDistance)
        {
            transform.position = focusTrans.position + posOffset;
            transform.LookAt(focusPoint);
            enabled = false;
        }
    }
}

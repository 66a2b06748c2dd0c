/*
 * Pans a 2D camera sideways by touch drag with inertia, shifts layered sprites for parallax, and
 * opens a tapped picture's hyperlink. Awake records start positions and works out the x range that
 * keeps the view inside the first layer's sprite. Every camera move, whether from Awake, a drag or
 * StopMove, goes through updateCameraPos, which clamps to that range and repositions the layers. A
 * new touch stops any running inertia.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using qhInput;
using qhUtil;

public class CameraControl2D : ModelController
{
    private const float cSpeed = 0.01f;

    private const float cTouchBackTraceTime = 0.1f;

    private const float cStopTime = 1f;

    private const float cMinClickInterval = 0.5f;

    public Transform cam;

    public List<Transform> layers;

    public float parallaxScale;

    public float reductionFactor;

    private Vector3 initCamPos;

    private List<float> initLayerX = new List<float>();

    private float curTime;

    private float realMinX;

    private float realMaxX;

    private float aspectRatio;

    private float lastClickTime;

    private void Awake()
    {
        base.Awake();
        initCamPos = cam.localPosition;
        foreach (Transform layer in layers)
        {
            initLayerX.Add(layer.position.x);
        }
        aspectRatio = (float)Camera.main.pixelWidth / (float)Camera.main.pixelHeight;
        // Example: orthographicSize 5 at 16:9 gives a half view of about 8.9; a 40-wide layer at x
        // 0 then allows x from -11.1 to 11.1.
        float halfViewWidth = Camera.main.orthographicSize * aspectRatio;
        float halfLayerWidth = layers[0].GetComponent<SpriteRenderer>().size.x / 2f;
        realMaxX = initLayerX[0] + halfLayerWidth - halfViewWidth;
        realMinX = initLayerX[0] - halfLayerWidth + halfViewWidth;
        updateCameraPos(new Vector3(realMinX, cam.localPosition.y, cam.localPosition.z));
    }

    private void Update()
    {
    }

    public override void injectTouchBegin(ArgTouch t)
    {
        StopAllCoroutines();
    }

    public override void injectTouchMove(ArgTouch t)
    {
        // The camera moves against the finger, so the scene follows the drag.
        Vector3 pos = cam.localPosition - t.mDeltaPosition.x * Vector3.right * cSpeed;
        updateCameraPos(pos);
    }

    public override void injectTouchEnd(List<ArgTouch> tl)
    {
        int lastIndex = tl.Count - 1;
        ArgTouch lastTouch = tl[lastIndex];
        // Speed is measured from the index FindDurationTouchPoint returns for cTouchBackTraceTime
        // up to the last touch.
        int startIndex = Misc.FindDurationTouchPoint(tl, cTouchBackTraceTime);
        ArgTouch startTouch = tl[startIndex];
        Vector2 delta = lastTouch.mPosition - startTouch.mPosition;
        float duration = lastTouch.mTimeStamp - startTouch.mTimeStamp;
        // Spans of 0.01 s or less get no inertia. Example: -200 px over 0.1 s gives a speed of 20.
        if (duration > 0.01f)
        {
            float initSpeed = (0f - delta.x) * cSpeed / duration;
            StartCoroutine(StopMove(initSpeed));
        }
    }

    public override void injectClick(ArgTap t)
    {
        // lastClickTime is updated only on a hit, so only taps within 0.5 s of a hit are ignored.
        if (Time.time - lastClickTime > cMinClickInterval)
        {
            // A ray of no length finds only a collider under the tap point.
            RaycastHit2D rayInfo = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(t.mPosition), Vector2.up, 0);
            if (rayInfo.transform != null)
            {
                // Link entries are matched by the name of the hit collider's parent.
                string hit_name = rayInfo.transform.parent.name;
                List<CF_ModelHyperLink_DataEntry> cAll = CF_INT_Base<CF_ModelHyperLink_DataEntry>.Instance.Entries;
                CF_ModelHyperLink_DataEntry hit_node = cAll.Find((CF_ModelHyperLink_DataEntry node) =>
                {
                    return node.name == hit_name;
                });
                // The phone app opens the picture's link.
                if (hit_node != null) PluginInterface.SendMessageToPlugin(unity_event.UNITY_OPEN_URL, hit_node.link, string.Empty);
                lastClickTime = Time.time;
            }
        }
    }

    private IEnumerator StopMove(float initSpeed)
    {
        curTime = 0f;
        do
        {
            curTime += Time.deltaTime;
            // SmoothStep eases the speed from initSpeed down to 0 over cStopTime.
            Vector3 nextPos = cam.localPosition + Vector3.right * Mathf.SmoothStep(initSpeed, 0f, curTime / cStopTime) * Time.deltaTime;
            updateCameraPos(nextPos);
            yield return null;
        }
        while (curTime < cStopTime);
    }

    private void updateCameraPos(Vector3 pos)
    {
        pos.x = Mathf.Clamp(pos.x, realMinX, realMaxX);
        cam.localPosition = pos;
        // Layer i shifts against the camera by offset times i times reductionFactor, so layer 0
        // stays put. Example: camera 4 right, parallaxScale 0.5, reductionFactor 0.2: layer 2
        // moves 0.8 left.
        float offset = (cam.localPosition.x - initCamPos.x) * parallaxScale;
        for (int i = 0; i < layers.Count; i++)
        {
            float layerX = initLayerX[i] - offset * (i * reductionFactor);
            layers[i].position = new Vector3(layerX, layers[i].position.y, layers[i].position.z);
        }
    }
}

/*
 * Turns input in the sell scene into camera moves and model clicks. A tap raycasts against the
 * ModelDisplay layer and fires the click event with the hit object's name as the slot index. A
 * drag pans the main camera within x and y bounds. A pinch tweens the camera between the near and
 * far z limits and locks its height while it is far out.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using qhInput;
using qhEvent;

public class SellController : ModelController
{
    private Transform transMainCamera;
    private float mCurrentScale;
    private Vector3 mInitPosition;
    private bool isZooming;//标记正在缩放
    private bool isMax;//标记到达缩放最大值

    // 拖拽灵敏度
    private float sensitivity = 0.01f;

    //3D模式下相机的拖拽范围
    float minX = -13; float maxX = 13;
    /// <summary>
    /// The y bounds change with zoom: 8 to 18 when near, and fixed at 13.62 when far.
    /// </summary>
    float minY = 8; float maxY = 18;
    float minZ = 23.04f; float maxZ = 37.75f;
    // Use this for initialization
    void Start()
    {
        transMainCamera = Camera.main.gameObject.transform;
        mInitPosition = Camera.main.gameObject.transform.position;
    }

    public override void injectClick(ArgTap t)
    {
        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(t.mPosition);

        if (Physics.Raycast(ray, out hit, Mathf.Infinity, LayerMask.GetMask("ModelDisplay")))
        {
            // The name goes through int.Parse, so a hit object whose name is not a number throws
            // FormatException.
            GlobalEvent.fire(ID._Sell_OnModelClick, gameObject, int.Parse(hit.transform.gameObject.name));
            print("点击到了第" + hit.transform.gameObject.name + "瓶子");

        }
    }

    public override void injectTouchMove(ArgTouch t)
    {

        if (!isZooming)
        {
            float x = t.mDeltaPosition.x;
            float y = t.mDeltaPosition.y;

            // The drag delta is scaled by sensitivity with y inverted. For example, a delta of
            // (100, 50) moves the camera by (1, -0.5, 0) before x and y are clamped, and z never
            // changes here.
            Vector3 pos = new Vector3(x * sensitivity, -y * sensitivity, 0);

            //屏幕左右边界移动限制
            Vector3 tempVector = Camera.main.transform.position + pos;
            tempVector.x = Mathf.Clamp(tempVector.x, minX, maxX);
            tempVector.y = Mathf.Clamp(tempVector.y, minY, maxY);
            Camera.main.transform.position = tempVector;
        }

    }

    //缩放相机，动画效果
    //下图为相对y=0视角的坐标，z=0.01,即近裁剪面为x==0的平面，近裁剪面范围x：16.69-23.06，y：9.15-16.48
    //远裁剪面为x==100面，范围x：-148.9-304.5，y:0.55-34.8
    public override void injectZoomBegin(ArgPinch t)
    {
        mCurrentScale = Camera.main.transform.position.z;

        // A scale above 1 tweens the camera to the far z limit at its start height over one
        // second, and isZooming blocks drags and new zoom steps until the tween ends.
        if (t.mScale > 1)
        {
            isZooming = true;
            transMainCamera.DOMove(new Vector3(Camera.main.transform.position.x, mInitPosition.y, maxZ), 1).OnComplete(() =>
            {

                isZooming = false;
            }
                );//参数为结束时相机的坐标

            minY = 13.62f;//表示在最远处时相机可以向上移动到的最大位置，13.62是相机在最远端保持水平时相机的y轴坐标
            maxY = 13.62f;
            isMax = true;

        }
        else if (t.mScale < 1 && isMax == true)
        {
            // Zooming back in works only from the far position, and it restores the near y range.
            isZooming = true;
            transMainCamera.DOMove(new Vector3(Camera.main.transform.position.x, mInitPosition.y, minZ), 1).OnComplete(() =>
            {

                isZooming = false;
            }
                );

            minY = 8;//各自范围恢复成原来的水平
            maxY = 18;
            isMax = false;

        }

    }

    public override void injectZoomMove(ArgPinch t)
    {
        // The pinch begins with scale 1, so its first step (and the first after a zoom) decides.
        if (!isZooming) injectZoomBegin(t);
    }

    public override void injectTouchBegin(ArgTouch t)
    {
    }

    public override void injectTouchEnd(List<ArgTouch> tl)
    {
    }
}

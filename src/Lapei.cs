using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Drag-to-shape controller: horizontal drags widen or narrow rings around the touched floor,
/// vertical drags move a target height that Update eases toward.
/// </summary>
public class Lapei : ModelController
{

    //===================
    // Mesh
    //===================
    public MeshMaker mOutter;
    private Smooth mSmooth;
    private SimpleManualMeshData mDefaultShape = new SimpleManualMeshData();
    [Range(1.0f, 8.0f)]
    public static float cMeshInitHeight = 2.0f;
    [Range(0.5f, 2.0f)]
    public static float cMeshInitRadius = 1.0f;
    [Range(0.1f, 1.0f)]
    public static float cMinHeight = cMeshInitHeight * 0.2f;
    [Range(2.0f, 6.0f)]
    public static float cMaxHeight = cMeshInitHeight * 2.2f;
    [Range(0.3f, 1.0f)]
    public static float cMinRadius = cMeshInitRadius * 0.3f;
    [Range(1.0f, 2.0f)]
    public static float cMaxRadius = cMeshInitRadius * 2.2f;
    [Range(1, 60)]
    public int cMeshFloorCnt = 24;
    [Range(12, 120)]
    public int cMeshCyclotomicCnt = 30;

    // Smooth
    private const int cHalfInfluenceRange = 6;
    /// <summary>
    /// Spacing between neighbouring floors on the falloff curve; a larger value narrows the pull to
    /// fewer floors.
    /// </summary>
    private const float cDomainScale = 1.0f;

    //===================
    // Height
    //===================
    [Range(0.0001f, 0.009f)]
    public float cXScale = 0.0009f;
    [Range(0.0001f, 0.006f)]
    public float cYScale = 0.0006f;

    //===================
    // Pull Height
    //===================
    private float mfTargetHeight = cMeshInitHeight;
    public float cfHeightSpeed = 1f / 2f;

    private void Awake()
    {
        base.Awake();

        mSmooth = transform.GetComponent<Smooth>();

        // initial shape 
        var shape = mDefaultShape;
        shape.mName = "mesh_" + System.DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss");
        shape.mFloorCnt = cMeshFloorCnt;
        shape.mFloorHeight = cMeshInitHeight;
        shape.mCyclotomicCnt = cMeshCyclotomicCnt;
        // make floor radius
        shape.mFloorRadius = new float[shape.mFloorCnt + 1];
        for (int i = 0; i < shape.mFloorRadius.Length; i++)
        {
            shape.mFloorRadius[i] = cMeshInitRadius;
        }
    }

    // Use this for initialization
    void Start()
    {
        // The target must match the starting height, or Update would begin stretching the mesh on
        // the first frame.
        mfTargetHeight = cMeshInitHeight;
        this.mOutter.createFromSimpleMesh(mDefaultShape);
    }

    // Update is called once per frame
    void Update()
    {
        // Height moves at a fixed rate toward the target instead of jumping, e.g. 0.5 units per
        // second, so a 1.0 gap closes in about two seconds.
        float yDist = mfTargetHeight - mOutter.FloorHeight;
        if (Mathf.Abs(yDist) > 0.001f)
        {
            bool bRet = this.pullHeight(Mathf.Sign(yDist) * Time.deltaTime * cfHeightSpeed);
            if (bRet)
            {
                mOutter.commitVertices();
            }
        }
    }

    /// <summary>
    /// Whichever axis moved more wins: a mostly sideways drag reshapes the radius, a mostly
    /// vertical one only moves the target height.
    /// </summary>
    private bool PullVertex(int floorIdx, float deltaRadius, float deltaHeight)
    {
        bool bPull = false;
        if (Mathf.Abs(deltaRadius) > Mathf.Abs(deltaHeight))
        {
            bPull = this.pullFloor(floorIdx, deltaRadius);
        }
        else
        {
            mfTargetHeight = Mathf.Clamp(mfTargetHeight + deltaHeight, cMinHeight, cMaxHeight);
        }
        if (bPull)
        {
            mOutter.commitVertices();
        }
        return bPull;
    }

    private bool pullFloor(int floorIdx, float deltaRadius)
    {
        if (Mathf.Abs(deltaRadius) < 0.001f)
        {
            return false;
        }
        float oldRadius = mOutter.FloorRadius[floorIdx];
        // Already at a limit and pushing further: report no change so no commit happens.
        if (deltaRadius < 0.0f && oldRadius <= cMinRadius)
        {
            return false;
        }
        if (deltaRadius > 0.0f && oldRadius >= cMaxRadius)
        {
            return false;
        }

        // Spreads the pull over up to 6 floors on each side with a bell-shaped weight; floors
        // outside the mesh are skipped.
        var influenceRange = cHalfInfluenceRange;
        for (int i = -influenceRange; i <= influenceRange; i++)
        {
            var new_i = floorIdx + i;
            if (mOutter.isValidIndex(new_i))
            {
                float x = i * cDomainScale;
                float pullDelta = fun_NormalDistribution(x);
                float newRadius = pullDelta * deltaRadius + mOutter.FloorRadius[new_i];
                // Each ring is clamped on its own, so neighbours can stop at a limit while the
                // centre still moves.
                newRadius = Mathf.Clamp(newRadius, cMinRadius, cMaxRadius);
                mOutter.FloorRadius[new_i] = newRadius;
            }
        }

        // interpolation
        float[] r = mSmooth.calcSmooth(mOutter.FloorRadius, floorIdx, mOutter.FloorCnt);
        // The smoothed array replaces the radius array, so it must have the same length as the
        // ring count.
        mOutter.FloorRadius = r;
        mOutter.modifyVerticesByRadius();
        return true;
    }

    private bool pullHeight(float deltaHeight)
    {
        if (Mathf.Abs(deltaHeight) < 0.001f)
        {
            return false;
        }

        float oldHeight = mOutter.FloorHeight;
        if (deltaHeight < 0.0f && oldHeight <= cMinHeight)
        {
            return false;
        }
        if (deltaHeight > 0.0f && oldHeight >= cMaxHeight)
        {
            return false;
        }
        // 向原始扁压
        if (mfTargetHeight > oldHeight)
        {
            mOutter.FloorHeight = Mathf.Clamp(oldHeight + deltaHeight, cMinHeight, mfTargetHeight);
        }
        else
        {
            // 向目标扁压
            mOutter.FloorHeight = Mathf.Clamp(oldHeight + deltaHeight, mfTargetHeight, cMaxHeight);
        }
        mOutter.modifyVerticesByHeight();
        return true;
    }

    /// <summary>
    /// Unnormalized Gaussian exp(-0.1 x^2): weight 1.0 at the centre, about 0.37 at 3 floors away
    /// and about 0.03 at 6.
    /// </summary>
    private float fun_NormalDistribution(float x)
    {
        float theta = 1.0f;
        float p = 0.1f;
        return theta * Mathf.Exp(-p * x * x);
    }

    //=================
    // Input
    //=================
    public void ResetShape()
    {
        mfTargetHeight = cMeshInitHeight;
        this.mOutter.createFromSimpleMesh(mDefaultShape);
    }

    public void SerializeOut()
    {
        mOutter.SerializeOut();
    }

    //=================
    // Input Touch, Mouse
    //=================
    private Vector2 mStartPos;
    public override void injectTouchBegin(qhInput.ArgTouch t)
    {
        // Only the first finger shapes the piece; other touches are ignored.
        if (t.mFingureId != 0)
        {
            return;
        }
        mStartPos = t.mPosition;
    }

    public override void injectTouchMove(qhInput.ArgTouch t)
    {
        if (t.mFingureId != 0)
        {
            return;
        }
        if (mOutter != null)
        {
            Vector3 screenPos = t.mPosition;
            var ray = Camera.main.ScreenPointToRay(screenPos);
            int floorIdx = this.mOutter.hitFloor(ray);
            if (floorIdx >= 0)
            {
                Vector2 vMove = t.mDeltaPosition;
                float width = Camera.main.pixelWidth;
                float xSign = 0.0f;

                // right-side move to enlarge
                if (mStartPos.x >= width * 0.5f)
                {
                    xSign = vMove.x > 0.0f ? 1.0f : -1.0f;
                }
                // left-side move to shrink
                else
                {
                    xSign = vMove.x < 0.0f ? 1.0f : -1.0f;
                }

                // Sideways distance is scaled by cXScale, e.g. 100 px * 0.0009 = 0.09 radius
                // units.
                PullVertex(floorIdx, xSign * Mathf.Abs(vMove.x) * cXScale, vMove.y * cYScale);
            }
        }
    }

    public override void injectTouchEnd(List<qhInput.ArgTouch> tl)
    {
    }

}

using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Outer wall mesh built from ring radii; it owns the geometry data that MeshInner reads.
/// </summary>
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class MeshMaker : MeshBase
{
    ManualMeshGeometryData mGD = new ManualMeshGeometryData();
    SinCosTable mScc = new SinCosTable();
    Vector3[] mVertices;

    public Collider mMakerCollider;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public override float FloorHeight
    {
        get { return mGD.FloorHeight; }
        set
        {
            mGD.FloorHeight = value;
        }
    }
    public float[] FloorRadius
    {
        get { return mGD.FloorRadius; }
        set
        {
            mGD.FloorRadius = value;
        }
    }

    public override int FloorCnt
    {
        get { return mGD.FloorCnt; }
    }

    public override Mesh makeMesh(SimpleManualMeshData d)
    {
        //===================
        // intial data
        //===================
        mGD.Assign(d);

        int FloorCnt = d.mFloorCnt;
        int CyclotomicCnt = d.mCyclotomicCnt;
        mScc.Calculate(CyclotomicCnt);
        float unitHeight = mGD.UnitFloorHeight;
        // UV v runs from 0 at the base to exactly 1 at the top ring.
        float vInv = 1.0f / FloorCnt;
        float hInv = 1.0f / CyclotomicCnt;
        int cVert = CyclotomicCnt + 1;

        Mesh mesh = new Mesh();
        mesh.name = "Procedure Cylinder";

        //====================
        // vertex
        //====================
        mVertices = new Vector3[(FloorCnt + 1) * (CyclotomicCnt + 1)];
        Vector2[] uvs = new Vector2[mVertices.Length];
        int[] tris = new int[FloorCnt * CyclotomicCnt * 2 * 3];

        // floor verts
        Vector3 v;
        Vector2 uv;
        float curV = 0;
        float curY = 0;
        for (int f = 0; f < FloorCnt + 1; f++)
        {
            float curH = 0;
            int vertOffset = f * (CyclotomicCnt + 1);
            for (int c = 0; c < CyclotomicCnt; ++c)
            {
                v.x = mGD.FloorRadius[f] * mScc.cos[c];
                v.y = curY;
                v.z = mGD.FloorRadius[f] * mScc.sin[c];
                uv.x = curH;
                uv.y = curV;
                mVertices[vertOffset + c] = v;
                uvs[vertOffset + c] = uv;
                curH += hInv;
            }
            mVertices[vertOffset + CyclotomicCnt] = mVertices[vertOffset + 0];
            uvs[vertOffset + CyclotomicCnt] = uvs[vertOffset + 0] + Vector2.right;
            curV += vInv;
            curY += unitHeight;
        }

        //floor tris
        int ind = 0;
        int offset = 0;
        for (int f = 0; f < FloorCnt; ++f)
        {
            for (int c = 0; c < CyclotomicCnt; c++)
            {
                tris[ind] = offset;
                tris[ind + 1] = offset + (CyclotomicCnt + 1);
                tris[ind + 2] = offset + (CyclotomicCnt + 1) + 1;

                tris[ind + 3] = offset + (CyclotomicCnt + 1) + 1;
                tris[ind + 4] = offset + 1;
                tris[ind + 5] = offset;
                ind += 6;
                ++offset;
            }
            // Skips the seam vertex so the next floor's quads start at its own first vertex.
            ++offset;
        }

        mesh.vertices = mVertices;
        mesh.triangles = tris;
        mesh.uv = uvs;
        mesh.RecalculateNormals();
        mesh.RecalculateTangents();

        AdjustNormalAtSeam(mesh);

        uvs = null;
        tris = null;

        return mesh;
    }

    /// <summary>
    /// The normals of the duplicated seam vertices are averaged, then the top ring's normals are
    /// stored for MeshInner's rim edge, so this must run before the inner update.
    /// </summary>
    void AdjustNormalAtSeam(Mesh m)
    {
        int FloorCnt = mGD.FloorCnt;
        int CyclotomicCnt = mGD.CyclotomicCnt;
        int cVert = CyclotomicCnt + 1;

        // https://answers.unity.com/questions/1153547/seam-in-spherical-reconstructed-mesh.html
        Vector3 v;
        var normals = m.normals;
        for (int i = 0; i < FloorCnt + 1; i++)
        {
            var idx = i * cVert;
            v = normals[idx] + normals[idx + CyclotomicCnt];
            v *= 0.5f;
            normals[idx] = v;
            normals[idx + CyclotomicCnt] = v;
        }
        m.normals = normals;

        // record the last line
        int topRingOffset = FloorCnt * cVert;
        for (int i = 0; i < cVert; i++)
        {
            mGD.TopVertexNormal[i] = normals[topRingOffset + i];
        }
    }

    //==============
    // commit
    //==============
    public void commitVertices()
    {
        Mesh m = mMeshFilter.mesh;
        m.vertices = mVertices;
        m.RecalculateNormals();
        AdjustNormalAtSeam(m);

        if (mMeshCollider != null)
        {
            // The collider gets the updated mesh so later drags hit the new surface.
            mMeshCollider.sharedMesh = m;
        }
        if (mInner != null)
        {
            mInner.updateFromOutter(mGD, mScc);
        }
    }

    /// <summary>
    /// Only x and z change; heights set by modifyVerticesByHeight stay as they are.
    /// </summary>
    public void modifyVerticesByRadius()
    {
        int FloorCnt = mGD.FloorCnt;
        int CyclotomicCnt = mGD.CyclotomicCnt;
        int cVert = CyclotomicCnt + 1;

        for (int i = 0; i < FloorCnt + 1; i++)
        {
            var ringOffset = i * cVert;
            for (int j = 0; j < cVert; j++)
            {
                mVertices[ringOffset + j].x = mGD.FloorRadius[i] * mScc.cos[j];
                mVertices[ringOffset + j].z = mGD.FloorRadius[i] * mScc.sin[j];
            }
        }
    }

    public void modifyVerticesByHeight()
    {
        float h = mGD.UnitFloorHeight;
        int FloorCnt = mGD.FloorCnt;
        int cVert = mGD.CyclotomicCnt + 1;

        for (int i = 0; i < FloorCnt + 1; i++)
        {
            var ringOffset = i * cVert;
            // Ring i sits at i * UnitFloorHeight, so the top ring is at the full height.
            float H = h * i;
            for (int j = 0; j < cVert; j++)
            {
                mVertices[ringOffset + j].y = H;
            }
        }
    }

    public override bool isValidIndex(int i)
    {
        if (i < 0) return false;
        // Accepts FloorCnt as well, because there are FloorCnt + 1 radii and the top ring can be
        // pulled.
        if (i > mGD.FloorCnt) return false;
        return true;
    }

    public override int whichFloor(Vector3 p)
    {
        var local = transform.InverseTransformPoint(p); // world to local
        float h = mGD.UnitFloorHeight;
        return (int)(local.y / h);
    }

    public override int hitFloor(Ray ray)
    {
        RaycastHit hitInfo;
        // mMakerCollider is tried first when set, and the mesh collider, when set, only if it misses.
        if ((mMakerCollider != null && mMakerCollider.Raycast(ray, out hitInfo, 1000f)) ||
            (mMeshCollider != null && mMeshCollider.Raycast(ray, out hitInfo, 1000f)))
        {
            int lvl = whichFloor(hitInfo.point);
            if (isValidIndex(lvl))
            {
                return lvl;
            }
        }
        return -1;
    }

    public override SimpleManualMeshData SerializeOut(int type = 0)
    {
        SimpleManualMeshData d = new SimpleManualMeshData();
        d.mName = Name;
        d.mFloorCnt = mGD.FloorCnt;
        d.mFloorHeight = mGD.FloorHeight;
        d.mCyclotomicCnt = mGD.CyclotomicCnt;
        // The array is shared rather than copied, so later edits also change this returned data.
        d.mFloorRadius = mGD.FloorRadius;

        SimpleManualMeshData.SerializeOut(d, type);

        return d;
    }

    public override bool SerializeIn(string filename)
    {
        SimpleManualMeshData d = SimpleManualMeshData.SerializeIn(filename);
        if (d != null)
        {
            createFromSimpleMesh(d);
            return true;
        }
        return false;
    }

    public override void createFromSimpleMesh(SimpleManualMeshData d)
    {
        Name = d.mName;
        Mesh mesh = makeMesh(d);
        mMeshFilter.mesh = mesh;
        if (mMeshCollider != null)
        {
            mMeshCollider.sharedMesh = mesh;
        }
        if (mInner != null)
        {
            mInner.createFromOutter(mGD, mScc);
        }
    }

}

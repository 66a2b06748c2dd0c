using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Inner wall and rim mesh, built from the outer mesh's ring data and kept in step with it.
/// </summary>
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class MeshInner : MonoBehaviour
{
    MeshFilter mMeshFilter;

    // vertex attribute
    private const float cThickness = 0.135f;
    private const float cChamferHeight = 0.045f;

    Vector3[] mVertices;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void createFromOutter(ManualMeshGeometryData o2i, SinCosTable scc)
    {
        Mesh m = makeMesh(o2i, scc);
        mMeshFilter = transform.GetComponent<MeshFilter>();
        mMeshFilter.mesh = m;
    }

    Mesh makeMesh(ManualMeshGeometryData o2i, SinCosTable scc)
    {
        Mesh mesh = new Mesh();
        mesh.name = "Procedure Cylinder Inner & Roof";

        float floorHeight = o2i.FloorHeight;
        int FloorCnt = o2i.FloorCnt;
        int CyclotomicCnt = o2i.CyclotomicCnt;
        float[] floorRadius = o2i.FloorRadius;

        // Per ring: x is the inner wall radius, y and z step the rim inward, w is the outer radius
        // the rim meets.
        Vector4[] x2Radius = new Vector4[floorRadius.Length];
        for (int i = 0; i < x2Radius.Length; i++)
        {
            float radius = floorRadius[i];
            x2Radius[i].x = radius - cThickness;
            x2Radius[i].y = radius - cChamferHeight * 2.0f;
            x2Radius[i].z = radius - cChamferHeight;
            x2Radius[i].w = radius;
        }

        float uH = o2i.UnitFloorHeight;

        // verts
        float vInv = 1.0f / (FloorCnt + 1);
        float hInv = 1.0f / CyclotomicCnt;

        // Each ring has CyclotomicCnt + 1 vertices; the extra one duplicates the first at u = 1 so
        // the texture wraps without smearing.
        var floorVerts = (FloorCnt + 1) * (CyclotomicCnt + 1);
        var floorUVs = floorVerts;
        // The rim adds three rings above the wall: two at the chamfer height and one on the outer
        // edge at the top.
        var roofVerts = (CyclotomicCnt + 1) * 3;
        var roofUVs = roofVerts;
        // Two triangles per wall quad, plus three strips of quads for the rim, bridging the top
        // wall ring and the three rim rings.
        int[] tris = new int[FloorCnt * CyclotomicCnt * 2 * 3 +
            CyclotomicCnt * 3 * 2 * 3];

        mVertices = new Vector3[floorVerts + roofVerts];
        Vector2[] uvs = new Vector2[mVertices.Length];

        Vector3 v;
        Vector2 uv;

        //floor verts
        float curV = 0;
        float curY = 0;
        for (int f = 0; f < FloorCnt + 1; f++)
        {
            float curH = 0;
            int vertOffset = f * (CyclotomicCnt + 1);
            float radius = x2Radius[f].x;
            for (int hi = 0; hi < CyclotomicCnt; hi++)
            {
                v.x = radius * scc.cos[hi];
                v.y = curY;
                v.z = radius * scc.sin[hi];
                uv.x = curH;
                uv.y = curV;
                mVertices[vertOffset + hi] = v;
                uvs[vertOffset + hi] = uv;
                curH += hInv;
            }
            mVertices[vertOffset + CyclotomicCnt] = mVertices[vertOffset + 0];
            uvs[vertOffset + CyclotomicCnt] = uvs[vertOffset + 0] + Vector2.right;
            curV += vInv;
            curY += uH;
        }

        // roof verts
        Vector3 vertA, vertB, vertC;
        Vector2 uvA, uvB, uvC;
        int vertRoofOffset = floorVerts;
        Vector4 top = x2Radius[FloorCnt];
        float u = 0;
        // Rim UVs start at the last wall row and split the remaining row into thirds.
        curV = 1.0f - vInv;
        for (int h = 0; h < CyclotomicCnt + 1; h++)
        {
            vertA.x = top.y * scc.cos[h];
            vertA.y = floorHeight + cChamferHeight;
            vertA.z = top.y * scc.sin[h];

            vertB.x = top.z * scc.cos[h];
            vertB.y = floorHeight + cChamferHeight;
            vertB.z = top.z * scc.sin[h];

            vertC.x = top.w * scc.cos[h];
            vertC.y = floorHeight;
            vertC.z = top.w * scc.sin[h];

            uvA.x = u;
            uvA.y = curV + vInv * 0.333333f;

            uvB.x = u;
            uvB.y = curV + vInv * (2 / 3.0f);

            uvC.x = u;
            uvC.y = curV + vInv;

            mVertices[vertRoofOffset + h] = vertA;
            mVertices[vertRoofOffset + CyclotomicCnt + 1 + h] = vertB;
            mVertices[vertRoofOffset + (CyclotomicCnt + 1) * 2 + h] = vertC;

            uvs[vertRoofOffset + h] = uvA;
            uvs[vertRoofOffset + CyclotomicCnt + 1 + h] = uvB;
            uvs[vertRoofOffset + (CyclotomicCnt + 1) * 2 + h] = uvC;
            u += hInv;
        }

        //floor tris
        int ind = 0;
        for (int f = 0; f < FloorCnt; ++f)
        {
            int vOffsetA = f * (CyclotomicCnt + 1);
            for (int hi = 0; hi < CyclotomicCnt; hi++)
            {
                // The winding is the reverse of the outer mesh so these faces point inward.
                tris[ind] = vOffsetA;
                tris[ind + 1] = vOffsetA + (CyclotomicCnt + 1) + 1;
                tris[ind + 2] = vOffsetA + (CyclotomicCnt + 1);

                tris[ind + 3] = vOffsetA + (CyclotomicCnt + 1) + 1;
                tris[ind + 4] = vOffsetA;
                tris[ind + 5] = vOffsetA + 1;
                ind += 6;
                ++vOffsetA;
            }
        }
        //roof tris
        for (int r = 0; r < 3; ++r)
        {
            // The first strip starts at the top wall ring, which sits directly before the rim
            // vertices, so the wall joins the rim.
            int vOffsetA = floorVerts - (CyclotomicCnt + 1) + r * (CyclotomicCnt + 1);
            for (int c = 0; c < CyclotomicCnt; ++c)
            {
                tris[ind] = vOffsetA;
                tris[ind + 1] = vOffsetA + (CyclotomicCnt + 1) + 1;
                tris[ind + 2] = vOffsetA + (CyclotomicCnt + 1);

                tris[ind + 3] = vOffsetA + (CyclotomicCnt + 1) + 1;
                tris[ind + 4] = vOffsetA;
                tris[ind + 5] = vOffsetA + 1;
                ind += 6;
                ++vOffsetA;
            }
        }

        mesh.vertices = mVertices;
        mesh.triangles = tris;
        mesh.uv = uvs;
        mesh.RecalculateNormals();
        mesh.RecalculateTangents();
        AdjustNormalAtSeam(o2i, mesh);

        uvs = null;
        tris = null;

        return mesh;
    }

    void AdjustNormalAtSeam(ManualMeshGeometryData o2i, Mesh m)
    {
        var normals = m.normals;
        int cVert = o2i.CyclotomicCnt + 1;
        // The last ring is the outer rim edge; it takes the outer mesh's top normals so the outer
        // wall and rim shade without a crease.
        int idx = normals.Length - cVert;
        for (int qi = 0; qi < cVert; qi++)
        {
            normals[idx + qi] = o2i.TopVertexNormal[qi];
        }

        // ~20 lines: https://answers.unity.com/questions/1153547/seam-in-spherical-reconstructed-mesh.html
        int FloorCnt = o2i.FloorCnt;
        int CyclotomicCnt = o2i.CyclotomicCnt;

        for (int i = 0; i < FloorCnt + 1; i++)
        {
            // The seam pair is averaged so both copies of the duplicated vertex get one normal.
            idx = i * cVert;
            Vector3 normal = normals[idx] + normals[idx + CyclotomicCnt];
            normal *= 0.5f;
            normals[idx] = normal;
            normals[idx + CyclotomicCnt] = normal;
        }
        m.normals = normals;
    }

    /// <summary>
    /// Only moves vertices in place; topology and UVs from createFromOutter are kept, so the ring
    /// and segment counts must not change in between.
    /// </summary>
    public void updateFromOutter(ManualMeshGeometryData o2i, SinCosTable scc)
    {
        float floorHeight = o2i.FloorHeight;
        int FloorCnt = o2i.FloorCnt;
        int CyclotomicCnt = o2i.CyclotomicCnt;
        float[] floorRadius = o2i.FloorRadius;

        // update vertex guard-rail
        Vector4[] x2Radius = new Vector4[floorRadius.Length];
        for (int i = 0; i < x2Radius.Length; i++)
        {
            float radius = floorRadius[i];
            x2Radius[i].x = radius - cThickness;
            x2Radius[i].y = radius - cChamferHeight * 2.0f;
            x2Radius[i].z = radius - cChamferHeight;
            x2Radius[i].w = radius;
        }

        // verts
        int circleVertices = CyclotomicCnt + 1; //Vertex count
        float unitHeight = o2i.UnitFloorHeight;
        int floorVerts = (FloorCnt + 1) * (CyclotomicCnt + 1);

        Vector3 v;

        //floor verts
        float curH = 0;
        for (int f = 0; f < FloorCnt + 1; f++)
        {
            int vertOffset = f * circleVertices;
            float radius = x2Radius[f].x;
            // Unlike makeMesh this also recomputes the seam vertex, which comes out the same as
            // the first since the table covers index CyclotomicCnt.
            for (int hi = 0; hi < circleVertices; hi++)
            {
                v.x = radius * scc.cos[hi];
                v.y = curH;
                v.z = radius * scc.sin[hi];
                mVertices[vertOffset + hi] = v;
            }
            curH += unitHeight;
        }

        Vector3 vertA, vertB, vertC;
        int vertRoofOffset = floorVerts;
        Vector4 top = x2Radius[FloorCnt];
        for (int c = 0; c < CyclotomicCnt + 1; c++)
        {
            vertA.x = top.y * scc.cos[c];
            vertA.y = floorHeight + cChamferHeight;
            vertA.z = top.y * scc.sin[c];

            vertB.x = top.z * scc.cos[c];
            vertB.y = floorHeight + cChamferHeight;
            vertB.z = top.z * scc.sin[c];

            vertC.x = top.w * scc.cos[c];
            vertC.y = floorHeight;
            vertC.z = top.w * scc.sin[c];

            mVertices[vertRoofOffset + c] = vertA;
            mVertices[vertRoofOffset + circleVertices + c] = vertB;
            mVertices[vertRoofOffset + circleVertices * 2 + c] = vertC;
        }

        Mesh m = mMeshFilter.mesh;
        m.vertices = mVertices;
        m.RecalculateNormals();
        AdjustNormalAtSeam(o2i, m);
    }
}

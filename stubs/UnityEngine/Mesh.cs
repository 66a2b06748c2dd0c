// Stand-in for Unity's Mesh: the arrays, normals and bounds recalculated from them, and the built-in
// primitive meshes (cylinder, cube, sphere, quad, plane) that stand in for the art of preset models.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] mVertices = new Vector3[0];
        Vector3[] mNormals = new Vector3[0];
        Vector4[] mTangents = new Vector4[0];
        Vector2[][] mUv = { new Vector2[0], new Vector2[0], new Vector2[0], new Vector2[0] };
        Color[] mColors = new Color[0];
        List<int[]> mSubMeshes = new List<int[]> { new int[0] };
        Bounds mBounds;

        public Mesh() { name = ""; }

        public Vector3[] vertices { get { return (Vector3[])mVertices.Clone(); } set { mVertices = (Vector3[])(value ?? new Vector3[0]).Clone(); RecalculateBounds(); } }
        public Vector3[] normals { get { return (Vector3[])mNormals.Clone(); } set { mNormals = (Vector3[])(value ?? new Vector3[0]).Clone(); } }
        public Vector4[] tangents { get { return (Vector4[])mTangents.Clone(); } set { mTangents = (Vector4[])(value ?? new Vector4[0]).Clone(); } }
        public Vector2[] uv { get { return (Vector2[])mUv[0].Clone(); } set { mUv[0] = (Vector2[])(value ?? new Vector2[0]).Clone(); } }
        public Vector2[] uv2 { get { return (Vector2[])mUv[1].Clone(); } set { mUv[1] = (Vector2[])(value ?? new Vector2[0]).Clone(); } }
        public Vector2[] uv3 { get { return (Vector2[])mUv[2].Clone(); } set { mUv[2] = (Vector2[])(value ?? new Vector2[0]).Clone(); } }
        public Vector2[] uv4 { get { return (Vector2[])mUv[3].Clone(); } set { mUv[3] = (Vector2[])(value ?? new Vector2[0]).Clone(); } }
        public Color[] colors { get { return (Color[])mColors.Clone(); } set { mColors = (Color[])(value ?? new Color[0]).Clone(); } }
        public Color32[] colors32 { get { return mColors.Select(c => (Color32)c).ToArray(); } set { mColors = (value ?? new Color32[0]).Select(c => (Color)c).ToArray(); } }
        public int[] triangles
        {
            get { return mSubMeshes.SelectMany(s => s).ToArray(); }
            set { mSubMeshes = new List<int[]> { (int[])(value ?? new int[0]).Clone() }; }
        }
        public int vertexCount { get { return mVertices.Length; } }
        public int subMeshCount
        {
            get { return mSubMeshes.Count; }
            set { while (mSubMeshes.Count < value) mSubMeshes.Add(new int[0]); while (mSubMeshes.Count > value && value > 0) mSubMeshes.RemoveAt(mSubMeshes.Count - 1); }
        }
        public Bounds bounds { get { return mBounds; } set { mBounds = value; } }
        /// <summary>
        /// This always gives true in this stub, unlike Unity, where a mesh whose
        /// UploadMeshData(true) has run, or one imported without read/write, reports false.
        /// </summary>
        public bool isReadable { get { return true; } }
        /// <summary>
        /// This is fixed at zero in this stub, while Unity counts the blend shapes the mesh
        /// actually holds.
        /// </summary>
        public int blendShapeCount { get { return 0; } }
        public Rendering.IndexFormat indexFormat { get; set; }

        public int[] GetTriangles(int submesh) { return (int[])mSubMeshes[submesh].Clone(); }
        public int[] GetIndices(int submesh) { return GetTriangles(submesh); }
        /// <summary>
        /// A submesh index past the end grows subMeshCount here, where Unity reports an error
        /// instead, and no index is checked against the vertex count.
        /// </summary>
        public void SetTriangles(int[] tris, int submesh) { subMeshCount = Math.Max(subMeshCount, submesh + 1); mSubMeshes[submesh] = (int[])tris.Clone(); }
        public void SetTriangles(List<int> tris, int submesh) { SetTriangles(tris.ToArray(), submesh); }
        /// <summary>
        /// The topology argument is ignored, so every submesh is stored as triangles, unlike Unity,
        /// which keeps the given topology per submesh.
        /// </summary>
        public void SetIndices(int[] indices, MeshTopology topology, int submesh) { SetTriangles(indices, submesh); }
        public void SetVertices(List<Vector3> v) { vertices = v.ToArray(); }
        public void SetNormals(List<Vector3> n) { normals = n.ToArray(); }
        public void SetColors(List<Color> c) { colors = c.ToArray(); }
        public void SetUVs(int channel, List<Vector2> uvs) { mUv[channel] = uvs.ToArray(); }
        public void GetVertices(List<Vector3> v) { v.Clear(); v.AddRange(mVertices); }
        public void GetUVs(int channel, List<Vector2> uvs) { uvs.Clear(); uvs.AddRange(mUv[channel]); }
        public void MarkDynamic() { }
        /// <summary>
        /// This does nothing in this stub, whereas Unity uploads to the GPU and, when passed true,
        /// frees the CPU copy.
        /// </summary>
        public void UploadMeshData(bool markNoLongerReadable) { }
        public void Optimize() { }
        /// <summary>
        /// This leaves tangents untouched in this stub, while Unity computes them from the normals
        /// and the first UV channel.
        /// </summary>
        public void RecalculateTangents() { }

        public void Clear() { Clear(true); }
        public void Clear(bool keepVertexLayout)
        {
            mVertices = new Vector3[0]; mNormals = new Vector3[0]; mTangents = new Vector4[0]; mColors = new Color[0];
            for (int i = 0; i < 4; i++) mUv[i] = new Vector2[0];
            mSubMeshes = new List<int[]> { new int[0] };
            mBounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (mVertices.Length == 0) { mBounds = new Bounds(); return; }
            var b = new Bounds(mVertices[0], Vector3.zero);
            foreach (var v in mVertices) b.Encapsulate(v);
            mBounds = b;
        }

        public void RecalculateNormals()
        {
            var n = new Vector3[mVertices.Length];
            foreach (var sub in mSubMeshes)
                for (int i = 0; i + 2 < sub.Length; i += 3)
                {
                    int a = sub[i], b = sub[i + 1], c = sub[i + 2];
                    var fn = Vector3.Cross(mVertices[b] - mVertices[a], mVertices[c] - mVertices[a]);
                    n[a] += fn; n[b] += fn; n[c] += fn;
                }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            mNormals = n;
        }

        internal void CopyFrom(Mesh m)
        {
            mVertices = (Vector3[])m.mVertices.Clone(); mNormals = (Vector3[])m.mNormals.Clone(); mTangents = (Vector4[])m.mTangents.Clone();
            for (int i = 0; i < 4; i++) mUv[i] = (Vector2[])m.mUv[i].Clone();
            mColors = (Color[])m.mColors.Clone();
            mSubMeshes = m.mSubMeshes.Select(s => (int[])s.Clone()).ToList();
            mBounds = m.mBounds;
        }
        internal override Object CloneAsset()
        {
            var m = new Mesh();
            m.CopyFrom(this);
            m.name = name + "(Clone)";
            return m;
        }

        /// <summary>Unity's built-in primitive meshes (plain versions).</summary>
        internal static Mesh Primitive(PrimitiveType type)
        {
            var m = new Mesh { name = type.ToString() };
            var v = new List<Vector3>(); var uv = new List<Vector2>(); var t = new List<int>();
            void Quad(Vector3 a, Vector3 b, Vector3 c, Vector3 d)
            {
                int s = v.Count;
                v.AddRange(new[] { a, b, c, d });
                uv.AddRange(new[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) });
                t.AddRange(new[] { s, s + 1, s + 2, s, s + 2, s + 3 });
            }
            switch (type)
            {
                case PrimitiveType.Quad:
                    Quad(new Vector3(-0.5f, -0.5f), new Vector3(-0.5f, 0.5f), new Vector3(0.5f, 0.5f), new Vector3(0.5f, -0.5f));
                    break;
                case PrimitiveType.Plane:
                    // This is a single two-triangle square here, whereas Unity's built-in plane is
                    // a subdivided 10 by 10 grid.
                    Quad(new Vector3(-5, 0, -5), new Vector3(-5, 0, 5), new Vector3(5, 0, 5), new Vector3(5, 0, -5));
                    break;
                case PrimitiveType.Cube:
                    {
                        float h = 0.5f;
                        Vector3[] p = { new Vector3(-h, -h, -h), new Vector3(h, -h, -h), new Vector3(h, h, -h), new Vector3(-h, h, -h), new Vector3(-h, -h, h), new Vector3(h, -h, h), new Vector3(h, h, h), new Vector3(-h, h, h) };
                        Quad(p[0], p[3], p[2], p[1]); Quad(p[5], p[6], p[7], p[4]); Quad(p[4], p[7], p[3], p[0]);
                        Quad(p[1], p[2], p[6], p[5]); Quad(p[3], p[7], p[6], p[2]); Quad(p[4], p[0], p[1], p[5]);
                        break;
                    }
                default:
                    {
                        // Cylinder (also used for sphere and capsule): radius 0.5, from y -1 to 1, 24 sides.
                        const int n = 24;
                        float y0 = type == PrimitiveType.Sphere ? -0.5f : -1f, y1 = -y0;
                        for (int i = 0; i < n; i++)
                        {
                            float a0 = i * Mathf.PI * 2 / n, a1 = (i + 1) * Mathf.PI * 2 / n;
                            var p0 = new Vector3(Mathf.Cos(a0) * 0.5f, 0, Mathf.Sin(a0) * 0.5f);
                            var p1 = new Vector3(Mathf.Cos(a1) * 0.5f, 0, Mathf.Sin(a1) * 0.5f);
                            Quad(p0 + Vector3.up * y0, p0 + Vector3.up * y1, p1 + Vector3.up * y1, p1 + Vector3.up * y0);
                            int s = v.Count;
                            v.AddRange(new[] { Vector3.up * y1, p1 + Vector3.up * y1, p0 + Vector3.up * y1, Vector3.up * y0, p0 + Vector3.up * y0, p1 + Vector3.up * y0 });
                            uv.AddRange(new[] { new Vector2(0.5f, 0.5f), Vector2.one, Vector2.zero, new Vector2(0.5f, 0.5f), Vector2.zero, Vector2.one });
                            t.AddRange(new[] { s, s + 1, s + 2, s + 3, s + 4, s + 5 });
                        }
                        break;
                    }
            }
            m.vertices = v.ToArray();
            m.uv = uv.ToArray();
            m.triangles = t.ToArray();
            m.RecalculateNormals();
            return m;
        }
    }

    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }
}

/*
 * Builds a flat procedural grid mesh on the attached MeshFilter and lets callers write texture
 * rectangles per row into UV channels 2–4, and colours per row into vertex colours and channels
 * 3–4. Each grid row stands for mFloorMergeCnt of the caller's floors, so every public setter
 * first divides the outer floor index by that merge count. makeMesh allocates the UV and colour
 * arrays, and the setters later edit them in place and assign them back to the mesh. Awake builds
 * a default 24-floor grid, and createFromSimpleMesh rebuilds the grid from a floor count and
 * height.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class MeshTiledDecal : MonoBehaviour
{
    MeshFilter mMeshFilter;
    Color[] colors;

    /// <summary>
    /// These arrays are the working copies of the extra UV channels. Assigning a Unity mesh UV
    /// property copies the array, so every change must be assigned again before it shows.
    /// </summary>
    Vector2[] mUVs2;
    // 四层叠加的 UV 信息: w = (x, y, z, w) 中的 z 表示当前切片是否起作用
    // 第三层叠加有点特殊： 由于第三层是渐变的，那么开始点和结束点就应该和上一层或下一层混合，
    // 混合信息应该位于相邻层的第三层叠加的 UV 信息中
    // 混合信息：x 表示依赖层的数量，与展开层的数量相关
    // x = 2 依赖上 x = 1 依赖下

    Vector2[] mUVs3;
    Vector2[] mUVs4;

    private const int mCyclotomicCnt = 3; // 圆周分割数固定为 3 

    /// <summary>
    /// x is an upper bound on floorHeight / Lapei.cMeshInitHeight and y is how many floors merge
    /// into one row. GetMergeFloorNum takes the first row whose x is at least the ratio, so a ratio
    /// of 0.5 gives 4.
    /// </summary>
    Vector2[] mFloorMerge = new Vector2[]
    { // 小，高度从矮到高； 等于1 正常； 大于1， 每x 个底面合并
		new Vector2(0.3f, 8), 
		new Vector2(0.4f, 6), 
		new Vector2(0.7f, 4), 
		new Vector2(1f, 3), 
		new Vector2(1.6f, 2), 
		new Vector2(2.2f, 1),
    };

    /// <summary>
    /// mFloorCnt (rows) is the outer floor count divided by the merge count using integer division.
    /// With 10 floors merged by 4 there are 2 rows, and floors 8–9 map to row 2, which isValidIndex
    /// rejects.
    /// </summary>
    int mOutterFloorCnt = 1;
    public int mFloorMergeCnt = 1;
    int mFloorCnt = 1;

    /// <summary>
    /// The MeshFilter must be cached before createFromDefault assigns the mesh to it.
    /// </summary>
    void Awake()
    {
        mMeshFilter = transform.GetComponent<MeshFilter>();
        createFromDefault();
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void createFromSimpleMesh(SimpleManualMeshData md)
    {
        mOutterFloorCnt = md.mFloorCnt;
        mFloorMergeCnt = GetMergeFloorNum(md.mFloorHeight);
        // The merge count is at least 1, but too few floors can give 0 rows (3 floors merged by
        // 8). makeMesh then builds an empty mesh.
        mFloorCnt = mOutterFloorCnt / mFloorMergeCnt;
        Mesh mMesh = makeMesh();
        mMeshFilter.mesh = mMesh;
    }

    public void createFromDefault()
    {
        // 24 floors merged in pairs gives 12 rows.
        mOutterFloorCnt = 24;
        mFloorMergeCnt = 2;
        mFloorCnt = mOutterFloorCnt / mFloorMergeCnt;
        Mesh mMesh = makeMesh();
        mMeshFilter.mesh = mMesh;
    }

    /// <summary>
    /// Each row owns 12 vertices: a bottom strip of 6 (a left and a right corner per segment)
    /// followed by a top strip of 6. No vertex is shared between rows or segments. The grid spans
    /// 10 × 10 units in the XY plane, so 12 rows give cells about 3.33 wide and 0.83 tall.
    /// </summary>
    private Mesh makeMesh()
    {
        float width = 10f;
        int length = mFloorCnt;

        int cyclCnt = mCyclotomicCnt;
        float cellW = width / cyclCnt;
        float cellL = width / length;

        // UV 划分策略， 沿 x 轴分成3份， y 轴方向根据长度
        float uvCellW = 1f / cyclCnt;
        float uvCellL = 1f / length;
        int yJump = cyclCnt * 2;
        Mesh mesh = new Mesh();
        mesh.name = "Procedure Tiled Grid With 4 Textures";
        // Row count × 6 × 2 vertices, for example 144 for 12 rows.
        Vector3[] vertices = new Vector3[length * /*segments*/(cyclCnt * 2) * 2];
        Vector2[] uv = new Vector2[vertices.Length];
        mUVs2 = new Vector2[vertices.Length];
        mUVs3 = new Vector2[vertices.Length];
        mUVs4 = new Vector2[vertices.Length];
        colors = new Color[vertices.Length];

        // Two triangles per cell, so 12 rows × 3 segments × 6 = 216 indices.
        int[] triangles = new int[length * cyclCnt * 2 * 3];
        Vector3 newVertice;
        Vector3 newVertice2;
        Vector3 newVertice3;
        Vector3 newVertice4;
        Vector2 newUV;
        Vector2 newUV2;
        Vector2 newUV3;
        Vector2 newUV4;

        float v = 0; // uv v 方向位置
        float z = 0; // 高度
        for (int i = 0; i < length; i++)
        {
            float u = 0; // uv u 方向位置
            float x = 0; // 圆周方向位置
            // Row i starts at i×12, and its top strip starts 6 entries later (yJump).
            int yoffset = i * yJump * 2;

            for (int j = 0; j < cyclCnt; j++)
            {
                newVertice.x = x;
                newVertice.y = z;
                newVertice.z = 0;

                newVertice2.x = x;
                newVertice2.y = z + cellL;
                newVertice2.z = 0;

                newVertice3.x = x + cellW;
                newVertice3.y = z;
                newVertice3.z = 0;

                newVertice4.x = x + cellW;
                newVertice4.y = z + cellL;
                newVertice4.z = 0;

                newUV.x = u;
                newUV.y = v;
                newUV2.x = u;
                newUV2.y = v + uvCellL;
                newUV3.x = u + uvCellW;
                newUV3.y = v;
                newUV4.x = u + uvCellW;
                newUV4.y = v + uvCellL;

                // Segment j stores its left and right corners at 2j and 2j+1 in both the bottom
                // and top strips.
                vertices[yoffset + j * 2] = newVertice;
                vertices[yoffset + j * 2 + 1] = newVertice3;
                vertices[yoffset + yJump + j * 2] = newVertice2;
                vertices[yoffset + yJump + j * 2 + 1] = newVertice4;

                uv[yoffset + j * 2] = newUV;
                uv[yoffset + j * 2 + 1] = newUV3;
                uv[yoffset + yJump + j * 2] = newUV2;
                uv[yoffset + yJump + j * 2 + 1] = newUV4;

                x += cellW;
                u += uvCellW;
            }
            v += uvCellL;
            z += cellL;
        }

        // Each cell uses the triangles (bottom-left, top-left, top-right) and (top-right,
        // bottom-right, bottom-left). For row 0, segment 0 the indices are 0,6,7,7,1,0, and
        // yoffset steps by 2 to reach the next segment's corner pair.
        int index = 0;
        for (int i = 0; i < length; i++)
        {
            int yoffset = i * yJump * 2;
            for (int j = 0; j < cyclCnt; j++)
            {
                triangles[index] = yoffset;
                triangles[index + 1] = yoffset + yJump;
                triangles[index + 2] = yoffset + yJump + 1;
                triangles[index + 3] = yoffset + yJump + 1;
                triangles[index + 4] = yoffset + 1;
                triangles[index + 5] = yoffset;

                index += 6;
                yoffset += 2;
            }
        }

        // The extra UV channels start as all zeros. Vertex colours are assigned only later, by
        // SetTextureColor.
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.uv = uv;
        mesh.uv2 = mUVs2;
        mesh.uv3 = mUVs3;
        mesh.uv4 = mUVs4;

        vertices = null;
        uv = null;
        triangles = null;

        return mesh;
    }

    /// <summary>
    /// 设置某一个底面的 UV
    /// </summary>
    void setFloorUV(Vector2[] UVs,
        int floorIdx, Rect uv)
    {
        // Every segment of the row gets the same full rectangle, so the texture repeats around the
        // circumference. Rect(0,0,0.5,0.25) gives each segment the corners (0,0), (0.5,0),
        // (0,0.25) and (0.5,0.25).
        float u = uv.xMin;
        float v = uv.yMin;
        float w = uv.xMax;
        float h = uv.yMax;

        // UV 划分策略， 沿 x 轴分成3份， y 轴方向根据长度
        int yJump = mCyclotomicCnt * 2;
        int yOffset = floorIdx * yJump * 2;

        Vector2 uv1, uv2, uv3, uv4;
        for (int j = 0; j < mCyclotomicCnt; j++)
        {
            uv1.x = u;
            uv1.y = v;
            uv2.x = w;
            uv2.y = v;
            uv3.x = u;
            uv3.y = h;
            uv4.x = w;
            uv4.y = h;

            UVs[yOffset + j * 2] = uv1;
            UVs[yOffset + j * 2 + 1] = uv2;
            UVs[yOffset + yJump + j * 2] = uv3;
            UVs[yOffset + yJump + j * 2 + 1] = uv4;
        }
    }

    /// <summary>
    /// 设置某一个底面的第二层 UV
    /// </summary>
    public void changeFloorUV2(int outterFloorIdx, Rect uv)
    {
        // With a merge count of 2, floors 4 and 5 both land on row 2. An out-of-range row returns
        // without any change.
        int floorIdx = outterFloorIdx / mFloorMergeCnt;
        if (!isValidIndex(floorIdx)) return;

        setFloorUV(mUVs2, floorIdx, uv);
        Mesh mMesh = mMeshFilter.mesh;
        mMesh.uv2 = mUVs2;

    }


    /// <summary>
    /// 设置第三层 UV
    /// </summary>
    public void changeFloorUV3(int outterFloorIdx, Rect uv)
    {
        // Same row mapping and silent bounds check as changeFloorUV2, applied to channel 3.
        int floorIdx = outterFloorIdx / mFloorMergeCnt;
        if (!isValidIndex(floorIdx)) return;

        setFloorUV(mUVs3, floorIdx, uv);
        Mesh mMesh = mMeshFilter.mesh;
        mMesh.uv3 = mUVs3;
    }

    /// <summary>
    /// 设置第四层 UV
    /// </summary>
    public void changeFloorUV4(int outterFloorIdx, Rect uv)
    {
        // Same row mapping and silent bounds check, applied to channel 4.
        int floorIdx = outterFloorIdx / mFloorMergeCnt;
        if (!isValidIndex(floorIdx)) return;

        setFloorUV(mUVs4, floorIdx, uv);
        Mesh mMesh = mMeshFilter.mesh;
        mMesh.uv4 = mUVs4;
    }

    /// <summary>
    /// 全部复位
    /// </summary>
    public void resetUV()
    {
        // The guard covers a call made before any mesh exists. All three arrays share one length
        // because makeMesh allocates them together. Vertex colours are left as they are.
        if (mUVs2 == null) return;
        // 清成 0
        for (int i = 0; i < mUVs2.Length; ++i)
        {
            mUVs2[i] = Vector2.zero;
            mUVs3[i] = Vector2.zero;
            mUVs4[i] = Vector2.zero;
        }

        Mesh mMesh = mMeshFilter.mesh;
        mMesh.uv2 = mUVs2;
        mMesh.uv3 = mUVs3;
        mMesh.uv4 = mUVs4;
    }

    /// <summary>
    /// 设置纹理颜色
    /// </summary>
    public void SetTextureColor(Color color, int floorIdx, int isNeedMixUp, int isNeedMixDown)
    {
        // This local hides the field of the same name and holds the same value.
        int mCyclotomicCnt = 3; // 圆周分割数固定为 3 
        int yJump = mCyclotomicCnt * 2;
        floorIdx /= mFloorMergeCnt;
        if (!isValidIndex(floorIdx)) return;
        int yOffset = floorIdx * yJump * 2;
        for (int j = 0; j < mCyclotomicCnt; j++)
        {
            colors[yOffset + j * 2] = color;
            colors[yOffset + j * 2 + 1] = color;
            colors[yOffset + yJump + j * 2] = color;
            colors[yOffset + yJump + j * 2 + 1] = color;

            // A value of -1 skips every blend write for this segment, including the isNeedMixDown
            // ones, because continue skips the rest of the loop body.
            if (isNeedMixUp == -1) continue;

            // The colour is packed with r,g in uv3 and b,a in uv4. Values 1 or 2 write into the
            // bottom strip of row floorIdx+1 (offset yOffset+12). The guard leaves out the last
            // row, for example row 11 of 12.
            if (floorIdx < mOutterFloorCnt / mFloorMergeCnt - 1)
            {
                if (isNeedMixUp == 1 || isNeedMixUp == 2) // 混合底下
                {
                    mUVs3[yOffset + yJump * 2 + j * 2].x = color.r;
                    mUVs3[yOffset + yJump * 2 + j * 2].y = color.g;
                    mUVs4[yOffset + yJump * 2 + j * 2].x = color.b;
                    mUVs4[yOffset + yJump * 2 + j * 2].y = color.a;
                    mUVs3[yOffset + yJump * 2 + j * 2 + 1].x = color.r;
                    mUVs3[yOffset + yJump * 2 + j * 2 + 1].y = color.g;
                    mUVs4[yOffset + yJump * 2 + j * 2 + 1].x = color.b;
                    mUVs4[yOffset + yJump * 2 + j * 2 + 1].y = color.a;
                }
            }

            // Values 0 or 2 write into this row's own top strip. So 1 means the neighbour only, 0
            // means this row only and 2 means both.
            if (isNeedMixUp == 0 || isNeedMixUp == 2)
            {
                mUVs3[yOffset + yJump + j * 2].x = color.r;
                mUVs3[yOffset + yJump + j * 2].y = color.g;
                mUVs4[yOffset + yJump + j * 2].x = color.b;
                mUVs4[yOffset + yJump + j * 2].y = color.a;
                mUVs3[yOffset + yJump + j * 2 + 1].x = color.r;
                mUVs3[yOffset + yJump + j * 2 + 1].y = color.g;
                mUVs4[yOffset + yJump + j * 2 + 1].x = color.b;
                mUVs4[yOffset + yJump + j * 2 + 1].y = color.a;
            }

            // For row 3, yOffset is 36 and yOffset − yJump is 30, which is the start of row 2's
            // top strip (24 + 6).
            if (isNeedMixDown == 1 || isNeedMixDown == 2)
            {
                // Targets the top strip of the row below. Callers pass 0 for the lowest row, which
                // has no row below, so this never indexes before the start of the array.
                mUVs3[yOffset - yJump + j * 2].x = color.r;
                mUVs3[yOffset - yJump + j * 2].y = color.g;
                mUVs4[yOffset - yJump + j * 2].x = color.b;
                mUVs4[yOffset - yJump + j * 2].y = color.a;
                mUVs3[yOffset - yJump + j * 2 + 1].x = color.r;
                mUVs3[yOffset - yJump + j * 2 + 1].y = color.g;
                mUVs4[yOffset - yJump + j * 2 + 1].x = color.b;
                mUVs4[yOffset - yJump + j * 2 + 1].y = color.a;
            }

            // Values 0 or 2 write into this row's own bottom strip.
            if (isNeedMixDown == 0 || isNeedMixDown == 2)
            {
                mUVs3[yOffset + j * 2].x = color.r;
                mUVs3[yOffset + j * 2].y = color.g;
                mUVs4[yOffset + j * 2].x = color.b;
                mUVs4[yOffset + j * 2].y = color.a;
                mUVs3[yOffset + j * 2 + 1].x = color.r;
                mUVs3[yOffset + j * 2 + 1].y = color.g;
                mUVs4[yOffset + j * 2 + 1].x = color.b;
                mUVs4[yOffset + j * 2 + 1].y = color.a;
            }
        }

        // Channel 2 is not touched here, so only colours, uv3 and uv4 are assigned back.
        Mesh mesh = mMeshFilter.mesh;
        mesh.colors = colors;
        mesh.uv3 = mUVs3;
        mesh.uv4 = mUVs4;
    }

    /// <summary>
    /// Checks row indices, not outer floor indices.
    /// </summary>
    bool isValidIndex(int i)
    {
        return i >= 0 && i < mFloorCnt;
    }

    /// <summary>
    /// A ratio above 2.2 matches no entry and returns 1. A ratio of 1.2 first fits the 1.6 entry
    /// and gives 2. Zero or negative ratios give 8.
    /// </summary>
    public int GetMergeFloorNum(float floorHeight)
    {
        int floorMergeCount = 1;
        var unitFloorHeight = floorHeight / Lapei.cMeshInitHeight;
        for (int i = 0; i < this.mFloorMerge.Length; i++)
        {
            if (unitFloorHeight <= this.mFloorMerge[i].x)
            {
                floorMergeCount = (int)this.mFloorMerge[i].y;
                break;
            }
        }
        return floorMergeCount;
    }
}

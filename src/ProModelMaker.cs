/*
 * Shows a prebuilt mesh picked by model id from the model shop table instead of generating
 * geometry. makeMesh stores the floor height and count, loads the entry's prefab through AssetMgr
 * and returns the shared mesh of that prefab's MeshFilter. createFromSimpleMesh puts that mesh on
 * the filter and, if there is one, on the collider. hitFloor raycasts the collider and turns the
 * local hit height into a floor index.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class ProModelMaker : MeshBase
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    // 外部调用，输入数据生成mesh
    public override Mesh makeMesh(SimpleManualMeshData d)
    {
        this.FloorHeight = d.mFloorHeight;
        this.FloorCnt = d.mFloorCnt;

        // A modelID of 0 returns null, and createFromSimpleMesh then assigns that null to the
        // filter and the collider.
        if (d.modelID != 0)
        {
            CF_ModelShop_DataEntry entry = CF_INT_Base<CF_ModelShop_DataEntry>.Instance.getItem(d.modelID);
            GameObject go = Singleton<AssetMgr>.Instance.LoadAsset<GameObject>(entry.res_name);
            // sharedMesh is the prefab's mesh asset itself, not a per-object copy.
            return go.GetComponent<MeshFilter>().sharedMesh;
        }
        return null;
    }

    public override bool isValidIndex(int i)
    {
        // Accepts 0 through FloorCnt inclusive, which is FloorCnt+1 values.
        if (i < 0 || i > FloorCnt) return false;
        return true;
    }

    public override int whichFloor(Vector3 p)
    {
        Vector3 localP = transform.InverseTransformPoint(p);
        // FloorHeight is used directly as the height of one floor. With FloorHeight 1, a local y
        // of 2.5 gives floor 2. A y between −1 and 0 truncates toward zero and also gives floor 0.
        float unitFloorHeight = FloorHeight;
        return (int)(localP.y / unitFloorHeight);
    }

    public override int hitFloor(Ray ray)
    {
        RaycastHit hit;
        // The ray is limited to 1000 units. A miss or an out-of-range floor returns −1.
        if (mMeshCollider.Raycast(ray, out hit, 1000f))
        {
            int floorIdx = whichFloor(hit.point);
            if (isValidIndex(floorIdx)) return floorIdx;
        }
        return -1;
    }

    /// <summary>
    /// Builds the record from the current name, floor settings and modelID, writes it using the
    /// given type and returns it.
    /// </summary>
    public override SimpleManualMeshData SerializeOut(int type = 0)
    {
        SimpleManualMeshData d = new SimpleManualMeshData();
        d.mName = this.Name;
        d.mFloorCnt = this.FloorCnt;
        d.mFloorHeight = this.FloorHeight;
        d.modelID = this.modelID;

        SimpleManualMeshData.SerializeOut(d, type);
        return d;
    }

    public override bool SerializeIn(string filename)
    {
        SimpleManualMeshData d = SimpleManualMeshData.SerializeIn(filename);

        // A null result leaves the current mesh unchanged and reports false.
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
        Mesh mMesh = makeMesh(d);
        mMeshFilter.mesh = mMesh;
        // The collider is updated only when one is present.
        if (mMeshCollider != null) mMeshCollider.sharedMesh = mMesh;
    }
}

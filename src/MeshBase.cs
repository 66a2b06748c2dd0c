using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MeshBase : MonoBehaviour
{
    //=================
    // Object Component
    //=================
    public MeshFilter mMeshFilter;
    public MeshCollider mMeshCollider;
    public MeshInner mInner;

    //=================
    public virtual float FloorHeight
    {
        get;
        set;
    }

    public virtual int FloorCnt
    {
        get;
        set;
    }


    //=================
    // Component
    //=================
    private void Awake()
    {
        SerializeConfig.Init();
        mMeshFilter = transform.GetComponent<MeshFilter>();
        mMeshCollider = transform.GetComponent<MeshCollider>();
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public int modelID = 0;
    public string Name;
    public virtual Mesh makeMesh(SimpleManualMeshData d)
    {
        if (d.modelID != 0)
        {
            // A non-zero modelID loads a prefab mesh from the model table instead of building one
            // procedurally; with modelID 0 this returns null.
            CF_ModelShop_DataEntry row = CF_INT_Base<CF_ModelShop_DataEntry>.Instance.getItem(d.modelID);
            GameObject go = Singleton<AssetMgr>.Instance.LoadAsset<GameObject>(row.res_name);
            return go.GetComponent<MeshFilter>().sharedMesh;
        }
        return null;
    }

    public virtual bool isValidIndex(int i)
    {
        return i >= 0 && i < FloorCnt;
    }

    public virtual bool isValidFloor(int i)
    {
        return i >= 0 && i < FloorCnt;
    }

    public virtual int whichFloor(Vector3 p)
    {
        var local = transform.InverseTransformPoint(p); // world to local
        float h = FloorHeight / FloorCnt;
        // Truncation toward zero makes points just below the base give floor 0 as well.
        return (int)(local.y / h);
    }

    public virtual int hitFloor(Ray ray)
    {
        RaycastHit hitInfo;
        // Rays longer than 1000 units report no hit.
        if (mMeshCollider.Raycast(ray, out hitInfo, 1000f))
        {
            int lvl = whichFloor(hitInfo.point);
            if (isValidIndex(lvl))
            {
                return lvl;
            }
        }
        return -1;
    }

    public virtual SimpleManualMeshData SerializeOut(int type = 0)
    {
        SimpleManualMeshData d = new SimpleManualMeshData();
        d.mName = Name;
        d.mFloorCnt = FloorCnt;
        d.mFloorHeight = FloorHeight;
        d.modelID = modelID;
        SimpleManualMeshData.SerializeOut(d, type);

        return d;
    }

    public virtual bool SerializeIn(string filename)
    {
        SimpleManualMeshData d = SimpleManualMeshData.SerializeIn(filename);
        if (d != null)
        {
            createFromSimpleMesh(d);
            return true;
        }
        return false;
    }

    public virtual void createFromSimpleMesh(SimpleManualMeshData d)
    {
        Name = d.mName;
        Mesh mesh = makeMesh(d);
        mMeshFilter.mesh = mesh;
        if (mMeshCollider != null)
        {
            mMeshCollider.sharedMesh = mesh;
        }
    }
}

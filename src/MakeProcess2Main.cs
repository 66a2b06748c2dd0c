/*
 * On start, loads a widget prefab through AssetMgr, instantiates it under this object when loading
 * completes, then disables this component.
 */
using UnityEngine;
using qhUtil;
using qhInput;
using qhEvent;

public class MakeProcess2Main : MonoBehaviour 
{
    // Use this for initialization
    void Start () 
    {
        AssetMgr.Instance.LoadAsset<GameObject>("Assets/Prefabs/mp2_widget/nointeract.prefab", (obj) =>
        {
            GameObject.Instantiate(obj, transform);
        }, null);

        enabled = false;
    }
}

/*
 * Loads the introduction prefab through AssetMgr, instantiates it in the load callback, then
 * disables itself so Update is not called.
 */
using DG.Tweening;
using System;
using LitJson;
using UnityEngine;

public class KnowledgeMain : MonoBehaviour
{
    static AssetLoadedCallBack dw;
    void Start()
    {
        string path = "Assets/Prefabs/Introduction/shi.prefab";
        int assetId = Singleton<AssetMgr>.Instance.LoadAsset<GameObject>(path,delegate (UnityEngine.Object obj)
        {
            Instantiate(obj);
        }, null);
        enabled = false;
    }
}

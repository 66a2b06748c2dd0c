/*
 * Loads the index model prefab through AssetMgr, instantiates it and keeps the instance in the
 * static modelsPrefab field. The load callback then builds one model for each saved order from the
 * CharInfo order lists. Each model is inserted at the front of the instance's DisplayModelInfo
 * list, as either a sell node or an order node.
 */
using DG.Tweening;
using LitJson;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class IndexMain : MonoBehaviour
{
    public static GameObject modelsPrefab;
    private void Awake()
    {
        //telling DisplaySellModel that enterd by normal, not through cutscene
        DisplaySellModel.enteredFromMakeProcess = false;
        loadDisplayModel();
        // Disabling the component stops Unity from calling Update.
        enabled = false;
    }

    // Update is called once per frame
    void Update()
    {
    }


    void loadDisplayModel()
    {
        int assetId = Singleton<AssetMgr>.Instance.LoadAsset<GameObject>("Assets/Prefabs/Index/shang.prefab", delegate (UnityEngine.Object obj)
        {
            GameObject models = GameObject.Instantiate(obj) as GameObject;

            modelsPrefab = models;
            AddOrderModel(models);
        }, null);
    }

    void AddOrderModel(GameObject go)
    {
        DisplayModelInfo dim = go.GetComponent<DisplayModelInfo>();
        // The four CharInfo lists are read side by side by index, so the colour, shape and star
        // lists must be at least as long as the name list.
        List<string> modelNames = Singleton<CharInfo>.Instance.OrderModels;
        List<int> colorArray = Singleton<CharInfo>.Instance.OrderColorID;
        List<int> modelArray = Singleton<CharInfo>.Instance.OrderShapeID;
        List<int> starArray = Singleton<CharInfo>.Instance.OrderStars;
        for (int i = 0; i < modelNames.Count; i++)
        {
            UnityEngine.Object obj = UnityEngine.Resources.Load("IndexOrderModel", typeof(GameObject));
            GameObject model = GameObject.Instantiate(obj, go.transform) as GameObject;
            ColorMakeUtil colorMake = model.transform.Find("RTCamera").Find("grid").GetComponent<ColorMakeUtil>();
            colorMake.SerializeIn(modelNames[i], 0);
            // A shape id of -1 marks a sell entry, which gets no title or text.
            if (modelArray[i] == -1)
            {
                DisplayModelInfo.SellNode sellnode = new DisplayModelInfo.SellNode();
                sellnode.model = model;
                // Inserting at index 0 and moving the model to the first sibling keeps list order
                // and hierarchy order the same, with later entries first: names A, B, C give C, B,
                // A ahead of the prefab's own entries.
                model.transform.SetAsFirstSibling();
                dim.Infos.Insert(0, sellnode);
            }
            else
            {
                string title = modelNameToDate(modelNames[i]);
                string displayName = BuildWordsUtil.getName(colorArray[i], modelArray[i]);
                string detail = BuildWordsUtil.getDetail(title, colorArray[i], modelArray[i]);
                DisplayModelInfo.OrderNode ordernode = new DisplayModelInfo.OrderNode();
                ordernode.id1 = starArray[i];
                ordernode.id2 = colorArray[i];
                ordernode.id3 = modelArray[i];
                ordernode.title = title;
                ordernode.content = detail;
                ordernode.model = model;
                model.transform.SetAsFirstSibling();
                dim.Infos.Insert(0, ordernode);
            }
        }
    }

    /// <summary>
    /// Keeps the 10 characters starting at index 5 and removes every hyphen; a name shorter than 15
    /// characters makes Substring throw.
    /// </summary>
    public static string modelNameToDate(string name)
    {
        name = name.Substring(5, 10);
        return name.Replace("-", string.Empty);
    }
}

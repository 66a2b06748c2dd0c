/*
 * Holds the knowledge models and a current index that wraps around. The node before the first is
 * the last, and the node after the last is the first. Each switch fires display_model_change with
 * the new current node, and Start fires the same event once for the first node.
 */
using System.Collections.Generic;
using UnityEngine;
using qhEvent;

public class KnowledgeModelInfo : Singleton<KnowledgeModelInfo> {
    [System.Serializable]
    public class Node
    {
        public int titleId;
        public int descId;

        public GameObject model;
    }


    public List<Node> Infos;

    void Start()
    {
        GlobalEvent.fire(ID.display_model_change, this, CurModel);
        enabled = false;
    }

    public int Count { get { return Infos.Count; } }

    //当前模型下标
    public int CurModelIdx { get; private set; }
    public Node CurModel { get { return Infos[CurModelIdx]; } }
    public Node PreModel
    {
        get
        {
            // With three nodes and index 0, PreModel is Infos[2]. With one node, both neighbours
            // are the current node itself. An empty list makes every accessor throw.
            return (CurModelIdx > 0) ? Infos[CurModelIdx - 1] : Infos[Count - 1];
        }
    }
    public Node NxtModel
    {
        get
        {
            return (CurModelIdx < Infos.Count - 1) ? Infos[CurModelIdx + 1] : Infos[0];
        }
    }

    public Node SwitchNext()
    {
        if (CurModelIdx < Infos.Count - 1)
        {
            CurModelIdx += 1;
        }
        else
        {
            CurModelIdx = 0;
        }
        GlobalEvent.fire(ID.display_model_change, this, CurModel);
        return CurModel;
    }

    public Node SwitchPrev()
    {
        if (CurModelIdx > 0)
        {
            CurModelIdx -= 1;
        }
        else
        {
            CurModelIdx = Infos.Count - 1;
        }
        GlobalEvent.fire(ID.display_model_change, this, CurModel);
        return CurModel;
    }
}

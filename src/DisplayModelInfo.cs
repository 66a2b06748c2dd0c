/*
 * Keeps the ordered list of display-shelf nodes and the index of the selected one, which is
 * persisted in CharInfo.LastDisplayModelIdx. Awake restores and range-checks the saved index, and
 * Start announces the initial node once. SwitchNext, SwitchPrev and RemoveCurrentNode move the
 * index, save it and fire display_model_change or display_model_remove through GlobalEvent with
 * the affected node.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 展示架信息
public class DisplayModelInfo : Singleton<DisplayModelInfo>
{
	[Serializable]
	public class Node
	{
		public int id1;
		public int id2;
		public int id3;
		public int id4;

		// 展示模型
		public GameObject model;
	}

	[Serializable]
	public class OrderNode : Node
	{
		public string title;
		public string content;
	}

	public class SellNode : Node
	{
		// 销售模型
	}

	// display model list
	public List<Node> Infos;

	public int Count { get { return Infos.Count; } }

	// 当前选中的模型
	public int CurModelIdx { get; private set; }

	public Node CurModel
	{
		get { return Infos[CurModelIdx]; }
		set { Infos[CurModelIdx] = value; }
	}

	// 上一个选中的模型
	public Node PreModel
	{
		get { return CurModelIdx > 0 ? Infos[CurModelIdx - 1] : null; }
		set { Infos[CurModelIdx - 1] = value; }
	}

	// 下一个选中的模型
	public Node NxtModel
	{
		get { return CurModelIdx < (Infos.Count - 1) ? Infos[CurModelIdx + 1] : null; }
		set { Infos[CurModelIdx + 1] = value; }
	}

	private void Awake()
	{
		// last model idx
		int lastModelIdx = Singleton<CharInfo>.Instance.LastDisplayModelIdx;
		// The saved index is checked against the number of child transforms; an out-of-range value
		// such as -1, or 7 with 5 children, is replaced by 0 and saved back.
		if (lastModelIdx < 0 || lastModelIdx >= transform.childCount)
		{
			Debug.LogWarningFormat("invalid persisted LastDisplayModelIdx = {0}, reset to 0", lastModelIdx);
			Singleton<CharInfo>.Instance.LastDisplayModelIdx = lastModelIdx = 0;
		}

		CurModelIdx = lastModelIdx;
	}

	private void Start()
	{
		qhEvent.GlobalEvent.fire(qhEvent.ID.display_model_change, this, CurModel);
		// Disabling the component stops Unity from calling Update, but the public methods still
		// work.
		enabled = false;
	}

	private void Update()
	{
	}

	// switch to next model
	public Node SwitchNext()
	{
		// At either end the index stays put, nothing is saved or fired, and null is returned.
		if (CurModelIdx < (Infos.Count - 1))
		{
			CurModelIdx += 1;
			Singleton<CharInfo>.Instance.LastDisplayModelIdx = CurModelIdx;
			qhEvent.GlobalEvent.fire(qhEvent.ID.display_model_change, this, CurModel);

			return CurModel;
		}

		return null;
	}

	// switch to pre model
	public Node SwitchPrev()
	{
		if (CurModelIdx > 0)
		{
			CurModelIdx -= 1;
			Singleton<CharInfo>.Instance.LastDisplayModelIdx = CurModelIdx;
			qhEvent.GlobalEvent.fire(qhEvent.ID.display_model_change, this, CurModel);

			return CurModel;
		}

		return null;
	}

	//当前订单完成后删除该订单
	public Node RemoveCurrentNode()
	{
		// The event carries the removed node; afterwards CurModel is the next node, or the previous
		// one when the last node was removed.
		Node removed = CurModel;
		Infos.RemoveAt(CurModelIdx);
		// Example: with 3 nodes and index 2, removal leaves 2 nodes, so the index steps back to 1;
		// with index 0 the index is kept and now names the former second node.
		if (CurModelIdx == Infos.Count && CurModelIdx > 0)
		{
			CurModelIdx -= 1;
			Singleton<CharInfo>.Instance.LastDisplayModelIdx = CurModelIdx;
		}
		qhEvent.GlobalEvent.fire(qhEvent.ID.display_model_remove, this, removed);
		return CurModel;
	}

}

/*
 * Serializable row holding four Vector3 values, one per layer, under an ID.
 */
using UnityEngine;

[System.Serializable]
public class CF_ModelLayerScale_DataEntry : INT_DataEntry_Base {
	public Vector3 Layer1;
	public Vector3 Layer2;
	public Vector3 Layer3;
	public Vector3 Layer4;
}

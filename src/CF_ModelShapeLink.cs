/*
 * ID-keyed shape table of CF_ModelShpae_DataEntry rows, loaded through CF_INT_Base.
 */
using UnityEngine;

public class CF_ModelShapeLink : CF_INT_Base<CF_ModelShpae_DataEntry> {

}

/*
 * ID-keyed layer scale table built on JS_INT_Base rather than CF_INT_Base.
 */
using UnityEngine;

public class CF_ModelLayerScale : JS_INT_Base<CF_ModelLayerScale_DataEntry> {

}

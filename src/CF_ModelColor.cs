/// <summary>
/// ID-keyed model color table, loaded from CSV through CF_INT_Base.
/// </summary>
public class CF_ModelColor : CF_INT_Base<CF_ModelColor_DataEntry> {

}

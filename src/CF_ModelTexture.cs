/// <summary>
/// ID-keyed model texture table, loaded from CSV through CF_INT_Base.
/// </summary>
public class CF_ModelTexture : CF_INT_Base<CF_ModelTexture_DataEntry> {

}

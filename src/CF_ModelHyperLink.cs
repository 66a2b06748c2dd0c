/// <summary>
/// ID-keyed table of named links, loaded from CSV through CF_INT_Base.
/// </summary>
public class CF_ModelHyperLink : CF_INT_Base<CF_ModelHyperLink_DataEntry> {
}

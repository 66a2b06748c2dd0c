/// <summary>
/// Row type pairing a name with a link string under an ID.
/// </summary>
public class CF_ModelHyperLink_DataEntry : INT_DataEntry_Base{
	public string name;
	public string link;
}

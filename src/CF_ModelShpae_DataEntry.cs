/// <summary>
/// Row type pairing a shape name with its resource name under an ID.
/// </summary>
public class CF_ModelShpae_DataEntry : INT_DataEntry_Base{
	public string name;
	public string res_name;
}

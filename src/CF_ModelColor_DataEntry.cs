/// <summary>
/// Model color row: name, resource name, fambe_id, trigger condition and type.
/// </summary>
public class CF_ModelColor_DataEntry : INT_DataEntry_Base{
	public string name;
	public string res_name;
	public int fambe_id;
	public int Trigger_condition;
	public int type;
}

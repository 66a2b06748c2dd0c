/// <summary>
/// Shop row: unlock, base and added prices, two percents, resource names, height and string ID.
/// </summary>
public class CF_ModelShop_DataEntry : INT_DataEntry_Base{
	public string name;
	public int unlock_price;
	public int base_price;
	public int add_price;
	public float percent1;
	public float percent2;
	public string res_name;
	public string icon_res_name;
	public float high;
	public int string_id;
}

/// <summary>
/// Row type for an ID-keyed table. Under a name and color string it holds int color values, each
/// paired with a float percent, in three bands: three low, two mid and five high pairs.
/// </summary>
public class CF_ModelColorFiring_DataEntry : INT_DataEntry_Base{
	public string name;
	public string color;
	public int low_color1;
	public float low_percent1;
	public int low_color2;
	public float low_percent2;
	public int low_color3;
	public float low_percent3;
	public int mid_color1;
	public float mid_percent1;
	public int mid_color2;
	public float mid_percent2;
	public int high_color1;
	public float high_percent1;
	public int high_color2;
	public float high_percent2;
	public int high_color3;
	public float high_percent3;
	public int high_color4;
	public float high_percent4;
	public int high_color5;
	public float high_percent5;
}

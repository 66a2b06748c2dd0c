/// <summary>
/// Row type for an ID-keyed achievement table holding name, bonus, comment and Tips values.
/// </summary>
public class CF_Achievement_DataEntry : INT_DataEntry_Base{
	public int name;
	public int bonus;
	public string comment;
	public int Tips;
}

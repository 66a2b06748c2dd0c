/// <summary>
/// ID-keyed model shop table, loaded from CSV through CF_INT_Base.
/// </summary>
public class CF_ModelShop : CF_INT_Base<CF_ModelShop_DataEntry>{
    
}

/// <summary>
/// A customised order from a studio, paid through PayBox.
/// </summary>
public class CustomizedOrder
{
    public int count;
    public string picUrl;
    public int studioID;
    public string buyer;
    public string address;
    public string phone;
    public string facebook;
    public string name;
    public double price;
}

/// <summary>
/// A glaze bought in the workshop, paid through PayBox.
/// </summary>
public class ShoppingOrder
{
    public string gpid;
    public string message;
    public string count;
    public string buyer;
    public string buyerPhone;
    public string buyerAddress;
    public string name;
    public float price;
}

/// <summary>
/// One shop's row from the shop table, filled by ShopDatabase.
/// </summary>
public class ShopConfig
{
    public string ShopID = string.Empty;
    public string Title = string.Empty;
    public string Icon = string.Empty;
    public float NumVisibleItems;
}

/// <summary>
/// Shop sprite names.
/// </summary>
public class ShopSpriteID
{
	public static string ICONSHOPGOLDFREE = "iconShopGoldFree";
	public static string ICONSHOPLIKE = "iconShopLike";
}

/*
 * Holds plain data for one shop product, filled by ProductDatabase. Strings default to empty and
 * Price to an empty list, so an empty config has no null strings or list.
 */
using System.Collections.Generic;

public class ProductConfig
{
    public string ProductID = string.Empty;
    public string ShopID = string.Empty;
    public int SortIndex;
    public string Title = string.Empty;
    public string Description = string.Empty;
    public int Bonus;
    public string Icon = string.Empty;
    public float IconScale = 1f;
    /// <summary>
    /// Null unless the product is bought with real money.
    /// </summary>
    public GameIAP IAP;
    public string RewardID = string.Empty;
    public List<LootItemAmount> Price = new List<LootItemAmount>();
    public string PopupCaption = string.Empty;
}

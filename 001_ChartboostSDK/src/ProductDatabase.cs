/*
 * Parses the tab-separated Products table into ProductConfig rows, kept in file order, and looks
 * them up by ProductID. ParseConfig must run before GetConfigs or GetConfig, which read the list
 * it builds.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The shop products. IAP holds a GameIAP JSON object (empty for products paid with loot) and
/// Price a JSON array of loot amounts.
/// </summary>
public class ProductDatabase : IDatabase
{
    private List<ProductConfig> _configs;

    public string GetConfigName()
    {
        return "Products";
    }

    public void ParseConfig(string config)
    {
        // Each call starts a fresh list, so parsing again replaces earlier products instead of
        // adding duplicates.
        _configs = new List<ProductConfig>();

        CSVData data = new CSVData(config, '\t');
        for (int i = 0; i < data.Count; ++i)
        {
            string productID = data.GetString(i, "ProductID");
            // Rows with an empty ProductID, such as blank lines, are skipped.
            if (!string.IsNullOrEmpty(productID))
            {
                ProductConfig product = new ProductConfig()
                {
                    ProductID = productID,
                    ShopID = data.GetString(i, "ShopID"),
                    SortIndex = data.GetInt(i, "SortIndex"),
                    Title = data.GetString(i, "Title"),
                    Description = data.GetString(i, "Description"),
                    Bonus = data.GetInt(i, "Bonus"),
                    Icon = data.GetString(i, "Icon"),
                    IconScale = data.GetFloat(i, "IconScale"),
                    IAP = GameIAP.FromJsonData(data.GetString(i, "IAP").hashtableFromJson()),
                    RewardID = data.GetString(i, "RewardID"),
                    PopupCaption = data.GetString(i, "PopupCaption")
                };

                // The row's ProductID is written into the parsed IAP so both carry the same id.
                // Loot-paid products have no IAP object to update.
                if (product.IAP != null)
                {
                    product.IAP.ProductId = productID;
                }

                // Each array element becomes one LootItemAmount, so a product can cost several
                // items. When the text gives no array, Price stays empty.
                ArrayList prices = data.GetString(i, "Price").arrayListFromJson();
                if (prices != null)
                {
                    foreach (object json in prices)
                    {
                        LootItemAmount price = new LootItemAmount();
                        price.ApplyJsonData(json as Hashtable);
                        product.Price.Add(price);
                    }
                }

                _configs.Add(product);
            }
        }
    }

    public List<ProductConfig> GetConfigs()
    {
        return _configs;
    }

    /// <summary>
    /// An unknown id gives an empty config, never null.
    /// </summary>
    public ProductConfig GetConfig(string id)
    {
        // The lookup scans the list in order, so if ids repeat the first match wins.
        return _configs.Find(c => c.ProductID == id) ?? new ProductConfig();
    }
}

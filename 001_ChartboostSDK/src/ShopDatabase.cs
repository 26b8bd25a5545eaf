/*
 * Parses the tab-separated "Shops" table into ShopConfig rows in file order, then serves them as a
 * list or looks one up by ShopID.
 */
using System.Collections.Generic;

/// <summary>
/// The shops in display order ("ShopID", "Title", "Icon", "NumVisibleItems").
/// </summary>
public class ShopDatabase : IDatabase
{
    /// <summary>
    /// Null until ParseConfig runs, so GetConfigs returns null and GetConfig cannot be used before
    /// the first parse.
    /// </summary>
    private List<ShopConfig> _configs;

    public string GetConfigName()
    {
        return "Shops";
    }

    public void ParseConfig(string config)
    {
        // Each parse builds a fresh list, so calling it again drops every earlier row.
        _configs = new List<ShopConfig>();

        CSVData data = new CSVData(config, '\t');
        for (int i = 0; i < data.Count; ++i)
        {
            string shopID = data.GetString(i, "ShopID");
            // Rows with an empty ShopID, such as blank lines, are skipped.
            if (!string.IsNullOrEmpty(shopID))
            {
                _configs.Add(new ShopConfig()
                {
                    ShopID = shopID,
                    Title = data.GetString(i, "Title"),
                    Icon = data.GetString(i, "Icon"),
                    NumVisibleItems = data.GetFloat(i, "NumVisibleItems")
                });
            }
        }
    }

    public List<ShopConfig> GetConfigs()
    {
        return _configs;
    }

    /// <summary>
    /// An unknown id gives an empty config.
    /// </summary>
    public ShopConfig GetConfig(string id)
    {
        return _configs.Find(c => c.ShopID == id) ?? new ShopConfig();
    }
}

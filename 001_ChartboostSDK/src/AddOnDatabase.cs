/*
 * Builds lookup tables of add-on configs from tab-separated text and answers queries against them.
 * ParseConfig must run before any getter, because it creates the dictionaries the getters read;
 * calling it again throws away all earlier data. Each kept row is stored by ID and added to the
 * list for its rarity, and the first wheel row becomes the default wheel. Lookups that miss return
 * the invalid value or a new empty list.
 */
using System.Collections;
using System.Collections.Generic;

public class AddOnDatabase : IDatabase
{
    private Dictionary<string, AddOnConfig> _addOnConfigsById;
    private Dictionary<int, List<AddOnConfig>> _addOnConfigsByRarity;
    
    /// <summary>
    /// Holds the first wheel-category row parsed, or the invalid value when the text has no wheel
    /// row.
    /// </summary>
    private AddOnConfig _defaultWheelConfig;

    #region Public API
    public string GetConfigName() { return "AddOns"; }

    public void ParseConfig(string config)
    {
        _addOnConfigsById = new Dictionary<string, AddOnConfig>();
        _addOnConfigsByRarity = new Dictionary<int, List<AddOnConfig>>();
        
        _defaultWheelConfig = AddOnConfig.Invalid;

        CSVData data = new CSVData(config, '\t');
        for (int i = 0; i < data.Count; ++i)
        {
            string addOnID = data.GetString(i, "AddOnID");
            AddOnCategory category = EnumUtil.Parse(data.GetString(i, "Category"), AddOnCategory.invalid);
            // Rows with an empty ID, or whose category comes back invalid, are dropped and appear
            // in no table.
            if (!string.IsNullOrEmpty(addOnID) && category != AddOnCategory.invalid)
            {
                AddOnConfig addOnConfig = new AddOnConfig()
                {
                    AddOnID = addOnID,
                    Category = category,
                    Rarity = data.GetInt(i, "Rarity"),
                    BaseValue = data.GetInt(i, "BaseValue"),
                    MinPlayerLevel = data.GetInt(i, "MinPlayerLevel"),
                    TopSpeedBonus = Bonus.FromJsonData(data.GetString(i, "TopSpeedBonus").hashtableFromJson()),
                    AccelerationBonus = Bonus.FromJsonData(data.GetString(i, "AccelerationBonus").hashtableFromJson()),
                    SpinBonus = Bonus.FromJsonData(data.GetString(i, "SpinBonus").hashtableFromJson()),
                    BoostEfficiencyBonus = Bonus.FromJsonData(data.GetString(i, "BoostEfficiencyBonus").hashtableFromJson()),
                    GasBonus = Bonus.FromJsonData(data.GetString(i, "GasBonus").hashtableFromJson())
                };

                List<string> allowedBodyIDs = new List<string>();
                string strAllowedBodyIDs = data.GetString(i, "AllowedBodyIDs");
                // When the JSON read returns null the list stays empty; entries that are not
                // strings become null items through the as cast.
                ArrayList bodyIDArray = strAllowedBodyIDs.arrayListFromJson();
                if (bodyIDArray != null)
                {
                    foreach (object json in bodyIDArray)
                    {
                        string item = json as string;
                        allowedBodyIDs.Add(item);
                    }
                }
                addOnConfig.AllowedBodyIDs = allowedBodyIDs;

                List<string> unallowedBodyIDs = new List<string>();
                string strUnallowedBodyIDs = data.GetString(i, "UnallowedBodyIDs");
                bodyIDArray = strUnallowedBodyIDs.arrayListFromJson();
                if (bodyIDArray != null)
                {
                    foreach (object json in bodyIDArray)
                    {
                        string item = json as string;
                        unallowedBodyIDs.Add(item);
                    }
                }
                addOnConfig.UnallowedBodyIDs = unallowedBodyIDs;

                // A repeated ID overwrites the earlier entry here, but the earlier entry stays in
                // its rarity list, so both copies come back from GetConfigsByRarity.
                _addOnConfigsById[addOnID] = addOnConfig;

                int rarity = addOnConfig.Rarity;
                if (!_addOnConfigsByRarity.ContainsKey(rarity))
                {
                    _addOnConfigsByRarity[rarity] = new List<AddOnConfig>();
                }
                _addOnConfigsByRarity[rarity].Add(addOnConfig);
                
                // The default starts as the invalid value, so this test passes for the first wheel
                // only. Later wheels fail it, so row order decides the default.
                if (_defaultWheelConfig.Category == AddOnCategory.invalid && addOnConfig.Category == AddOnCategory.wheel)
                    _defaultWheelConfig = addOnConfig;
            }
        }
    }

    public AddOnConfig GetDefaultWheelConfig()
    {
        return _defaultWheelConfig;
    }

    public AddOnConfig GetConfigById(string id)
    {
        if (_addOnConfigsById.ContainsKey(id))
        {
            return _addOnConfigsById[id];
        }

        return AddOnConfig.Invalid;
    }

    /// <summary>
    /// Returns the stored list itself, so changes made by the caller change the table; a miss gives
    /// a new empty list.
    /// </summary>
    public List<AddOnConfig> GetConfigsByRarity(int rarity)
    {
        if (_addOnConfigsByRarity.ContainsKey(rarity))
        {
            return _addOnConfigsByRarity[rarity];
        }

        return new List<AddOnConfig>();
    }
    
    /// <summary>
    /// Scans the ID table, so for a repeated ID it sees only the last row, unlike the rarity lists.
    /// </summary>
    public List<AddOnConfig> GetConfigsByCategory(AddOnCategory category)
    {
        List<AddOnConfig> result = new List<AddOnConfig>();
        foreach(AddOnConfig addonConfig in _addOnConfigsById.Values)
        {
            if (addonConfig.Category == category)
                result.Add(addonConfig);
        }
        return result;
    }

    #endregion


}

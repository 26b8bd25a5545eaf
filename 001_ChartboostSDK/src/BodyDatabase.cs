/*
 * Parses tab-separated body rows into BodyConfig values and indexes them four ways: by ID, by
 * rarity, by category, and in one list ordered by rank. ParseConfig must run before the getters
 * and resets all four tables each time it is called. Nested JSON cells become add-on boost and
 * transmission structs, and the colored-parts cell becomes a string list. Getters hand back the
 * stored lists, and misses give the invalid value or a new empty list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class BodyDatabase : IDatabase
{
    private List<BodyConfig> _bodyConfigsRanked;
    private Dictionary<string, BodyConfig> _bodyConfigsById;
    private Dictionary<int, List<BodyConfig>> _bodyConfigsByRarity;
    private Dictionary<BodyCategory, List<BodyConfig>> _bodyConfigsByCategory;

    #region Public API
    public string GetConfigName() { return "Bodies"; }

    /// <summary>
    /// Reads two float columns from one row into a [min, max] array, the layout every range field
    /// of BodyConfig uses.
    /// </summary>
    private float[] ExtractMinMaxPair(CSVData data, int line, string keyMin, string keyMax)
    {
        float[] result = new float[2];
        result[0] = data.GetFloat(line, keyMin);
        result[1] = data.GetFloat(line, keyMax);
        return result;
    }

    public void ParseConfig(string config)
    {
        _bodyConfigsRanked = new List<BodyConfig>();
        _bodyConfigsById = new Dictionary<string, BodyConfig>();
        _bodyConfigsByRarity = new Dictionary<int, List<BodyConfig>>();
        _bodyConfigsByCategory = new Dictionary<BodyCategory, List<BodyConfig>>();

        CSVData data = new CSVData(config, '\t');
        for (int i = 0; i < data.Count; ++i)
        {
            string bodyID = data.GetString(i, "BodyID");
            BodyCategory category = EnumUtil.Parse(data.GetString(i, "Category"), BodyCategory.invalid);
            // Rows with an empty ID, or whose category comes back invalid, are skipped and appear
            // in none of the four tables.
            if (!string.IsNullOrEmpty(bodyID) && category != BodyCategory.invalid)
            {
                BodyConfig bodyConfig = new BodyConfig()
                {
                    BodyID = bodyID,
                    Category = category,
                    Rank = data.GetInt(i, "Rank"),
                    Rarity = data.GetInt(i, "Rarity"),
                    BaseValue = data.GetInt(i, "BaseValue"),
                    MaxLevel = data.GetInt(i, "MaxLevel"),
                    MinPlayerLevel = data.GetInt(i, "MinPlayerLevel"),
                    RandomAccessAllowed = data.GetBool(i, "RandomAccessAllowed"),
                    Mass = data.GetFloat(i, "Mass"),
                    TopSpeed = ExtractMinMaxPair(data, i, "TopSpeedMin", "TopSpeedMax"),
                    Acceleration = ExtractMinMaxPair(data, i, "AccelerationMin", "AccelerationMax"),
                    Spin = ExtractMinMaxPair(data, i, "SpinMin", "SpinMax"),
                    BoostEfficiency = ExtractMinMaxPair(data, i, "BoostMin", "BoostMax"),
                    Gas = ExtractMinMaxPair(data, i, "GasMin", "GasMax"),
                    EvolutionID = data.GetString(i, "EvolutionID"),
                    AddOnsRarityBoosts = AddOnsRarityBoosts.FromJson(data.GetString(i, "AddOnsRarityBoosts").hashtableFromJson()),
                    TransmittedCharacteristics = TransmittedCharacteristics.FromJson(data.GetString(i, "TransmittedCharacteristics").hashtableFromJson())
                };

                List<string> coloredParts = new List<string>();
                string strColoredParts = data.GetString(i, "ColoredParts");
                // A null result leaves the list empty; entries that are not strings become null
                // items through the as cast.
                ArrayList coloredPartsArray = strColoredParts.arrayListFromJson();
                if (coloredPartsArray != null)
                {
                    foreach (object json in coloredPartsArray)
                    {
                        string item = json as string;
                        coloredParts.Add(item);
                    }
                }
                bodyConfig.ColoredParts = coloredParts;

                // A repeated ID overwrites the earlier entry here, but the rarity, category and
                // ranked lists keep every copy.
                _bodyConfigsById[bodyID] = bodyConfig;

                int rarity = bodyConfig.Rarity;
                if (!_bodyConfigsByRarity.ContainsKey(rarity))
                {
                    _bodyConfigsByRarity[rarity] = new List<BodyConfig>();
                }
                _bodyConfigsByRarity[rarity].Add(bodyConfig);

                if (!_bodyConfigsByCategory.ContainsKey(category))
                {
                    _bodyConfigsByCategory[category] = new List<BodyConfig>();
                }
                _bodyConfigsByCategory[category].Add(bodyConfig);

                //ranked entries
                _bodyConfigsRanked.Add(bodyConfig);
            }
        }

        // Sorting after the loop puts the list in ascending Rank order; for example, ranks 3, 1, 2
        // become 1, 2, 3. List.Sort is not stable, so rows with equal rank may come out in any
        // order.
        _bodyConfigsRanked.Sort((BodyConfig bc1, BodyConfig bc2) => { return bc1.Rank.CompareTo(bc2.Rank); });
    }

    /// <summary>
    /// Returns the stored list itself, so a caller that changes it changes the ranking.
    /// </summary>
    public List<BodyConfig> GetConfigsRanked()
    {
        return _bodyConfigsRanked;
    }

    public BodyConfig GetConfigById(string id)
    {
        if (_bodyConfigsById.ContainsKey(id))
        {
            return _bodyConfigsById[id];
        }

        return BodyConfig.Invalid;
    }

    public List<BodyConfig> GetConfigsByRarity(int rarity)
    {
        if (_bodyConfigsByRarity.ContainsKey(rarity))
        {
            return _bodyConfigsByRarity[rarity];
        }

        return new List<BodyConfig>();
    }

    public List<BodyConfig> GetConfigsByCategory(BodyCategory category)
    {
        if (_bodyConfigsByCategory.ContainsKey(category))
        {
            return _bodyConfigsByCategory[category];
        }

        return new List<BodyConfig>();
    }
    
    /// <summary>
    /// Copies the keys, so only categories with at least one kept row appear, and changing the
    /// result leaves the table alone.
    /// </summary>
    public List<BodyCategory> GetCategories()
    {
        return new List<BodyCategory>(_bodyConfigsByCategory.Keys);
    }
    
    /// <summary>
    /// Needs no parsed data. It capitalises the first letter of the enum name, so a member named
    /// abc gives "txt_otherBodyAbc".
    /// </summary>
    public static string GetBodyCategoryString(BodyCategory category)
    {
        string categoryName = category.ToString();
        if (!string.IsNullOrEmpty(categoryName))
        {
            categoryName = Char.ToUpper(categoryName[0]) + categoryName.Substring(1);
        }
        return "txt_otherBody" + categoryName;
    }

    #endregion

}

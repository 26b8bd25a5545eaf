/*
 * Describes one add-on: its ID, category, the body IDs it may or may not fit, rarity, value, level
 * gate and five stat bonuses.
 */
using System.Collections.Generic;

public struct AddOnConfig
{
    public string AddOnID;
    public AddOnCategory Category;

    public List<string> AllowedBodyIDs;
    public List<string> UnallowedBodyIDs;

    public int Rarity;
    public int BaseValue;
    
    public int MinPlayerLevel;

    public Bonus TopSpeedBonus;
    public Bonus AccelerationBonus;
    public Bonus SpinBonus;
    public Bonus BoostEfficiencyBonus;
    public Bonus GasBonus; 

    /// <summary>
    /// Lookups that find nothing return this value. It is marked by the invalid category and -1
    /// numbers, its body lists are empty rather than null, and its bonuses stay zero.
    /// </summary>
    public static AddOnConfig Invalid = new AddOnConfig()
    { 
        AddOnID = "Invalid",
        Category = AddOnCategory.invalid,
        AllowedBodyIDs = new List<string>(),
        UnallowedBodyIDs = new List<string>(),
        Rarity = -1,
        BaseValue = -1,
        MinPlayerLevel = -1
    };
}

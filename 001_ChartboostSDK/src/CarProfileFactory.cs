/*
 * Creates car profiles from database configs. A body is picked by rarity or by ID, add-ons are
 * chosen per category using rarity boosts and body restrictions, and colours are drawn through a
 * weighted rarity table. Every path ends in CreateBasedOnConfigs, which assigns a tick-based UID
 * and random colours; the fully specified overload then overwrites XP and colours with the values
 * it was given. Each rarity search walks down from the requested value towards 1 and picks
 * uniformly among the matches at the first rarity that has any.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

//*******************************************************************************************
// CarProfileFactory
//*******************************************************************************************
public static class CarProfileFactory
{
    /// <summary>
    /// Last UID issued, shared by every creation. For example, with a last UID of 1000 and a clock
    /// of 1000 the next UID is 1001; if the clock then reads 900, the one after is still 1002.
    /// </summary>
    private static long _lastUidTicks;

    /// <summary>
    /// Walks down from the requested rarity to the highest rarity that has at least one body that
    /// allows random access; rarity 3 with none at 3 tries 2, then 1.
    /// </summary>
    public static CarProfile CreateBasedOnRarity(int bodyRarity, Dictionary<AddOnCategory, int> addOns, bool useLevelLock)
    {
        var validBodyConfigs = new List<BodyConfig>();
        for (var r = bodyRarity; r > 0; --r)
        {
            // A copy, so the filter leaves the database's own list whole.
            validBodyConfigs = new List<BodyConfig>(Databases.BodyDB.GetConfigsByRarity(r));
            validBodyConfigs.RemoveAll(b => !b.RandomAccessAllowed);
            if (validBodyConfigs.Count > 0)
            {
                break;
            }
        }

        if (validBodyConfigs.Count <= 0)
        {
            Debug.LogError("ERROR: No available body of rarity: " + bodyRarity);
        }

        var bc = validBodyConfigs[UnityEngine.Random.Range(0, validBodyConfigs.Count)];
        var aocs = GenerateAddOns(bc, addOns);
        return CreateBasedOnConfigs(bc, aocs, useLevelLock);
    }

    /// <summary>
    /// Fills categories in three passes: one add-on from the XOR boost list, every AND boost, then
    /// any other category named in addOns. Boosted categories start from the requested rarity, or 1
    /// when the category is absent, plus the boost. For example, a request of 2 with a boost of 1
    /// searches rarity 3, then 2, then 1.
    /// </summary>
    private static List<AddOnConfig> GenerateAddOns(BodyConfig bc, Dictionary<AddOnCategory, int> addOns)
    {
        var aocs = new List<AddOnConfig>();
        var categories = new List<AddOnCategory>(System.Enum.GetValues(typeof(AddOnCategory)) as AddOnCategory[]);
        categories.Remove(AddOnCategory.invalid);

        // Shuffled on a copy so the body config's XOR list keeps its order; the shuffle makes the
        // first category that yields a valid add-on a random one.
        var xorAddOns = new List<AddOnRarityBoost>(bc.AddOnsRarityBoosts.XOR);
        if (xorAddOns.Count > 0)
        {
            xorAddOns.Shuffle();
            foreach (var xorAddOn in xorAddOns)
            {
                var category = xorAddOn.AddOnCategory;
                var baseRarity = addOns.ContainsKey(category) ? addOns[category] : 1;
                var chosenAddOnConfig = SelectAddOnConfig(bc, category, baseRarity + xorAddOn.Boost);
                if (AddOnCategory.invalid != chosenAddOnConfig.Category)
                {
                    aocs.Add(chosenAddOnConfig);
                    // Only one XOR add-on is taken; the remaining entries are skipped once a
                    // category succeeds.
                    break;
                }
            }

            // Every XOR category leaves the pool, unchosen ones included, so the last pass cannot
            // give the car a second XOR add-on.
            xorAddOns.ForEach(c => categories.Remove(c.AddOnCategory));
        }
        
        foreach (var boost in bc.AddOnsRarityBoosts.AND)
        {
            var category = boost.AddOnCategory;
            var baseRarity = addOns.ContainsKey(category) ? addOns[category] : 1;
            var chosenAddOnConfig = SelectAddOnConfig(bc, category, baseRarity + boost.Boost);
            if (AddOnCategory.invalid != chosenAddOnConfig.Category)
            {
                aocs.Add(chosenAddOnConfig);
            }
            // Removed even when no add-on was found, so the last pass does not retry this category
            // at its unboosted rarity.
            categories.Remove(category);
        }

        // Categories named by no boost get an add-on only when addOns requests them, with the
        // requested rarity as the search start.
        foreach (var category in categories)
        {
            if (addOns.ContainsKey(category))
            {
                var rarity = addOns[category];
                var chosenAddOnConfig = SelectAddOnConfig(bc, category, rarity);
                if (AddOnCategory.invalid != chosenAddOnConfig.Category)
                {
                    aocs.Add(chosenAddOnConfig);
                }
            }
        }
        return aocs;
    }

    /// <summary>
    /// Body plus the database's default wheel, no level lock, and random colours.
    /// </summary>
    public static CarProfile CreateBasedOnConfigIDs(string bodyConfigID)
    {
        var bc = Databases.BodyDB.GetConfigById(bodyConfigID);
        var aocs = new List<AddOnConfig>();
        aocs.Add(Databases.AddOnDB.GetDefaultWheelConfig());
        return CreateBasedOnConfigs(bc, aocs, false);
    }
    public static CarProfile CreateBasedOnConfigIDs(string bodyConfigID, Dictionary<AddOnCategory, int> addOns, bool useLevelLock)
    {
        var bc = Databases.BodyDB.GetConfigById(bodyConfigID);
        var aocs = GenerateAddOns(bc, addOns);
        return CreateBasedOnConfigs(bc, aocs, useLevelLock);
    }

    public static CarProfile CreateBasedOnConfigIDs(string bodyConfigID, List<string> addOnIDs, bool useLevelLock)
    {
        // These colours are passed on and replace the pair drawn inside CreateBasedOnConfigs.
        Color32 primary, secondary;
        PickColors(out primary, out secondary);
        return CreateBasedOnConfigIDs(bodyConfigID, addOnIDs, 1, primary, secondary, useLevelLock);
    }

    public static CarProfile CreateBasedOnConfigIDs(string bodyConfigID, List<string> addOnIDs, int level, Color primary, Color secondary, bool useLevelLock)
    {
        var bc = Databases.BodyDB.GetConfigById(bodyConfigID);
        var aocs = new List<AddOnConfig>();
        foreach (var aid in addOnIDs)
        {
            aocs.Add(Databases.AddOnDB.GetConfigById(aid));
        }
        CarProfile profile = CreateBasedOnConfigs(bc, aocs, useLevelLock);
        var levels = Databases.CarLevelDB.GetConfigs();
        // Clamps the 1-based level into the table. With a max level of 10, level 0 or 1 maps to
        // index 0 and level 50 maps to index 9; XP is then set to that table entry.
        var level_index = Mathf.Max(0, Mathf.Min(profile.GetMaxLevel() - 1, level - 1));
        profile.SetXP(levels[level_index]);
        profile.SetColors(primary, secondary);
        return profile;
    }

    /// <summary>
    /// A null or empty allow list admits every body.
    /// </summary>
    private static bool IsAllowedOnBody(BodyConfig bc, AddOnConfig aoc)
    {
        return null == aoc.AllowedBodyIDs || Enumerable.Count(aoc.AllowedBodyIDs) == 0 || aoc.AllowedBodyIDs.Contains(bc.BodyID);
    }

    /// <summary>
    /// A null or empty deny list blocks no body. A body on both lists is rejected, because the
    /// caller requires allowed and not disallowed.
    /// </summary>
    private static bool IsDisallowedOnBody(BodyConfig bc, AddOnConfig aoc)
    {
        return (null != aoc.UnallowedBodyIDs && Enumerable.Count(aoc.UnallowedBodyIDs) > 0 && aoc.UnallowedBodyIDs.Contains(bc.BodyID));
    }

    /// <summary>
    /// Returns AddOnConfig.Invalid when no rarity from the start down to 1 has a matching add-on,
    /// or when rarity is 0 or below. Callers test the returned Category against invalid.
    /// </summary>
    private static AddOnConfig SelectAddOnConfig(BodyConfig bc, AddOnCategory category, int rarity)
    {
        var validAddOnConfigs = new List<AddOnConfig>();
        for (var r = rarity; r > 0; --r)
        {
            var addOnConfigs = Databases.AddOnDB.GetConfigsByRarity(r);
            foreach (var aoc in addOnConfigs)
            {
                if (aoc.Category == category)
                {   // Same category
                    if (IsAllowedOnBody(bc, aoc) && !IsDisallowedOnBody(bc, aoc))
                    {   // Allowed body and not Disallowed body
                        validAddOnConfigs.Add(aoc);
                    }
                }
            }
            // If found some add on, choose some and do not look for lower rarity add on
            if (validAddOnConfigs.Count > 0)
            {
                return validAddOnConfigs[UnityEngine.Random.Range(0, validAddOnConfigs.Count)];
            }
        }
        return AddOnConfig.Invalid;
    }

    private static CarProfile CreateBasedOnConfigs(BodyConfig bc, List<AddOnConfig> aocs, bool useLevelLock)
    {
        // The UID comes from UTC ticks, one past the last UID when created within the same tick.
        var uid = (_lastUidTicks = Math.Max(System.DateTime.UtcNow.Ticks, _lastUidTicks + 1)).ToString();
        Color32 primary, secondary;
        PickColors(out primary, out secondary);
        return new CarProfile(uid, bc, aocs, primary, secondary, useLevelLock);
    }

    /// <summary>
    /// Weights read from KeyValueDB are indexed by rarity minus one, so weights [a, b, c] weigh
    /// rarities 1, 2 and 3. When no colour exists at the picked rarity, the search steps down; when
    /// none is found down to 1, the colour of ColorConfig.Invalid is used.
    /// </summary>
    private static void PickColors(out Color32 primary, out Color32 secondary)
    {
        var availColors = new List<ColorConfig>(Databases.ColorDB.GetAllConfigs().Values);

        var table = new WeightedList<int>();
        ArrayList probs = MiniJsonExtensions.arrayListFromJson(Databases.KeyValueDB.Get<string>(KeyValues.COLORS_RARITY_WEIGHT, "[]"));
        for (int i = 0; i < probs.Count; ++i)
        {
            table.Add(i, Convert.ToInt32(probs[i]));
        }

        var colorRarity = table.Pick() + 1;
        var validColors = new List<ColorConfig>();
        while ( validColors.Count == 0 && colorRarity > 0 )
        {
            validColors = availColors.FindAll(c => { return (c.Rarity == colorRarity); });
            // Decremented after the search, so the loop stops either with matches or after trying
            // rarity 1.
            --colorRarity;
        }

        ColorConfig chosenColorConfig = ColorConfig.Invalid;
        if (validColors.Count > 0)
        {
            chosenColorConfig = validColors[UnityEngine.Random.Range(0, validColors.Count)];
        }

        primary = chosenColorConfig.Color;
        // Without configured complements, the secondary is a fully saturated, fully bright hue. A
        // grey primary, whose hue carries no information, gets a random hue; any other primary
        // gets the opposite hue, e.g. 30 gives 210 and 300 gives 120.
        if (null != chosenColorConfig.ComplementaryColors && chosenColorConfig.ComplementaryColors.Count > 0)
        {
            secondary = chosenColorConfig.ComplementaryColors[UnityEngine.Random.Range(0, chosenColorConfig.ComplementaryColors.Count)];
        }
        else
        {
            float h, s, v;
            ColorUtil.ColorToHSV(primary, out h, out s, out v);
            if ( 0f == s )
            {
                secondary = ColorUtil.ColorFromHSV(UnityEngine.Random.Range(0f, 360f), 1f, 1f);
            }
            else
            {
                secondary = ColorUtil.ColorFromHSV((h + 180f) % 360f, 1f, 1f);
            }
        }
    }
}

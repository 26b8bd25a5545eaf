/*
 * Derives a car's level, rating, required XP and repair price from the car level table and
 * KeyValueDB settings, and edits a car's add-on IDs and XP.
 */
using UnityEngine;
using System.Collections;

public static class CarProfileHelper
{
    /// <summary>
    /// Counts level thresholds up to the car's XP and stops at the first greater one. For ascending
    /// thresholds [0, 100, 250], 120 XP gives level 2 and 250 XP gives level 3.
    /// </summary>
    public static int GetLevel(CarProfile car)
    {
        var db = Databases.CarLevelDB;
        int level = 0;

        var xps = db.GetConfigs();
        foreach (var xp in xps)
        {
            if (xp > car.GetXP())
            {   // When first xp that is greater than car's xp then current index is the level
                break;
            }
            ++level;
        }
        return level;
    }

    public static int GetRequiredXP(int level)
    {
        var db = Databases.CarLevelDB;
        return db.GetRequiredXP(level);
    }

    /// <summary>
    /// Sums the rating for the body's rarity and for each valid add-on's rarity, each looked up at
    /// index rarity minus one. A rarity of 0, or one beyond the list's length, adds 0.
    /// </summary>
    public static float GetRating(CarProfile car)
    {
        var db = Databases.KeyValueDB;
        var rating = 0f;
        {
            ArrayList rarityRating = MiniJsonExtensions.arrayListFromJson(db.Get<string>(KeyValues.BODIES_RARITY_TO_RATING, string.Empty));
            var rarity = car.GetBodyConfig().Rarity;
            rating = ( ( rarityRating.Count >= rarity ) && ( rarity > 0 ) ) ? JsonUtil.ToFloat(rarityRating[rarity - 1], 0f, true) : 0f;
        }

        ArrayList addOnRarityRating = MiniJsonExtensions.arrayListFromJson(db.Get<string>(KeyValues.ADDONS_RARITY_TO_RATING, string.Empty));
        foreach (var config in car.GetAddOnConfigs())
        {
            if ( AddOnCategory.invalid != config.Category )
            {
                var rarity = config.Rarity;
                rating += (addOnRarityRating.Count >= rarity && rarity > 0) ? JsonUtil.ToFloat(addOnRarityRating[rarity - 1], 0f, true) : 0f;
            }
        }

        return rating;
    }

    /// <summary>
    /// Removes the ID of the first current add-on in the new one's category, then appends the new
    /// ID. This keeps one add-on per category when the list had at most one there.
    /// </summary>
    public static void ApplyAddOn(CarProfile car, AddOnConfig newAddOn)
    {
        var currentAddOn = car.GetAddOnConfigs().FindAll(a => { return (a.Category == newAddOn.Category); });
        var addOns = car.AddOnConfigsId;
        if ( currentAddOn.Count > 0 )
        {
            var config = currentAddOn[0];
            addOns.RemoveAll( a => { return ( a.Value == config.AddOnID ); });
        }

        addOns.Add(new StringDataNode( newAddOn.AddOnID, true ) );
    }

    public static void AddXP(CarProfile car, int xp)
    {
        car.SetXP(car.GetXP() + xp);
        var level = CarProfileHelper.GetLevel(car);

        // ensure that cars cannot go over max level
        BodyConfig bc = car.GetBodyConfig();
        // Reaching or passing the max level pins XP to the amount required for that level, so any
        // extra XP is discarded.
        if(level >= bc.MaxLevel)
        {
            car.SetXP(GetRequiredXP(bc.MaxLevel));
            level = bc.MaxLevel;
        }
    }

    public static LootItemAmount GetCarProfileRepairPrice(CarProfile car)
    {
        return new LootItemAmount(car.GetRepairCostLootItemId(), car.GetRepairCost().Eval());
    }

}

/*
 * Reads two lists of add-on rarity boosts, under the XOR and AND keys, from a JSON table. Each
 * entry goes through AddOnRarityBoost.FromJson. An entry that is not a table reaches it as null
 * and comes back invalid, so it is dropped along with every other entry whose category is invalid.
 * A null table gives Invalid, which holds two empty lists.
 */
using System.Collections;
using System.Collections.Generic;

public struct AddOnsRarityBoosts
{
    public List<AddOnRarityBoost> XOR;
    public List<AddOnRarityBoost> AND;

    public static AddOnsRarityBoosts Invalid = new AddOnsRarityBoosts()
    {
        XOR = new List<AddOnRarityBoost>(),
        AND = new List<AddOnRarityBoost>()
    };

    public static AddOnsRarityBoosts FromJson(Hashtable ht)
    {
        if (ht != null)
        {
            List<AddOnRarityBoost> XOR = new List<AddOnRarityBoost>();
            // A new empty ArrayList is passed as the fallback argument, so the loop can run
            // without a null check.
            ArrayList arrayXOR = JsonUtil.ExtractArrayList(ht, "XOR", new ArrayList(), false);
            foreach (object itemXor in arrayXOR)
            {
                AddOnRarityBoost addOnRarityBoost = AddOnRarityBoost.FromJson(itemXor as Hashtable);
                if (addOnRarityBoost.AddOnCategory != AddOnCategory.invalid)
                {
                    XOR.Add(addOnRarityBoost);
                }
            }

            List<AddOnRarityBoost> AND = new List<AddOnRarityBoost>();
            ArrayList arrayAND = JsonUtil.ExtractArrayList(ht, "AND", new ArrayList(), false);
            foreach (object itemAnd in arrayAND)
            {
                AddOnRarityBoost addOnRarityBoost = AddOnRarityBoost.FromJson(itemAnd as Hashtable);
                if (addOnRarityBoost.AddOnCategory != AddOnCategory.invalid)
                {
                    AND.Add(addOnRarityBoost);
                }
            }

            return new AddOnsRarityBoosts()
            {
               XOR = XOR,
               AND = AND
            };
        }

        return Invalid;
    }
}

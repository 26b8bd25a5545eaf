/*
 * Pairs an add-on category with an integer boost read from a JSON table's addon and boost keys. A
 * null table yields Invalid, whose category is invalid and whose boost is zero.
 */
using System.Collections;

public struct AddOnRarityBoost
{
    public AddOnCategory AddOnCategory;
    public int Boost;

    public static AddOnRarityBoost Invalid = new AddOnRarityBoost()
    {
        AddOnCategory = AddOnCategory.invalid
    };

    public static AddOnRarityBoost FromJson(Hashtable ht)
    {
        if (ht != null)
        {
            return new AddOnRarityBoost()
            {
                AddOnCategory = EnumUtil.Parse(JsonUtil.ExtractString(ht, "addon", string.Empty, true), AddOnCategory.invalid),
                Boost = JsonUtil.ExtractInt(ht, "boost", 0, true)
            };
        }

        return Invalid;
    }
}

/*
 * Builds car profile comparers from JSON hashtables. Each object names a comparer type and a sort
 * direction, and a Combo object lists its primary comparers and tie-breakers as nested objects of
 * the same shape. CreateCarComparer maps a type to a fresh comparer instance, and ParseJsonData
 * calls itself for every nested entry, so combos can nest to any depth.
 */
using UnityEngine;
using System.Collections;

public static class CarProfileComparerFactory
{

    public static CarProfileComparer FromJsonData(Hashtable json)
    {
        return ParseJsonData(json);
    }


    /// <summary>
    /// Member names double as JSON keys through ToString, so renaming a member changes which key is
    /// read.
    /// </summary>
    enum JsonKey
    {
        ComparerType,
        Descending,
        ComboList,
        TieBreakers,
    }
    /// <summary>
    /// Returns null for a null table or for a type with no comparer. Inside a combo, null entries
    /// and entries that fail to parse are dropped, and the rest of the comparer is still built.
    /// </summary>
    private static CarProfileComparer ParseJsonData(Hashtable json)
    {
        if (null == json)
        {
            return null;
        }

        // ComparerType is parsed with Unknow as the fallback, and CreateCarComparer answers Unknow
        // with a logged error and null; Descending defaults to false.
        var comparerType = EnumUtil.Parse(JsonUtil.ExtractString(json, JsonKey.ComparerType.ToString(), CarProfileComparerType.Unknow.ToString(), true), CarProfileComparerType.Unknow);
        var descending = JsonUtil.ExtractBool(json, JsonKey.Descending.ToString(), false, true);
        var res = CreateCarComparer(comparerType);
        if (null != res)
        {
            res.Descending = descending;
            if (CarProfileComparerType.Combo == comparerType)
            {
                // Both the type check and the cast guard the list parsing, so ComboList and
                // TieBreakers keys on non-Combo objects are ignored.
                var combo = res as CarProfileComboComparer;
                if (null != combo)
                {
                    var comboList = JsonUtil.ExtractArrayList(json, JsonKey.ComboList.ToString(), new ArrayList(), true);
                    foreach (Hashtable j in comboList)
                    {
                        if (null != j)
                        {
                            var entry = ParseJsonData(j);
                            if (null != entry)
                            {
                                combo.Add(entry);
                            }
                        }
                    }
                    // TieBreakers falls back to an empty ArrayList, so a combo without the key
                    // simply has no tie-breakers.
                    comboList = JsonUtil.ExtractArrayList(json, JsonKey.TieBreakers.ToString(), new ArrayList(), false);
                    foreach (Hashtable j in comboList)
                    {
                        if (null != j)
                        {
                            var entry = ParseJsonData(j);
                            if (null != entry)
                            {
                                combo.AddTieBreaker(entry);
                            }
                        }
                    }

                }
            }
        }
        return res;
    }

    /// <summary>
    /// Each call returns a new instance. Any type without a case here, Unknow included, logs an
    /// error and returns null.
    /// </summary>
    public static CarProfileComparer CreateCarComparer(CarProfileComparerType sortType)
    {
        switch (sortType)
        {
            case CarProfileComparerType.Rank:
                return new CarProfileCompareRank();
            case CarProfileComparerType.Rating:
                return new CarProfileCompareRating();
            case CarProfileComparerType.SellValue:
                return new CarProfileCompareSellValue();
            case CarProfileComparerType.Speed:
                return new CarProfileCompareSpeed();
            case CarProfileComparerType.Spin:
                return new CarProfileCompareSpin();
            case CarProfileComparerType.Boost:
                return new CarProfileCompareBoost();
            case CarProfileComparerType.Category:
                return new CarProfileCompareCategory();
            case CarProfileComparerType.Combo:
                return new CarProfileComboComparer();
            case CarProfileComparerType.Level:
                return new CarProfileCompareLevel();
            case CarProfileComparerType.Gas:
                return new CarProfileCompareGas();
            default:
                Debug.LogError("Unknow Car Profile Comparer");
                break;
        }
        return null;
    }

}

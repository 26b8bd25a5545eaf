/*
 * Defines IComparer implementations for CarProfile, each ordering by one value: max speed, rank,
 * floored rating, sell value, boost, spin, gas, level or body category. The base class multiplies
 * the subclass's ascending result by -1 when Descending is set. CarManager's best-car sort leaves
 * them ascending and takes the last element as the best.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class CarProfileComparer : IComparer<CarProfile>
{
    private bool											_descending;
    public bool Descending
    {
        get { return _descending; }
        set
        {
            if (_descending != value)
            {
                _descending										= value;
                _descendingMod									= _descending ? -1 : 1;
            }
        }
    }

    /// <summary>
    /// Kept in step by the Descending setter; 1 means ascending and -1 descending.
    /// </summary>
    private int												_descendingMod = 1;

    public virtual int Compare(CarProfile x, CarProfile y)
    {
        int result												= CompareProfile(x, y) * _descendingMod;
		return result;
    }

    protected abstract int											CompareProfile(CarProfile x, CarProfile y);

}

public class CarProfileCompareSpeed : CarProfileComparer
{
    protected override int CompareProfile(CarProfile x, CarProfile y)
    {
        int result												= x.GetMaxSpeed().CompareTo(y.GetMaxSpeed());
        return result;
    }
}

public class CarProfileCompareRank : CarProfileComparer
{
    protected override int CompareProfile(CarProfile x, CarProfile y)
    {
        int result												= x.GetRank().CompareTo(y.GetRank());
        return result;
    }
}

public class CarProfileCompareRating : CarProfileComparer
{
    protected override int CompareProfile(CarProfile x, CarProfile y)
    {
        // Ratings are floored first, so 3.2 and 3.9 compare equal.
        int result												= Mathf.FloorToInt(x.GetRating())
            .CompareTo(Mathf.FloorToInt(y.GetRating()));
        return result;
    }
}

public class CarProfileCompareSellValue : CarProfileComparer
{
    protected override int CompareProfile(CarProfile x, CarProfile y)
    {
        int result												= x.GetSellValue().CompareTo(y.GetSellValue());
        return result;
    }
}

public class CarProfileCompareBoost : CarProfileComparer
{
    protected override int CompareProfile(CarProfile x, CarProfile y)
    {
        int result												= x.GetBoost().CompareTo(y.GetBoost());
        return result;
    }
}

public class CarProfileCompareSpin : CarProfileComparer
{
    protected override int CompareProfile(CarProfile x, CarProfile y)
    {
        int result												= x.GetSpin().CompareTo(y.GetSpin());
        return result;
    }
}

public class CarProfileCompareGas : CarProfileComparer
{
    protected override int CompareProfile(CarProfile x, CarProfile y)
    {
        int result												= x.GetGas().CompareTo(y.GetGas());
        return result;
    }
}

public class CarProfileCompareLevel : CarProfileComparer
{
    protected override int CompareProfile(CarProfile x, CarProfile y)
    {
        int result												= x.GetLevel().CompareTo(y.GetLevel());
        return result;
    }
}

public class CarProfileCompareCategory : CarProfileComparer
{
    protected override int CompareProfile(CarProfile x, CarProfile y)
    {
        // Categories compare by enum name as text, so the order is alphabetical, not by enum
        // value.
        int result												= x.GetBodyConfig()
            .Category.ToString().CompareTo(y.GetBodyConfig().Category.ToString());
        return result;
    }
}

/*
 * Chains car profile comparers into one ordering. CompareProfile asks each comparer added with
 * Add, in insertion order, and returns the first non-zero result. Compare runs the tie-breaker
 * list the same way, but only when base.Compare returns zero. With both lists empty, every pair
 * compares as zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarProfileComboComparer : CarProfileComparer
{
    private List<CarProfileComparer> _comparer;
    private List<CarProfileComparer> _tieBreakers;

    public CarProfileComboComparer()
    {
        _comparer = new List<CarProfileComparer>();
        _tieBreakers = new List<CarProfileComparer>();
    }

    public void Add(CarProfileComparer toAdd)
    {
        _comparer.Add(toAdd);
    }

    public void AddTieBreaker(CarProfileComparer toAdd)
    {
        _tieBreakers.Add(toAdd);
    }
    
    public void Clear()
    {
        _comparer.Clear();
        _tieBreakers.Clear();
    }

    public override int Compare(CarProfile x, CarProfile y)
    {
        // Tie-breakers are called directly here rather than through CompareProfile, so whatever
        // base.Compare does with the primary result never touches their results.
        int res = base.Compare(x, y);
        if (0 == res)
        {
            foreach (var comparer in _tieBreakers)
            {
                res = comparer.Compare(x, y);
                if (0 != res)
                {
                    break;
                }
            }
        }
        return res;
    }

    protected override int CompareProfile(CarProfile x, CarProfile y)
    {
        int res = 0;

        foreach (var comparer in _comparer)
        {
            res = comparer.Compare(x, y);
            if (0 != res)
            {
                break;
            }
        }

        return res;
    }
}

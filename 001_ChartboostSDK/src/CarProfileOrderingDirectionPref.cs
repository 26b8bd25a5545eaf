/*
 * Keeps a sort direction choice per ordering, with defaults for orderings never set, and converts
 * the choices to and from JSON keyed by ordering name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CarProfileOrderingDirectionPref
{
    private Dictionary<CarProfileOrdering, bool> _preference = new Dictionary<CarProfileOrdering, bool>();

    public void Set(CarProfileOrdering ordering, bool descending)
    {
        _preference[ordering] = descending;
    }

    /// <summary>
    /// Unset orderings default to descending, except Rating, which defaults to ascending (false).
    /// </summary>
    public bool Get(CarProfileOrdering ordering)
    {
        if (_preference.ContainsKey(ordering))
        {
            return _preference[ordering];
        }
        
        switch (ordering)
        {
            case CarProfileOrdering.Rating:
                break;
            default:
                return true;
        }

        return false;
    }

    public Hashtable ToJsonData()
    {
        var json = new Hashtable();

        foreach (var entry in _preference)
        {
            json[entry.Key.ToString()] = entry.Value;
        }

        return json;
    }

    /// <summary>
    /// Keys are parsed with Rating as the fallback, so an unparsed key writes Rating's entry. A
    /// missing or unreadable value counts as descending.
    /// </summary>
    public static CarProfileOrderingDirectionPref FromJson(string json)
    {
        var hashtable = MiniJsonExtensions.hashtableFromJson(json);
        var item = new CarProfileOrderingDirectionPref();
        if (null != hashtable)
        {
            foreach (string key in hashtable.Keys)
            {
                var ordering = EnumUtil.Parse<CarProfileOrdering>(key, CarProfileOrdering.Rating);
                var descending = JsonUtil.ExtractBool(hashtable, key, true, true);
                item.Set(ordering, descending);
            }
        }

        return item;
    }
}

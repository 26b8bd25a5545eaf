/*
 * Holds how the car list is sorted, which is the ordering, the direction and grouping by category.
 * It builds the matching comparer from the CAR_PROFILE_ORDERING key value, whose JSON maps each
 * ordering name to a comparer description for CarProfileComparerFactory. The Change methods leave
 * the current state as it is and return a new instance that shares the same persistent string,
 * whose constructor rebuilds the comparer. Create loads the saved choice from a persistent string,
 * and Save writes it back.
 */
using UnityEngine;
using System.Collections;


public class CarProfileOrderingState
{
    public const CarProfileOrdering DefaultOrdering = CarProfileOrdering.Rating;

    //Persistent 
    private PersistentString _persistentProfile;
    /// <summary>
    /// Built only in the constructors. Setting Ordering, Descending or GroupByCategory afterwards
    /// does not rebuild it, so the Change methods are needed to get a matching comparer.
    /// </summary>
    private CarProfileComboComparer _currentCarProfileSorter;
    
    //Private Constructor
    private CarProfileOrderingState()
    {
        Ordering = CarProfileOrdering.Rating;
        Descending = false;
        GroupByCategory = false;
        
        Hashtable sortList = MiniJsonExtensions.hashtableFromJson(Databases.KeyValueDB.Get<string>(KeyValues.CAR_PROFILE_ORDERING, "{}"));
        if (null != sortList)
        {
            if (sortList.ContainsKey(Ordering.ToString()))
            {
                _currentCarProfileSorter = new CarProfileComboComparer();
                // GroupByCategory was just set to false, so this constructor never adds the
                // category comparer.
                if (GroupByCategory)
                {
                    _currentCarProfileSorter.Add(CarProfileComparerFactory.CreateCarComparer(CarProfileComparerType.Category));
                }
                var comparer = CarProfileComparerFactory.FromJsonData(sortList[Ordering.ToString()] as Hashtable);
                if (null != comparer)
                {
                    comparer.Descending = Descending;
                    _currentCarProfileSorter.Add(comparer);
                }
                else
                {
                    Debug.LogWarning("Unable to create sorting profile. Valid json in key values.");
                }
            }
        }
        else
        {
            Debug.LogError("Car Profile Ordering key value cant be read");
            _currentCarProfileSorter = new CarProfileComboComparer();
        }
    }
    // Private Constructor to be called from save data
    private CarProfileOrderingState(PersistentString persistentProfile, CarProfileOrdering ordering, bool descending, bool group)
    {
        // Set memebers
        _persistentProfile = persistentProfile;
        Ordering = ordering;
        Descending = descending;
        GroupByCategory = group;
        Hashtable sortList = MiniJsonExtensions.hashtableFromJson(Databases.KeyValueDB.Get<string>(KeyValues.CAR_PROFILE_ORDERING, "{}"));
        if (null != sortList)
        {
            _currentCarProfileSorter = new CarProfileComboComparer();
            // The category comparer goes first, so grouping is the primary key and the chosen
            // ordering sorts only within each category.
            if (GroupByCategory)
            {
                _currentCarProfileSorter.Add(CarProfileComparerFactory.CreateCarComparer(CarProfileComparerType.Category));
            }
            // A missing ordering entry reads as null from the Hashtable, so the factory returns
            // null, a warning is logged and the sorter holds no comparer.
            var comparer = CarProfileComparerFactory.FromJsonData(sortList[Ordering.ToString()] as Hashtable);
            if (null != comparer)
            {
                // The state's direction replaces any Descending the JSON set on the top-level
                // comparer; nested entries keep their own.
                comparer.Descending = Descending;
                _currentCarProfileSorter.Add(comparer);
            }
            else
            {
                Debug.LogWarning("Unable to create sorting profile. Valid json in key values.");
            }
        }
        else
        {
            Debug.LogError("Car Profile Ordering key value cant be read");
            _currentCarProfileSorter = new CarProfileComboComparer();
        }
    }

    // Properties
    public CarProfileOrdering Ordering
    {
        get; set;
    }

    public CarProfileComparer Comparer
    {
        get {
            return _currentCarProfileSorter;
        }
        // Assignments are ignored; the comparer changes only when a new state is built.
        private set {
            // no-op
        }
    }

    public bool GroupByCategory { get; set; }
    
    public bool Descending
    {
        get; set;
    }

    public CarProfileOrderingState InverseSortDirection()
    {
        return new CarProfileOrderingState ( _persistentProfile, Ordering, !Descending, GroupByCategory );
    }

    public CarProfileOrderingState ChangeSortDirection( bool descending )
    {
        return new CarProfileOrderingState ( _persistentProfile, Ordering, descending, GroupByCategory );
    }

    public CarProfileOrderingState ChangeOrdering(CarProfileOrdering ordering)
    {
        return new CarProfileOrderingState( _persistentProfile, ordering, Descending, GroupByCategory ); 
    }

    public CarProfileOrderingState ChangeOrderingByGroup(bool group)
    {
        return new CarProfileOrderingState( _persistentProfile, Ordering, Descending, group );
    }
    
    /// <summary>
    /// Writes only ordering, direction and grouping, and does nothing when the state has no
    /// persistent string.
    /// </summary>
    public void Save()
    {
        if ( _persistentProfile != null )
        {
            _persistentProfile.Set( ToJsonData().toJson() );
        }
    }

    // Data
    private Hashtable ToJsonData()
    {
        var json = new Hashtable();
        json[JsonKey.ProfileOrdering.ToString()] = Ordering.ToString();
        json[JsonKey.Descending.ToString()] = Descending;
        json[JsonKey.Group.ToString()] = GroupByCategory;
        return json;
    }

    // Data keys
    private enum JsonKey
    {
        ProfileOrdering,
        Descending,
        Group,
    }
    
    // Static Functions
    public static CarProfileOrderingState Create( string persistentDataId )
    {
        PersistentString container = new PersistentString( persistentDataId );
        return CarProfileOrderingState.FromPersistentData( container );
    }
    
    /// <summary>
    /// Data that does not parse gives Rating, descending and no grouping. Parsed data that lacks a
    /// direction key defaults to ascending instead.
    /// </summary>
    private static CarProfileOrderingState FromPersistentData ( PersistentString persistentProfile )
    {        
        Hashtable hashtable = MiniJsonExtensions.hashtableFromJson(persistentProfile.Get());
        if ( hashtable != null )
        {
            // A missing ordering is read as null and parsed with Rating as the fallback.
            CarProfileOrdering       ordering   = EnumUtil.Parse( JsonUtil.ExtractString( hashtable, JsonKey.ProfileOrdering.ToString(), null, true ), CarProfileOrdering.Rating );
            bool       descending = JsonUtil.ExtractBool( hashtable, JsonKey.Descending.ToString(), false, true );
            bool       group = JsonUtil.ExtractBool( hashtable, JsonKey.Group.ToString(), false, true );
            return new CarProfileOrderingState( persistentProfile, ordering, descending, group);
        }

        return new CarProfileOrderingState( persistentProfile, CarProfileOrdering.Rating, true, false);
    }
}

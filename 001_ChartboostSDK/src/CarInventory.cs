/*
 * Holds the player's garage as a persisted data-node tree. The constructor registers four named
 * children: an insertion counter, a dictionary of car profiles keyed by UID, the lead car's UID,
 * and a change count. Add, Remove and IncreaseCapacity each bump ChangesCount, so readers can
 * detect edits by comparing the count. Capacity is not stored here; it is read as the garage-slot
 * amount in the loot inventory and capped by a key-value setting that defaults to 100. After JSON
 * is applied, entries whose profile is null or has an empty UID are purged.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class CarInventory : CustomDataNode<CarInventory>, IEnumerable<CarProfile>
{	
	private readonly IntDataNode _insertionIndex;
	private readonly DictDataNode<CarProfile> _carProfiles;
	private readonly StringDataNode _leadCarId;
	public readonly LongDataNode _changesCount;
	
	public CarInventory()
		: base(true)
	{
		// Attributes initialisation
		_insertionIndex = AddChild<IntDataNode>("InsertionIndex", new IntDataNode(0, true));
		_carProfiles = AddChild<DictDataNode<CarProfile>>("CarProfiles",new DictDataNode<CarProfile>(true));
		_leadCarId = AddChild<StringDataNode>("LeadCarId",new StringDataNode(string.Empty,false));
		_changesCount = AddChild<LongDataNode>("ChangesCount",new LongDataNode());
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
	
	public int IncrementInsertionIndex()
	{	
		// Pre-increment: from the initial 0, the first call returns 1.
		return ++_insertionIndex.Value;
	}
	
	public string LeadCarId
	{ 
		get { return _leadCarId.Value; }
		set { _leadCarId.Value = value; }
	}

	public long ChangesCount
	{
		get { return _changesCount.Value; }
	}

	public void SetLeadCar(CarProfile car)
	{
		// A null car is ignored, and the previous lead is kept.
		if (car != null)
			_leadCarId.Value = car.GetUID();
	}
	
	public CarProfile GetLeadCar()
	{
		// The lead is resolved by UID on each call; Remove does not clear LeadCarId, so a removed
		// lead yields null here.
		if (_carProfiles.ContainsKey(_leadCarId.Value))
		{
			return _carProfiles[_leadCarId.Value];
		}
		return null;
	}
	
	public int Count
	{		
		get { return _carProfiles.Count; }
	}
	
	public void AddInventoryInsertListener(Action<string, CarProfile> callback)
	{
		_carProfiles.AddInsertListener(callback);
	}
	
	public void AddInventoryDeleteListener(Action<Dictionary<string, CarProfile>> callback)
	{
		_carProfiles.AddDeleteListener(callback);
	}
	
	public void AddInventoryChangeListener(Action<DictDataNode<CarProfile>, object> callback)
	{
		_carProfiles.AddChangeListener(callback);
	}
	
	public void RemoveInventoryInsertListener(Action<string,CarProfile> callback)
	{
		_carProfiles.RemoveInsertListener(callback);
	}
	
	public void RemoveInventoryDeleteListener(Action<Dictionary<string, CarProfile>> callback)
	{
		_carProfiles.RemoveDeleteListener(callback);
	}
	
	public void RemoveInventoryChangeListener(Action<DictDataNode<CarProfile>, object> callback)
	{
		_carProfiles.RemoveChangeListener(callback);
	}
	
	public CarProfile Get(string uid)
	{
		return _carProfiles.ContainsKey(uid) ? _carProfiles[uid] : null;
	}

	/// <summary>
	/// Checks whether or not the inventory contains the given car.
	/// </summary>
	/// <returns><c>true</c>, if car is present in the inventory, <c>false</c> otherwise.</returns>
	public bool Contains(string uid)
	{
		return _carProfiles.ContainsKey(uid);
	}

	public int GetCapacity()
	{
		return AutoSingleton<GameStateLocalManager>.Instance.State.Profile.LootInventory.GetAmount (LootItemFactory.LOOT_GARAGE_SLOT);	
	}
	
	public  bool IsOverStocked()
	{
		// The check is a strict excess: 5 cars in 5 slots is not over-stocked, but 6 is.
		return _carProfiles.Count > GetCapacity();
	}
	
	public void IncreaseCapacity(LootItemAmount garageSlot)
	{
		LootInventoryHelper.Add(garageSlot);
		OnCarInventoryChanges();
	}

	public bool CanIncreaseCapacity()
	{
		// With the default cap of 100, a capacity of 99 returns true and 100 returns false.
		return GetCapacity() < Databases.KeyValueDB.Get<int>(KeyValues.INVENTORY_CAR_MAX_CAPACITY, 100);
	}

	public IEnumerable<CarProfile> GetCars()
	{
		return _carProfiles.Values;
	}

	public void Add(CarProfile car)
	{
		if(car != null)
		{
			_carProfiles.Add(car.GetUID(), car);
			// The thumbnail is created before the change count moves, so listeners polling the
			// count find it present.
			AutoSingleton<CarThumbnailManager>.Instance.CreateCarThumbnail(car, false);
			OnCarInventoryChanges();
		}
	}

	/// <summary>
	/// Remove the specified car from the inventory.
	/// </summary>
	/// <param name="car">Car.</param>
	/// <param name="destroyThumbnail">The value indicate whether or not the thumbnail related to the removed car should be destroyed.</param>
	public void Remove(CarProfile car, bool destroyThumbnail)
	{
		if(car != null)
		{
			string uid = car.GetUID();
			if(Contains(uid))
			{						
				// An unknown UID takes the warning branch below instead: nothing is removed and
				// the count is not bumped.
				_carProfiles.Remove(uid);
				// Remove the car thumbnail.				
				if (destroyThumbnail)
				{
					AutoSingleton<CarThumbnailManager>.Instance.DeleteCarThumbnail(car);
				}				
				OnCarInventoryChanges();
			}
			else
			{
				UnityEngine.Debug.LogWarning("Can't find the car you try to remove from the inventory: " + uid);
			}
		}
	}

	private void OnCarInventoryChanges()
	{	
		_changesCount.Value ++;
	}

	
	public IEnumerator<CarProfile> GetEnumerator()
	{
		return _carProfiles.Values.GetEnumerator();
	}

	public override void ApplyJsonData (object data)
	{
		base.ApplyJsonData (data);

		// Keys are collected first, because removing while enumerating Keys would break the
		// enumeration.
		List<string> toRemove = new List<string>();

		foreach(var uid in this._carProfiles.Keys)
		{
			var car = this._carProfiles[uid];
			if(car == null || string.IsNullOrEmpty(car.GetUID()))
				toRemove.Add(uid);					
		}

		this._carProfiles.RemoveAll(toRemove);		
	}
}

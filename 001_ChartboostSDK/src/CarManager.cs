/*
 * Fronts the player's garage (car inventory) and showroom inventory, both taken from the local
 * game state profile in Load. OnAwake must run first: it reads the slot price, price multiplier,
 * capacity reward and weighted selection specs from the key-value database, and only then binds
 * the inventories. Most members pass straight through to those inventories or to the repair, sell
 * and fuse helpers. Random and "best car" picks skip broken cars, and the best-car path sorts by a
 * chosen stat with level as a tie-breaker.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CarManager : DontDestroyAutoSingleton<CarManager>
{
    private CarInventory					_carInventory;
    private ShowroomInventory				_showroomInventory;

	/// <summary>
	/// Scales the per-step slot price in GetNewSlotsPrice; it falls back to 1 when the key is
	/// absent.
	/// </summary>
	private int 							_priceMultiplier;
	private LootItemAmount 					_newSlotBasePrice;
	/// <summary>
	/// Its Amount is both the number of slots IncreaseCapacity hands to the inventory and the step
	/// size GetNewSlotsPrice divides the extra capacity by.
	/// </summary>
	private LootItemAmount 					_increaseGarageReward;
	/// <summary>
	/// Holds a weight for each comparer type whose enum name appears as a key in the stored JSON;
	/// types missing from the JSON are simply absent.
	/// </summary>
	private Dictionary<CarProfileComparerType, int> 	_selectionSpecs;

    protected override void OnAwake()
    {
		KeyValueDatabase kvdb = Databases.KeyValueDB;

		_priceMultiplier			   			= kvdb.Get(KeyValues.INVENTORY_INCREASE_PRICE_MULTIPLIER, 1);
		string increasePriceData			   	= kvdb.Get<string>(KeyValues.INVENTORY_INCREASE_PRICE, string.Empty);
		string increaseGarageRewardData		= kvdb.Get<string>(KeyValues.INVENTORY_CAR_INCREASE_REWARD, string.Empty);
		_increaseGarageReward 		   			= new LootItemAmount();
		_increaseGarageReward.ApplyJsonData(MiniJsonExtensions.hashtableFromJson(increaseGarageRewardData));
		_newSlotBasePrice 			   			= new LootItemAmount();
		_newSlotBasePrice.ApplyJsonData(MiniJsonExtensions.hashtableFromJson(increasePriceData));

		_selectionSpecs							= new Dictionary<CarProfileComparerType, int>();
		string specData							= kvdb.Get(KeyValues.RANDOM_CAR_SELECTION_SPECS, string.Empty);
		var specs								= MiniJsonExtensions.hashtableFromJson(specData);
		// When the spec JSON gives no table, the dictionary stays empty. GetRandomCompareSpec then
		// returns Speed and GetSpecTypes returns an empty array.
		if(specs != null)
		{
			foreach(CarProfileComparerType type in Enum.GetValues(typeof(CarProfileComparerType)))
			{
				if(specs.ContainsKey(type.ToString()))
				{
					// The key is known to exist here, so 100 only matters as the extractor's
					// fallback value.
					_selectionSpecs.Add(type, JsonUtil.ExtractInt(specs, type.ToString(), 100));
				}
			}
		}

        // The inventories are bound before base.OnAwake is called.
        Load();

        base.OnAwake();
    }

    private void Load()
    {
        // Every other member reads these two fields, so any call made before OnAwake has run finds
        // them unset.
        _carInventory = AutoSingleton<GameStateLocalManager>.Instance.State.Profile.CarInventory;
        _showroomInventory = AutoSingleton<GameStateLocalManager>.Instance.State.Profile.ShowroomInventory;
    }

    /// <summary>
    /// The first car in enumeration order is repaired whether or not it is broken; an empty garage
    /// gives null.
    /// </summary>
    public CarProfile GetRepairedFirstCar()
    {
		var cars = new List<CarProfile>(GetCarInventory());

		if(cars.Count > 0)
        {
	        CarProfile c = cars[0];

	        AutoSingleton<RepairHelper>.Instance.Repair(c);

	        return c;
        }

        return null;
    }

	/// <summary>
	/// The pick is uniform among cars that are not broken. Range with int bounds excludes the upper
	/// bound, so with 3 usable cars r is 0, 1 or 2. It returns null when every car is broken or the
	/// garage is empty.
	/// </summary>
	public CarProfile GetRandomCar()
	{
		List<CarProfile> inventory = new List<CarProfile>();
		foreach (CarProfile c in GetCarInventory())
		{
			if (!IsCarBroken(c))
				inventory.Add(c);
		}

		if(inventory.Count > 0)
		{
			int r = UnityEngine.Random.Range(0, inventory.Count);
			return inventory[r];
		}

		return null;
	}

	/// <summary>
	/// Each configured type goes into the WeightedList with its stored weight. Speed is the
	/// fallback only when no spec was configured.
	/// </summary>
	public CarProfileComparerType GetRandomCompareSpec()
	{
		if(_selectionSpecs.Count > 0)
		{
			var weighted = new WeightedList<CarProfileComparerType>();
			foreach(var key in _selectionSpecs.Keys)
			{
				weighted.Add(key, _selectionSpecs[key]);
			}

			return weighted.Pick();
		}

		return CarProfileComparerType.Speed;
	}

	/// <summary>
	/// Returns a text key; Rank, SellValue and any other unlisted type share the rating key.
	/// </summary>
	public string GetCompareSpecName(CarProfileComparerType type)
	{
		switch(type)
		{
			case CarProfileComparerType.Speed:
				return "txt_carOrderingSpeed";
			case CarProfileComparerType.Level:
				return "txt_carOrderingLevel";
			case CarProfileComparerType.Boost:
				return "txt_carOrderingBoost";
			case CarProfileComparerType.Spin:
				return "txt_carOrderingSpin";
			case CarProfileComparerType.Gas:
				return "txt_carOrderingGas";
			default:
				return "txt_carOrderingRating";
		}
	}

	/// <summary>
	/// Lists only the types present in the stored spec table, in the dictionary's key order.
	/// </summary>
	public CarProfileComparerType[] GetSpecTypes()
	{
		var specTypes = new CarProfileComparerType[_selectionSpecs.Keys.Count];
		_selectionSpecs.Keys.CopyTo(specTypes, 0);
		return specTypes;
	}

	/// <summary>
	/// The pick is not random: it is the top car under the chosen ordering. Rank and SellValue are
	/// ranked by speed, and Level has no tie-breaker. It returns null when nothing matches or the
	/// winner's body config is BodyConfig.Invalid.
	/// </summary>
	public CarProfile GetRandomGoodCar(CarProfileComparerType compareType, BodyCategory category = BodyCategory.invalid, string bodyId = "")
	{
		IComparer<CarProfile> primaryComparer = null;
		IComparer<CarProfile> secondaryComparer = null;

		switch (compareType)
		{
			case CarProfileComparerType.Speed:
			case CarProfileComparerType.Rank:
			case CarProfileComparerType.SellValue:
				primaryComparer = new CarProfileCompareSpeed();
				secondaryComparer = new CarProfileCompareLevel();
				break;
			case CarProfileComparerType.Level:
				primaryComparer = new CarProfileCompareLevel();
				break;
			case CarProfileComparerType.Boost:
				primaryComparer = new CarProfileCompareBoost();
				secondaryComparer = new CarProfileCompareLevel();
				break;
			case CarProfileComparerType.Spin:
				primaryComparer = new CarProfileCompareSpin();
				secondaryComparer = new CarProfileCompareLevel();
				break;
			case CarProfileComparerType.Gas:
				primaryComparer = new CarProfileCompareGas();
				secondaryComparer = new CarProfileCompareLevel();
				break;
			default:
				primaryComparer = new CarProfileCompareRating();
				secondaryComparer = new CarProfileCompareLevel();
				break;
		}

		// The primary comparer is joined to the secondary one with Then when a secondary exists.
		CarProfile car = this.GetBestCar(primaryComparer, secondaryComparer, category, bodyId);

		// Rejects a car whose body id does not resolve to a real body config.
		return ((car != null && car.GetBodyConfig().BodyID != BodyConfig.Invalid.BodyID) ? car : null);
	}

	private CarProfile GetBestCar(IComparer<CarProfile> primaryComparer, IComparer<CarProfile> secondaryComparer, BodyCategory category, string bodyId)
	{
        List<CarProfile> inventory = new List<CarProfile>(_carInventory.GetCars());
		// Drops broken cars, then cars outside category unless category is invalid (meaning any),
		// then cars whose body id differs unless bodyId is empty.
		inventory.RemoveAll(delegate (CarProfile car)
		{
			return (IsCarBroken(car) ||
					((category != BodyCategory.invalid) && (car.GetBodyConfig().Category != category)) ||
					((!string.IsNullOrEmpty(bodyId)) && !car.GetBodyConfig().BodyID.Equals(bodyId)));
		});

		if (inventory.Count > 0)
		{
			if (primaryComparer != null)
			{
				// The comparers are freshly built and never set to Descending, so the sort is
				// ascending and the best car ends up last.
				if (secondaryComparer != null)
					inventory.Sort(primaryComparer.Then(secondaryComparer));
				else
					inventory.Sort(primaryComparer);

                List<CarProfile> validCars = new List<CarProfile>(inventory);
                // Garage-category cars lose to any other survivor. Example: sorted [sport B speed
                // 5, garage A speed 10] gives validCars [B], so B is returned. A garage car is
                // returned only when every survivor is garage-category.
                validCars.RemoveAll(car => car.GetBodyConfig().Category == BodyCategory.garage);

                return validCars.Count > 0 ? validCars[validCars.Count - 1] : inventory[inventory.Count - 1];
            }
		}

		return null;
	}

    public int GetShowroomInventoryCount()
    {
        return _showroomInventory.Count;
    }

    public int GetShowroomInventoryMaxCount()
    {
        return _showroomInventory.Count;
    }

    public CarProfile GetShowroomCar(BodyConfig bc)
    {
        return _showroomInventory.Get(bc);
    }

    public bool ShowroomContainsCar(CarProfile car)
    {
        return _showroomInventory.Inventory.ContainsValue(car);
    }

    /// <summary>
    /// Returns true only when the category has at least one body config and each one has a showroom
    /// car; a null or empty config list gives false.
    /// </summary>
    public bool IsShowroomCategoryComplete(BodyCategory cat)
    {
        List<BodyConfig> bodyConfigs = Databases.BodyDB.GetConfigsByCategory(cat);
        return bodyConfigs != null && bodyConfigs.Count > 0 && bodyConfigs.TrueForAll(delegate (BodyConfig bc) { return GetShowroomCar(bc) != null; });
    }

    /// <summary>
    /// Sums the rating of each showroom car; an empty showroom gives 0.
    /// </summary>
    public float GetShowroomRating()
    {
        float rating = 0f;
        foreach (CarProfile car in _showroomInventory)
        {
            rating += car.GetRating();
        }

        return rating;
    }

    /// <summary>
    /// Starts at zero bucks and adds each car's sell amount, so an empty showroom is worth 0.
    /// </summary>
    public LootItemAmount GetShowroomSellValue()
    {
        LootItemAmount value = new LootItemAmount(LootItemFactory.LOOT_BUCK, 0);
        foreach (CarProfile c in _showroomInventory)
        {
            value.SetAmount(value.Amount + SellHelper.GetSellPrice(c).Amount);
        }

        return value;
    }

    public LootItemAmount GetGarageSellValue()
    {
        LootItemAmount value = new LootItemAmount(LootItemFactory.LOOT_BUCK, 0);
        foreach (CarProfile c in _carInventory)
        {
            value.SetAmount(value.Amount + SellHelper.GetSellPrice(c).Amount);
        }

        return value;
    }

    public bool HasEncountered(BodyConfig bc)
    {
        return _showroomInventory.HasEncountered(bc);
    }

    /// <summary>
    /// Only a car whose UID is in the garage qualifies. The showroom receives a repaired result of
    /// Copy rather than the garage car itself, and the return value is whatever the showroom's Add
    /// reports.
    /// </summary>
    public bool ShowOffCar(CarProfile car)
    {
        if (car != null && _carInventory.Contains(car.GetUID()))
        {
            var copy = car.Copy();
            AutoSingleton<RepairHelper>.Instance.Repair(copy);
            return _showroomInventory.Add(copy);
        }

        return false;
    }

	public void RemoveAllNewBadges()
	{
		GameOpExecutor.RemoveAllNewBadges();
	}

    public bool CanIncreaseCapacity()
    {
        return _carInventory.CanIncreaseCapacity();
    }

    public int GetIncreaseAmount()
    {
        return _increaseGarageReward.Amount;
    }

    public void IncreaseCapacity()
    {
        _carInventory.IncreaseCapacity(_increaseGarageReward);
    }

    public int IncrementInsertionIndex()
    {
        return _carInventory.IncrementInsertionIndex();
    }

    public IEnumerable<CarProfile> GetCarInventory()
    {
        return _carInventory.GetCars();
    }

    public bool HasCar(CarProfile car)
    {
        if (car == null)
        {
            return false;
        }

        return _carInventory.Contains(car.GetUID());
    }

    public int GetCarInventoryCount()
    {
        return _carInventory.Count;
    }

    public int GetCarInventoryCapacity()
    {
        return _carInventory.GetCapacity();
    }

    public bool IsCarInventoryOverstocked()
    {
        return _carInventory.IsOverStocked();
    }

    public void SetLeadCar(CarProfile leadCar)
    {
        _carInventory.SetLeadCar(leadCar);
    }

    public void AddCar(CarProfile car)
    {
		if(car != null)
		{
			_carInventory.Add(car);
		}
    }

    /// <summary>
    /// Starts true and ANDs in each car, so an empty garage counts as broken.
    /// </summary>
    public bool IsInventoryBroken()
    {
        bool result = true;
        foreach (CarProfile c in GetCarInventory())
        {
            result &= IsCarBroken(c);
        }

        return result;
    }

    /// <summary>
    /// A null car is reported as not broken.
    /// </summary>
    public bool IsCarBroken(CarProfile car)
    {
        if (car == null)
        {
            return false;
        }

        return AutoSingleton<RepairHelper>.Instance.IsBroken(car);
    }

    public TimeSpan GetRepairTimeLeft(CarProfile car)
    {
        if (car == null)
        {
            return new TimeSpan();
        }

        return AutoSingleton<RepairHelper>.Instance.GetTimeLeft(car);
    }

    public LootItemAmount GetRepairPrice(CarProfile car)
    {
        if (car == null)
        {
            return new LootItemAmount();
        }

        return AutoSingleton<RepairHelper>.Instance.GetCurrentRepairPrice(car);
    }

    public bool HasBrokenCar()
    {
        foreach (CarProfile c in _carInventory)
        {
            if (IsCarBroken(c))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the first usable car in inventory enumeration order, or null when all are broken.
    /// </summary>
    public CarProfile NextCar()
    {
        foreach (CarProfile c in _carInventory)
        {
            if (!IsCarBroken(c))
                return c;
        }

        return null;
    }

    /// <summary>
    /// Adds only the repair amounts of broken cars and labels the total as bucks.
    /// </summary>
    public LootItemAmount GetRepairAllPrice()
    {
        int total = 0;
        foreach (CarProfile c in _carInventory)
        {
            if (IsCarBroken(c))
                total += GetRepairPrice(c).Amount;
        }

        return new LootItemAmount(LootItemFactory.LOOT_BUCK, total);
    }

    public int GetFusePriceAmount(CarProfile baseCar, CarProfile fusedCar)
    {
        return FuseHelper.GetPriceAmount(baseCar, fusedCar);
    }

    public int GetXPValue(CarProfile baseCar, CarProfile fusedCar)
    {
        return FuseHelper.GetXPValue(baseCar, fusedCar);
    }

    public float GetFuseMatchFactor(CarProfile baseCar, CarProfile fusedCar)
    {
        return FuseHelper.GetMatchFactor(baseCar, fusedCar);
    }

    /// <summary>
    /// Example: capacity 32, minimum 25, reward 5, base 100, multiplier 2 gives count 7, priceCount
    /// 7/5+1 = 2, and price max(100, 400) = 400. Integer division makes each full step of extra
    /// slots raise the price. Max keeps the price at least the base when the multiplier is below 1.
    /// </summary>
    public LootItemAmount GetNewSlotsPrice()
    {
        int count = _carInventory.GetCapacity() - Databases.KeyValueDB.Get(KeyValues.INVENTORY_CAR_MIN_CAPACITY, 25);
        int priceCount = ((count / _increaseGarageReward.Amount) + 1);

        int price = Mathf.Max(_newSlotBasePrice.Amount, _newSlotBasePrice.Amount * priceCount * _priceMultiplier);
        return new LootItemAmount(_newSlotBasePrice.LootItem, price);
    }

    /// <summary>
    /// Returns how many cars were broken and sent to Repair.
    /// </summary>
    public int RepairAll()
    {
        int repairCount = 0;
        foreach (CarProfile c in _carInventory)
        {
            if (IsCarBroken(c))
            {
				Repair(c);
                repairCount++;
            }
        }

        return repairCount;
    }

    public void Repair(CarProfile car)
    {
        AutoSingleton<RepairHelper>.Instance.Repair(car);
    }

    /// <summary>
    /// The price is read before Sell and Remove run, so the event reports the value the car had
    /// while still owned.
    /// </summary>
    public void Sell(CarProfile car)
    {
        LootItemAmount price = SellHelper.GetSellPrice(car);
        SellHelper.Sell(car);
        _carInventory.Remove(car, true);

        GameEvents.OnCarSold(price, car);
    }

    /// <summary>
    /// Requires the inventory to be bound. A car with the lock off is always playable; otherwise
    /// the player level must reach the car's minimum, which is the highest of its body and add-on
    /// requirements.
    /// </summary>
    public bool IsCarPlayable(CarProfile car)
    {
        if (car == null)
        {
            return false;
        }

        return _carInventory != null && (!car.UseLevelLock() || AutoSingleton<PlayerLevelManager>.Instance.Current.Level >= car.GetMinPlayerLevel());
    }

    public bool HasGarageTypeCar()
    {
        return HasCategoryCar(BodyCategory.garage);
    }

    public bool HasCategoryCar(BodyCategory category)
    {
        foreach (CarProfile cp in _carInventory)
        {
            BodyConfig bc = cp.GetBodyConfig();
            if (bc.Category == category)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Falls back to the "showroomReward" id when the key is missing. Each loot reward is rebuilt
    /// with its amount multiplied by the car's stars, for example 50 at 3 stars becomes 150;
    /// rewards without loot pass through unchanged.
    /// </summary>
    public List<Reward> GetShowroomRewards(CarProfile car)
    {
        string showroomReward = Databases.KeyValueDB.Get(KeyValues.SHOWROOM_REWARD, "showroomReward");
        List<Reward> rewards = RewardFactory.Create(showroomReward, true);
        List<Reward> finalRewards = new List<Reward>();
        for (int i = 0; i < rewards.Count; ++i)
        {
            Reward r = rewards[i];
            Reward returnReward = r;
            if (r.ContainsLoot())
            {
                LootItemAmount loot = r.Loot;
                returnReward = new Reward(r.ContainerType, new LootItemAmount(loot.LootItem, loot.Amount * car.GetStars()), r.VariableLoot, r.Car);
            }

            if (returnReward != null)
            {
                finalRewards.Add(returnReward);
            }
        }

        return finalRewards;
    }
}

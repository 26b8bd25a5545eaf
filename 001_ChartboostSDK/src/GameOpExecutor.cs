using System;
using System.Collections.Generic;

/// <summary>
/// The game operations on the local state. Each changes the state in one transaction (its name is
/// the listeners' context), then raises its GameEvents.
/// </summary>
public static class GameOpExecutor
{
	private static GameStateLocal State
	{
		get { return AutoSingleton<GameStateLocalManager>.Instance.State; }
	}

	/// <summary>
	/// The first car of a new profile (InitOp).
	/// </summary>
	public static void Init(Action<List<Reward>> onDone)
	{
		List<Reward> rewards = null;
		State.ExecuteTxn(() => { rewards = InitOp.Execute(); }, "init");
		if (onDone != null)
		{
			onDone(rewards);
		}
	}

	public static void TutorialShop(Action<List<Reward>> onDone)
	{
		List<Reward> rewards = null;
		State.ExecuteTxn(() => { rewards = TutorialShopOp.Execute(); }, "tutorialShop");
		onDone(rewards);
	}

	/// <summary>
	/// Buys a product with loot; onDone gets its rewards, and is not called when it can't be afforded.
	/// </summary>
	public static void ShopPurchase(ProductConfig product, Action<List<Reward>> onDone)
	{
		List<Reward> rewards = null;
		State.ExecuteTxn(() =>
		{
			if (LootInventoryHelper.Expense(product.Price))
			{
				rewards = RewardFactory.Create(product.RewardID, false);
				RewardHelper.Redeem(rewards, State.Profile);
			}
		}, "shopPurchase");
		if (rewards != null)
		{
			GameEvents.OnShopPurchase(product, rewards);
			onDone(rewards);
		}
	}

	public static void IncreaseCapacity(LootItemAmount price)
	{
		bool done = false;
		State.ExecuteTxn(() =>
		{
			if (done = LootInventoryHelper.Expense(price))
			{
				AutoSingleton<CarManager>.Instance.IncreaseCapacity();
			}
		}, "increaseCapacity");
		if (done)
		{
			GameEvents.OnGarageSlotPurchase(price);
		}
	}

	public static void SellCar(CarProfile car)
	{
		LootItemAmount price = SellHelper.GetSellPrice(car);
		State.ExecuteTxn(() =>
		{
			SellHelper.Sell(car);
			State.Profile.CarInventory.Remove(car, true);
		}, "sellCar");
		GameEvents.OnCarSold(price, car);
	}

	public static void RepairCar(LootItemAmount price, CarProfile car)
	{
		bool done = false;
		State.ExecuteTxn(() =>
		{
			if (done = price.Amount <= 0 || LootInventoryHelper.Expense(price))
			{
				AutoSingleton<RepairHelper>.Instance.Repair(car);
			}
		}, "repairCar");
		if (done)
		{
			GameEvents.OnCarRepaired(price, car);
		}
	}

	/// <summary>
	/// The material cars give their XP (up to the max level), colours from paint buckets and add-ons
	/// from toolboxes, and leave the garage.
	/// </summary>
	public static void FuseCar(LootItemAmount price, CarProfile car, List<CarProfile> fusedCars)
	{
		List<CarProfile> fused = new List<CarProfile>(fusedCars);
		int levelBefore = car.GetLevel();
		float ratingBefore = car.GetRating();
		bool done = false;
		State.ExecuteTxn(() =>
		{
			if (!(done = LootInventoryHelper.Expense(price)))
			{
				return;
			}
			int xp = 0;
			foreach (CarProfile other in fused)
			{
				xp += FuseHelper.GetXPValue(car, other);
				TransmittedCharacteristics transmitted = other.GetBodyConfig().TransmittedCharacteristics;
				if (transmitted.TransmitColor)
				{
					car.SetColors(other.GetPrimaryColor(), other.GetSecondaryColor());
				}
				foreach (AddOnConfig aoc in other.GetAddOnConfigs())
				{
					if (transmitted.TransmittedAddOns.Contains(aoc.Category))
					{
						CarProfileHelper.ApplyAddOn(car, aoc);
					}
				}
				State.Profile.CarInventory.Remove(other, true);
			}
			CarProfileHelper.AddXP(car, xp);
			car.OnCarFuse();
		}, "fuseCar");
		if (done)
		{
			GameEvents.OnCarFused(price, car, fused, levelBefore, ratingBefore);
		}
	}

	public static void RemoveAllNewBadges()
	{
		State.ExecuteTxn(() =>
		{
			foreach (CarProfile car in State.Profile.CarInventory)
			{
				car.SetIsNew(false);
			}
		}, "setNewCar");
	}

	/// <summary>
	/// Pays the mode's play price, then loads the run.
	/// </summary>
	public static void PlayEvent(GameModeEvent gme, GameSetup setup)
	{
		bool paid = false;
		State.ExecuteTxn(() => { paid = LootInventoryHelper.Expense(new List<LootItemAmount>(Databases.GameModeDB.GetConfig(gme.ModeID).Requirements.PlayPrice)); }, "playEvent");
		if (paid)
		{
			AutoSingleton<LoadingManager>.Instance.Load(new LoadConfigGame(setup));
		}
	}

	public static void EndRun(GameSetup setup, string friendValnevexId, RoadTripGameStats stats, Replay replay, int seed,
		Action<bool, Dictionary<int, List<Reward>>, int> continuation, Action onError)
	{
		string replayData = replay != null ? replay.ToJsonData() : string.Empty;
		State.ExecuteTxn(() => { EndRunOp.Execute(setup, stats, friendValnevexId, seed, replayData, continuation, onError); }, "endRun");
	}
}

/*
 * Tests the player profile, loot, rewards, levels and the game operations. Two tests boot the full
 * game, and the rest work only on local state. Load copies the databases, fills a fresh device's
 * default loot and returns the profile. It records the data path, which tells Dispose whether
 * there is anything to reset and delete. The local tests cover the first car grant, gas recovery
 * and spending, redeeming each reward kind, refused purchases, the player level, and sell, fuse
 * and repair prices. The tests also check that results are saved, by reading the profile back from
 * preferences.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameHarness;

/// <summary>
/// The player profile, loot, rewards, levels and the game operations: the jobs from the start, then the
/// rules on the local state alone (no server).
/// </summary>
public class ProfileTests : IDisposable
{
	private string _dataPath;

	/// <summary>The databases and a new device's local state, filled with the default loot.</summary>
	private PlayerProfile Load()
	{
		_dataPath = LoadData();
		AutoSingleton<GameStateLocalManager>.Instance.FillDefaultIfRequired();
		return Profile;
	}

	private static void Redeem(string rewardId)
	{
		RewardHelper.Redeem(RewardFactory.Create(rewardId, false), Profile);
	}

	public void Dispose()
	{
		// The full-game tests never call Load. For them the path stays null and Dispose does
		// nothing.
		if (_dataPath != null)
		{
			Host.Reset();
			Directory.Delete(_dataPath, true);
		}
	}

	#region Jobs from the start

	[Fact]
	public void ANewProfileGetsItsFirstCarAndTheDefaultLootAndKeepsThem()
	{
		using (GameHarness game = new GameHarness())
		{
			game.Boot();
			Func<bool> granted = () => AutoSingleton<GameStateLocalManager>.IsCreated() && Profile.CarInventory.Count > 0;
			// The controls tutorial's pages come first.
			for (int i = 0; i < 10 && game.RunUntil(() => granted() || game.Shows("Continue"), 60) && !granted(); i++)
			{
				game.Tap("Continue");
			}
			Assert.True(game.RunUntil(granted, 30), "no first car:\n" + string.Join("\n", game.Screen()));
			CarProfile car = Profile.CarInventory.GetCars().Single();
			Assert.Equal(3, car.GetBodyConfig().Rarity);
			Assert.True(car.HasAddOnInCategory(AddOnCategory.wheel));
			// The default loot for gold, bucks, garage slots and gas is 0, 0, 25 and 10.
			Assert.Equal(new[] { 0, 0, 25, 10 }, new[] { LootItemFactory.LOOT_GOLD, LootItemFactory.LOOT_BUCK, LootItemFactory.LOOT_GARAGE_SLOT, LootItemFactory.LOOT_GAS }.Select(Amount));
			string body = "[" + car.GetBodyConfig().BodyID + "Body]";
			Assert.True(game.RunUntil(() => game.Shows(body), 20), "the tutorial race did not start with the first car");

			// Reading back from preferences shows that the first car was saved, not just held in
			// memory.
			Assert.True(GameStateLocalManager.LoadGameStateLocalFromPreference().Profile.CarInventory.Contains(car.GetUID()));
			App.Reboot();
			game.Step(1f);
			Assert.True(game.RunUntil(() => game.Shows(body) || game.Shows("Continue") || MenuContainer.IsInstantiated(), 60), "no start after a reboot");
			// After a reboot the same single car is loaded, so no second first car is granted.
			Assert.Equal(car.GetUID(), Profile.CarInventory.GetCars().Single().GetUID());
		}
	}

	[Fact]
	public void TheStatusBarShowsLootAndLevelAndARunsGasComesBack()
	{
		using (GameHarness game = new GameHarness())
		{
			// A player 5 XP short of level 2, with some gas used.
			game.BootToMenu();
			Profile.ExecuteTxn(() =>
			{
				Profile.XP.Value = 95;
				Profile.LootInventory.Add(new LootItemAmount(LootItemFactory.LOOT_GOLD, 37));
				Profile.LootInventory.Add(new LootItemAmount(LootItemFactory.LOOT_BUCK, 480));
				// 10 gas minus 6 leaves 4, which the status bar shows as "4/10".
				Profile.LootInventory.Add(new LootItemAmount(LootItemFactory.LOOT_GAS, -6));
			});
			App.Reboot();
			game.Step(1f);
			Assert.True(game.RunUntil(() => MenuContainer.IsInstantiated() && game.Shows("480"), 60), "menu not shown");
			Assert.True(game.Shows("Level 1") && game.Shows("37") && game.Shows("4/10"), string.Join("\n", game.Screen()));

			// A run costs a gas; 5 XP more reaches level 2, whose reward is redeemed and saved.
			game.Tap("Random");
			Assert.True(game.RunUntil(() => game.Shows("[iconPause]"), 20), "the run did not start");
			// Starting the run spent one gas, leaving 3.
			Assert.Equal(3, Amount(LootItemFactory.LOOT_GAS));
			// Holding the touch drives the car until the pause icon goes away, which is when the
			// run ends.
			Host.TouchDown(320, 300);
			game.RunUntil(() => !game.Shows("[iconPause]"), 60);
			Host.TouchUp(320, 300);
			// Bonus prizes (crates to open, then Next) may come before the level-up reward.
			Func<string> crate = () => game.Screen().FirstOrDefault(l => l.StartsWith("[crate"));
			// Taps Next or the crate line, up to 10 times, until the "LEVEL UP!" screen appears.
			for (int i = 0; i < 10 && game.RunUntil(() => game.Shows("LEVEL UP!") || game.Shows("Next") || (game.Shows("Tap the crate to open") && crate() != null), 30) && !game.Shows("LEVEL UP!"); i++)
			{
				game.Tap(game.Shows("Next") ? "Next" : crate().Substring(0, crate().IndexOf(" @")));
			}
			Assert.True(game.Shows("LEVEL UP!"), "no level up:\n" + string.Join("\n", game.Screen()));
			Assert.True(game.Shows("250"));
			// 95 + 5 XP reaches level 2, which pays 250 bucks. The check uses at least, since the
			// run itself may have added bucks.
			Assert.True(Amount(LootItemFactory.LOOT_BUCK) >= 480 + 250);
			Assert.Equal(Amount(LootItemFactory.LOOT_BUCK), GameStateLocalManager.LoadGameStateLocalFromPreference().Profile.LootInventory.GetAmount(LootItemFactory.LOOT_BUCK));

			for (int i = 0; i < 20 && game.Shows("LEVEL UP!"); i++)
			{
				game.Tap("Next");
				game.Step(0.2f);
			}
			game.Tap("Menu");
			Assert.True(game.RunUntil(() => MenuContainer.IsInstantiated() && game.Shows("Level 2"), 30), "menu not shown after the run:\n" + string.Join("\n", game.Screen()));
			int gas = Amount(LootItemFactory.LOOT_GAS);
			Assert.True(game.Shows(gas + "/10"));

			// Ten minutes later (ENERGY_RECOVERY_SLOPE) a gas has come back.
			Profile.LootInventory.VariableInventory[LootItemFactory.LOOT_GAS].ApplyJsonData(new Hashtable { { "Time", DateTimeExtensions.currentTimeMillis() - 600500L } });
			// Expects one more gas, or the same value if gas was already at its cap of 10.
			Assert.True(game.RunUntil(() => game.Shows(Math.Max(gas, Math.Min(gas + 1, 10)) + "/10"), 2));
		}
	}

	#endregion

	[Fact]
	public void InitGrantsTheFirstCarToAnEmptyProfileOnly()
	{
		PlayerProfile profile = Load();
		List<Reward> rewards = null;
		GameOpExecutor.Init(r => rewards = r);
		// The first Init grants exactly one car and passes it to the callback as the only reward.
		CarProfile car = Assert.Single(profile.CarInventory.GetCars());
		Assert.Same(car, Assert.Single(rewards).Car);
		Assert.True(profile.ShowroomInventory.HasEncountered(car.GetBodyConfig()));

		// A second Init on a profile that already has a car grants nothing.
		GameOpExecutor.Init(r => rewards = r);
		Assert.Empty(rewards);
		Assert.Equal(1, profile.CarInventory.Count);

		// A player who sold every car has XP left, and gets no first car again.
		profile.CarInventory.Remove(car, true);
		profile.XP.Value = 10;
		GameOpExecutor.Init(r => rewards = r);
		Assert.Empty(rewards);
		Assert.Equal(0, profile.CarInventory.Count);
	}

	[Fact]
	public void GasComesBackAtTheSlopeUpToItsCap()
	{
		PlayerProfile profile = Load();
		LootItemAmount one = new LootItemAmount(LootItemFactory.LOOT_GAS, 1);
		Assert.True(LootInventoryHelper.Expense(new LootItemAmount(LootItemFactory.LOOT_GAS, 3)));
		BasicTimeVariableValue gas = profile.LootInventory.VariableInventory[LootItemFactory.LOOT_GAS];
		long now = DateTimeExtensions.currentTimeMillis();
		Assert.Equal(7, Amount(LootItemFactory.LOOT_GAS));
		Assert.Equal(3, profile.LootInventory.AmountMissing(LootItemFactory.LOOT_GAS));
		// Spending 3 leaves 7. One gas returns per 600 s: 7 at 599 s, 8 at 601 s, 9 at 1201 s, 10
		// at 1801 s, and still 10 after a day because of the cap.
		Assert.Equal(new[] { 7, 8, 9, 10, 10 }, new[] { 599, 601, 1201, 1801, 86400 }.Select(s => gas.Eval(now + s * 1000L)));

		// Half a gas already on its way is kept when more is spent.
		gas.ApplyJsonData(new Hashtable { { "Time", now - 300000L } });
		Assert.True(LootInventoryHelper.Expense(one));
		Assert.Equal(6, Amount(LootItemFactory.LOOT_GAS));
		// Spending kept the clock, so the gas comes back 300 s after the spend, not 600 s.
		Assert.Equal(7, gas.Eval(DateTimeExtensions.currentTimeMillis() + 301000L));

		// What can't be afforded is refused and nothing is spent.
		gas.ApplyJsonData(new Hashtable { { "Value", 0 } });
		profile.LootInventory.Add(new LootItemAmount(LootItemFactory.LOOT_BUCK, 5));
		Assert.False(LootInventoryHelper.Expense(one));
		// A list with an unaffordable item is refused whole, so the 5 bucks stay unspent.
		Assert.False(LootInventoryHelper.Expense(new List<LootItemAmount> { new LootItemAmount(LootItemFactory.LOOT_BUCK, 5), one }));
		Assert.Equal(new[] { 0, 5 }, new[] { LootItemFactory.LOOT_GAS, LootItemFactory.LOOT_BUCK }.Select(Amount));
	}

	[Fact]
	public void EachRewardKindRedeemsIntoTheProfileAndIsSaved()
	{
		PlayerProfile profile = Load();
		// Together these two rewards give 25 gold and 200 bucks.
		Redeem("iapGold1");
		Redeem("mission2Completed");
		Assert.Equal(25, Amount(LootItemFactory.LOOT_GOLD));
		Assert.Equal(200, Amount(LootItemFactory.LOOT_BUCK));

		LootInventoryHelper.Expense(new LootItemAmount(LootItemFactory.LOOT_GAS, 4));
		// The refill brings the 6 left back up to the cap of 10.
		Redeem("gasRefill");
		Assert.Equal(10, Amount(LootItemFactory.LOOT_GAS));
		Redeem("gasCapUpgrade");
		Assert.Equal(15, profile.LootInventory.VariableInventory[LootItemFactory.LOOT_GAS].MaxValue);
		Assert.Equal(15, Amount(LootItemFactory.LOOT_GAS));
		// Gas given past the cap is kept, and does not grow.
		Redeem("shopGas1");
		// A day later the gas is still 18, so gas above the cap does not recover further.
		Assert.Equal(18, profile.LootInventory.VariableInventory[LootItemFactory.LOOT_GAS].Eval(DateTimeExtensions.currentTimeMillis() + 86400000L));

		Reward crate = Assert.Single(RewardFactory.Create("shopCarWood", false));
		Assert.Equal(ContainerType.wood, crate.ContainerType);
		Assert.Equal(1, crate.Car.GetBodyConfig().Rarity);
		RewardHelper.Redeem(crate, profile);
		// A car recipe parsed from JSON builds the named body with the listed add-on.
		List<Reward> parsed = Reward.ParseReward("{\"RecipeType\":\"car\",\"Recipe\":{\"BodyID\":\"C1\",\"AddOns\":[\"SpoilerSmall\"]}}");
		Assert.Equal(new[] { "SpoilerSmall" }, Assert.Single(parsed).Car.GetAddOnConfigs().Select(a => a.AddOnID));
		RewardHelper.Redeem(parsed, profile);
		// The wood crate car and the parsed car make two cars. Redeeming also marks the body as
		// encountered in the showroom.
		Assert.Equal(2, profile.CarInventory.Count);
		Assert.True(profile.ShowroomInventory.HasEncountered(Databases.BodyDB.GetConfigById("C1")));
		Assert.Single(RewardFactory.Create("videoRewardBucket", false));

		PlayerProfile saved = GameStateLocalManager.LoadGameStateLocalFromPreference().Profile;
		Assert.Equal(25, saved.LootInventory.GetAmount(LootItemFactory.LOOT_GOLD));
		Assert.Equal(15, saved.LootInventory.VariableInventory[LootItemFactory.LOOT_GAS].MaxValue);
		Assert.True(saved.CarInventory.Contains(crate.Car.GetUID()));
	}

	[Fact]
	public void PurchasesAreRefusedWhenUnaffordable()
	{
		PlayerProfile profile = Load();
		ProductConfig crate = Databases.ProductDB.GetConfig("carCrateSilver");
		List<Reward> bought = null;
		GameOpExecutor.ShopPurchase(crate, r => bought = r);
		// The fresh profile has no gold, so both the crate and the extra garage slots are refused.
		GameOpExecutor.IncreaseCapacity(AutoSingleton<CarManager>.Instance.GetNewSlotsPrice());
		Assert.Null(bought);
		Assert.Equal(25, Amount(LootItemFactory.LOOT_GARAGE_SLOT));

		profile.LootInventory.Add(new LootItemAmount(LootItemFactory.LOOT_GOLD, 30));
		GameOpExecutor.IncreaseCapacity(AutoSingleton<CarManager>.Instance.GetNewSlotsPrice());
		// With 30 gold, the slots cost 10 and add 5, taking 25 to 30 and leaving 20 gold.
		Assert.Equal(30, Amount(LootItemFactory.LOOT_GARAGE_SLOT));
		Assert.Equal(20, Amount(LootItemFactory.LOOT_GOLD));
		GameOpExecutor.ShopPurchase(crate, r => bought = r);
		// The 20 gold left buys the silver crate exactly, and it yields a rarity 3 car.
		Assert.Equal(3, Assert.Single(bought).Car.GetBodyConfig().Rarity);
		Assert.Equal(0, Amount(LootItemFactory.LOOT_GOLD));
		Assert.Equal(1, profile.CarInventory.Count);
	}

	[Fact]
	public void PlayerLevelFollowsTheXPTable()
	{
		Load().XP.Value = 100;
		Assert.Equal(2, AutoSingleton<PlayerLevelManager>.Instance.Current.Level);
	}

	[Fact]
	public void SellRepairAndFusePricesFollowTheKeyValues()
	{
		PlayerProfile profile = Load();
		CarProfile car = Car("B2", 3, "EngineV6", "WheelBasic");
		CarProfile same = Car("B2", 1);
		CarProfile kin = Car("B1", 1);
		CarProfile other = Car("D1", 1);
		// (500 + 60 + 20) x (1 + 0.1 x 2 levels) x (1 + 0.5 x 2 rarities)
		Assert.Equal(new LootItemAmount(LootItemFactory.LOOT_BUCK, 1392), SellHelper.GetSellPrice(car));
		Assert.Equal(110, SellHelper.GetSellPrice(other).Amount);
		// XP: match factor x 40 x material rarity; price: 40 x (1 + 0.5 x 2 levels of the base car) x material rarity.
		Assert.Equal(new[] { 160, 60, 40 }, new[] { same, kin, other }.Select(m => FuseHelper.GetXPValue(car, m)));
		Assert.Equal(new[] { 160, 80, 80 }, new[] { same, kin, other }.Select(m => FuseHelper.GetPriceAmount(car, m)));

		// Broken for 60 s x rarity 3 + 30 s x level 3 = 270 s; 6 gold at first, falling to free.
		RepairHelper repair = AutoSingleton<RepairHelper>.Instance;
		long now = DateTimeExtensions.currentTimeMillis();
		car.SetBrokenTime(now);
		// With the full 270 s left, the repair costs 6 gold.
		Assert.Equal(new LootItemAmount(LootItemFactory.LOOT_GOLD, 6), repair.GetCurrentRepairPrice(car));
		car.SetBrokenTime(now - 100000L);
		// After 100 s, with 170 s left, the price has fallen to 4 gold.
		Assert.Equal(4, repair.GetCurrentRepairPrice(car).Amount);
		Assert.InRange(repair.GetTimeLeft(car).TotalSeconds, 169, 170);
		// 271 s ago is past the 270 s, so the car is no longer broken and repairing is free.
		car.SetBrokenTime(now - 271000L);
		Assert.False(repair.IsBroken(car));
		Assert.Equal(0, repair.GetCurrentRepairPrice(car).Amount);

		// The operations spend the prices, and refuse what can't be paid.
		foreach (CarProfile c in new[] { car, same, other })
		{
			profile.CarInventory.Add(c);
		}
		car.SetBrokenTime(now);
		// The profile has no gold, so the 6-gold repair is refused and the car stays broken.
		GameOpExecutor.RepairCar(repair.GetCurrentRepairPrice(car), car);
		Assert.True(repair.IsBroken(car));
		GameOpExecutor.SellCar(other);
		Assert.Equal(110, Amount(LootItemFactory.LOOT_BUCK));
		Assert.False(profile.CarInventory.Contains(other.GetUID()));
		// The fuse costs 160 bucks, but only the 110 from the sale are there, so it is refused and
		// the material car remains.
		GameOpExecutor.FuseCar(new LootItemAmount(LootItemFactory.LOOT_BUCK, 160), car, new List<CarProfile> { same });
		Assert.True(profile.CarInventory.Contains(same.GetUID()));
		profile.LootInventory.Add(new LootItemAmount(LootItemFactory.LOOT_BUCK, 50));
		GameOpExecutor.FuseCar(new LootItemAmount(LootItemFactory.LOOT_BUCK, 160), car, new List<CarProfile> { same });
		Assert.False(profile.CarInventory.Contains(same.GetUID()));
		// The car's 250 XP at level 3 gains the 160 XP from fusing the same body.
		Assert.Equal(250 + 160, car.GetXP());
		Assert.Equal(0, Amount(LootItemFactory.LOOT_BUCK));
		profile.LootInventory.Add(new LootItemAmount(LootItemFactory.LOOT_GOLD, 6));
		GameOpExecutor.RepairCar(repair.GetCurrentRepairPrice(car), car);
		Assert.False(repair.IsBroken(car));
		Assert.Equal(0, Amount(LootItemFactory.LOOT_GOLD));
	}
}

/*
 * Tests the car model, the car orderings and the saved game state against the shipped databases,
 * with no server. LoadData runs when each test instance is built, and Dispose resets the host and
 * deletes that data directory after each test. The tests build cars with the Car helper and check
 * derived numbers: speed, rating, stars, level, XP and prices. They also check how rarity-based
 * random cars pick bodies and add-ons, and how ordering states sort and persist. Finally they
 * check that GameStateLocal round-trips through JSON, and that change listeners are deferred to
 * the outermost transaction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using static GameHarness;

/// <summary>
/// The car model, its orderings and the DataNode save model on the shipped data (no server).
/// </summary>
public class ModelTests : IDisposable
{
	/// <summary>
	/// Each test gets its own copy of the data. xUnit builds a new instance per test, so the field
	/// is never shared between tests.
	/// </summary>
	private readonly string _dataPath = LoadData();

	public void Dispose()
	{
		// The host is reset before the directory is deleted, so nothing still reads from the files
		// being removed.
		Host.Reset();
		Directory.Delete(_dataPath, true);
	}

	[Fact]
	public void ShippedRewardIdsAllGrantSomething()
	{
		// Gathers every reward id the shipped data can hand out: player-level rewards whose id is
		// not empty, every product's reward, and six key-value reward ids.
		List<string> ids = Databases.PlayerLevelDB.Configs().Where(c => c != null && c.RewardId != string.Empty).Select(c => c.RewardId).ToList();
		ids.AddRange(Databases.ProductDB.GetConfigs().Select(p => p.RewardID));
		ids.AddRange(new[] { KeyValues.SHOP_TUTORIAL_REWARD_ID, KeyValues.SHOWROOM_REWARD, KeyValues.FACEBOOK_LIKE_REWARD,
			KeyValues.WATCH_VIDEO_REWARD_SHOP, KeyValues.WATCH_VIDEO_REWARD_GARAGE, KeyValues.WATCH_VIDEO_REWARD_GARAGE_FIX }
			.Select(k => Databases.KeyValueDB.Get(k, string.Empty)));
		// An id counts as broken when the factory builds an empty list for it. Any such id fails
		// the test.
		Assert.DoesNotContain(ids, id => RewardFactory.Create(id, false).Count == 0);
		Assert.Equal(AddOnCategory.wheel, Databases.AddOnDB.GetDefaultWheelConfig().Category);
	}

	[Fact]
	public void StatsGrowWithLevelAndAddOnBonuses()
	{
		CarProfile bare = Car("A1", 5);
		Assert.Equal(5, bare.GetLevel());
		// The three asserted points show top speed rising 1.6 per level: 31.6 at level 1, 34.8 at
		// level 3 and 38 at level 5.
		Assert.Equal(38f, bare.GetMaxSpeed(), 0.001f);
		Assert.Equal(31.6f, bare.GetMaxSpeed(1), 0.001f);
		Assert.Equal(34.8f, bare.GetMaxSpeed(3), 0.001f);
		Assert.Equal(30f, bare.GetGas(), 0.001f);
		Assert.False(bare.DoesStatHasBonus(Stats.maxSpeed));

		// WheelSport: +5% speed and spin; EngineV6: +2 speed, +10% acceleration; an unknown add-on is ignored.
		CarProfile tuned = Car("A1", 5, "WheelSport", "EngineV6", "Nope");
		// "Nope" matches no add-on config and is dropped, so only two of the three names become
		// add-ons.
		Assert.Equal(2, tuned.GetAddOnConfigs().Count);
		// The percentage applies before the flat bonus: 38 × 1.05 + 2 = 41.9.
		Assert.Equal(38f * 1.05f + 2f, tuned.GetMaxSpeed(), 0.001f);
		Assert.Equal(4.4f, tuned.GetAcceleration(), 0.001f);
		// 0.7875 equals 0.75 × 1.05, which is the 5% spin bonus from WheelSport.
		Assert.Equal(0.7875f, tuned.GetSpin(), 0.001f);
		Assert.Equal(2f, tuned.GetBoost(), 0.001f);
		Assert.True(tuned.DoesStatHasBonus(Stats.maxSpeed));
		Assert.False(tuned.DoesStatHasBonus(Stats.gas));
	}

	[Fact]
	public void LevelComesFromXPAndStopsAtTheBodysMaxLevel()
	{
		CarLevelDatabase levels = Databases.CarLevelDB;
		// The XP table read through the checked points: 0 and 99 give level 1, 100 gives level 2,
		// 9199 gives 14, and 9200 or more gives 15.
		Assert.Equal(new[] { 1, 1, 2, 14, 15, 15 }, new[] { 0, 99, 100, 9199, 9200, 50000 }.Select(levels.GetLevel));
		// 175 XP sits halfway between level 2 at 100 and level 3 at 250, so the progress is 0.5.
		Assert.Equal(0.5f, levels.GetLevelProgress(175), 0.001f);

		CarProfile car = Car("A1", 1);
		float speed = car.GetMaxSpeed();
		// 650 XP from level 1 lands at level 4.
		car.AddXP(650);
		Assert.Equal(4, car.GetLevel());
		// The top speed follows the level.
		Assert.True(car.GetMaxSpeed() > speed);
		// With no argument, GetMaxSpeed uses the car's current level.
		Assert.Equal(car.GetMaxSpeed(4), car.GetMaxSpeed());
		Assert.Equal(700, car.GetNextLevelCap(4));
		car.AddXP(5000);
		// The extra 5000 XP is clamped at 700, the cap GetNextLevelCap(4) reports. The car then
		// reports max level.
		Assert.Equal(700, car.GetXP());
		Assert.True(car.IsMaxLevel());

		CarProfile fused = Car("C2", 1);
		// The helper takes the same clamp on C2: 100000 XP stops at 3200, which is level 10.
		CarProfileHelper.AddXP(fused, 100000);
		Assert.Equal(10, fused.GetLevel());
		Assert.Equal(3200, fused.GetXP());
		Assert.Equal(10, CarProfileHelper.GetLevel(fused));
	}

	[Fact]
	public void RatingAndStarsComeFromRarities()
	{
		CarProfile plain = Car("A1", 1);
		CarProfile mid = Car("B2", 1, "EngineV6", "WheelBasic");
		CarProfile top = Car("H1", 1, "EngineTurbo", "WheelRacing", "SpoilerWing", "TrailFXRainbow", "BoostFXFire", "DecalFlames");
		// Ratings are rounded to three decimals before comparing, so float noise from the add-on
		// sums does not fail the equality.
		Assert.Equal(new[] { 1f, 3.6f, 9.6f }, new[] { plain, mid, top }.Select(c => (float)Math.Round(c.GetRating(), 3)));
		// The star counts follow the same order as the ratings: 1, 3 and 7.
		Assert.Equal(new[] { 1, 3, 7 }, new[] { plain, mid, top }.Select(c => c.GetStars()));
		Assert.Equal(mid.GetRating(), CarProfileHelper.GetRating(mid), 0.001f);
	}

	[Fact]
	public void RandomCarsHonourBoostsAndAllowedBodies()
	{
		// Boosts by category: the wheel asks for rarity +2 over the car's rarity and the engine
		// for +1. The per-body comments below trace what each rarity 3 body does with them.
		Dictionary<AddOnCategory, int> addOns = new Dictionary<AddOnCategory, int> { { AddOnCategory.wheel, 3 }, { AddOnCategory.engine, 1 } };
		HashSet<string> bodies = new HashSet<string>();
		for (int i = 0; i < 60; i++)
		{
			CarProfile car = CarProfileFactory.CreateBasedOnRarity(3, addOns, true);
			string body = car.GetBodyConfig().BodyID;
			bodies.Add(body);
			// The add-on ids are sorted so the exact list comparisons below do not depend on the
			// order they were added.
			List<string> ids = car.GetAddOnConfigs().Select(a => a.AddOnID).OrderBy(a => a).ToList();
			switch (body)
			{
			case "B2":
				// AND engine +1 over the asked rarity 1; the rarity 3 wheel is allowed on trucks only, so rarity 2.
				Assert.Equal(new[] { "EngineV6", "WheelSport" }, ids);
				break;
			case "D2":
				// AND wheel +2 asks rarity 5, then 4, which D2 disallows, then the truck wheel. No rarity 1 engine.
				Assert.Equal(new[] { "WheelMonster" }, ids);
				break;
			case "F1":
				// XOR: one of spoiler +1 or decal +1; AND engine +1; the wheel as for B2.
				Assert.Equal(3, ids.Count);
				// Intersect keeps the order of ids, which is sorted, so this checks that both the
				// engine and the wheel are present.
				Assert.Equal(new[] { "EngineV6", "WheelSport" }, ids.Intersect(new[] { "EngineV6", "WheelSport" }));
				// Exactly one of the two XOR candidates is present.
				Assert.Single(ids.Intersect(new[] { "SpoilerSmall", "DecalStripes" }));
				break;
			default:
				Assert.Fail("rarity 3 gave " + body);
				break;
			}
		}
		Assert.Equal(3, bodies.Count);

		// Above the highest rarity it walks down; bodies not allowed at random never come.
		Assert.Equal(5, CarProfileFactory.CreateBasedOnRarity(7, new Dictionary<AddOnCategory, int>(), true).GetBodyConfig().Rarity);
		for (int i = 0; i < 30; i++)
		{
			Assert.NotEqual(BodyCategory.garage, CarProfileFactory.CreateBasedOnRarity(1, new Dictionary<AddOnCategory, int>(), true).GetBodyConfig().Category);
		}
		// The body database still lists them.
		Assert.Contains(Databases.BodyDB.GetConfigsByRarity(1), b => b.Category == BodyCategory.garage);
	}

	[Fact]
	public void OrderingStatesSortTheGarageAndAreSaved()
	{
		CarProfile a = Car("A1", 5);                          // street, rating 1, speed 38
		CarProfile b = Car("B2", 1, "EngineV6", "WheelBasic"); // muscle, rating 3.6, speed 41.25
		CarProfile c = Car("H1", 1);                          // prestige, rating 5, speed 47.2
		CarProfile d = Car("D1", 1);                          // truck, rating 1, speed 29.6
		// Sorts the same four cars, always starting in the order D, B, A, H, and returns the first
		// letter of each body id. The result is a short string such as "HBAD".
		Func<CarProfileOrderingState, string> sort = state =>
		{
			List<CarProfile> cars = new List<CarProfile> { d, b, a, c };
			cars.Sort(state.Comparer);
			return string.Concat(cars.Select(car => car.GetBodyConfig().BodyID[0]));
		};

		// With nothing saved under "ordering", Create gives rating, descending.
		CarProfileOrderingState rating = CarProfileOrderingState.Create("ordering");
		Assert.Equal(CarProfileOrdering.Rating, rating.Ordering);
		Assert.True(rating.Descending);
		Assert.Equal("HBAD", sort(rating)); // A and D tie on rating: level, descending, breaks it
		CarProfileOrderingState level = rating.ChangeOrdering(CarProfileOrdering.Level);
		// A at level 5 leads. H, B and D tie at level 1 and fall back to descending rating: 5,
		// 3.6, 1.
		Assert.Equal("AHBD", sort(level));
		// Ascending flips the ordering only, not its tie-breakers.
		Assert.Equal("HBDA", sort(level.InverseSortDirection()));
		// Descending speed: 47.2, 41.25, 38, 29.6.
		Assert.Equal("HBAD", sort(rating.ChangeOrdering(CarProfileOrdering.Speed)));

		CarProfileOrderingState speed = rating.ChangeOrdering(CarProfileOrdering.Speed).ChangeSortDirection(false);
		// Save writes the speed-ascending state under "ordering". The Create call on the next line
		// reads it back.
		speed.Save();
		CarProfileOrderingState loaded = CarProfileOrderingState.Create("ordering");
		Assert.Equal(CarProfileOrdering.Speed, loaded.Ordering);
		Assert.Equal("DABH", sort(loaded));
		// Grouped by body category, the four cars come out B, H, A, D.
		Assert.Equal("BHAD", sort(loaded.ChangeOrderingByGroup(true)));

		// A configuration may name the gas comparer too, alone or in a combo.
		foreach (string json in new[] { "{\"ComparerType\":\"Gas\"}", "{\"ComparerType\":\"Combo\",\"ComboList\":[{\"ComparerType\":\"Gas\"}]}" })
		{
			List<CarProfile> cars = new List<CarProfile> { d, b, a, c };
			cars.Sort(CarProfileComparerFactory.FromJsonData(json.hashtableFromJson()));
			// Both configurations sort by ascending gas.
			Assert.Equal(cars.Select(car => car.GetGas()).OrderBy(gas => gas), cars.Select(car => car.GetGas()));
		}
	}

	[Fact]
	public void GameStateLocalSurvivesSaveAndLoad()
	{
		GameStateLocal state = new GameStateLocal();
		state.Init();
		// FillDefault gives the new state its default loot, including the 10 gas that the checks
		// at the end of this test count down from.
		state.FillDefault();
		PlayerProfile profile = state.Profile;
		CarProfile car = Car("B2", 3, "EngineV6", "WheelBasic");
		car.SetBrokenTime(DateTimeExtensions.currentTimeMillis());
		profile.CarInventory.Add(car);
		profile.ShowroomInventory.Encounter(car.GetBodyConfig());
		profile.XP.Value = 450;
		profile.TutorialStates.Add("garage", new StringDataNode("complete"));
		profile.OnMailMessageRead("mail1");
		profile.LootInventory.Add(new LootItemAmount(LootItemFactory.LOOT_GOLD, 7));
		// A negative amount spends gas: the default 10 drops to 6.
		profile.LootInventory.Add(new LootItemAmount(LootItemFactory.LOOT_GAS, -4));

		string json = state.ToJsonHashtableData().toJson();
		GameStateLocal loaded = new GameStateLocal();
		loaded.Init();
		loaded.ApplyJsonData(json.hashtableFromJson());

		Assert.True(loaded.IsValid);
		// The reloaded state serializes to the same JSON tree, so the save round-trip loses
		// nothing and adds nothing.
		Assert.True(JsonNode.DeepEquals(JsonNode.Parse(json), JsonNode.Parse(loaded.ToJsonHashtableData().toJson())));
		CarProfile back = loaded.Profile.CarInventory.Get(car.GetUID());
		// The set holds one item, so the loaded car compares equal to the original and has the
		// same hash.
		Assert.Single(new HashSet<CarProfile> { car, back });
		Assert.Equal(3, back.GetLevel());
		Assert.Equal(new[] { "EngineV6", "WheelBasic" }, back.GetAddOnConfigs().Select(a => a.AddOnID));
		Assert.Equal((Color32)Color.red, back.GetPrimaryColor());
		Assert.Equal(car.GetRepairCost().Eval(), back.GetRepairCost().Eval());
		Assert.True(loaded.Profile.ShowroomInventory.HasEncountered(car.GetBodyConfig()));
		Assert.True(loaded.Profile.IsMessageRead("mail1"));
		Assert.Equal(7, loaded.Profile.LootInventory.GetAmount(LootItemFactory.LOOT_GOLD));
		BasicTimeVariableValue gas = loaded.Profile.LootInventory.VariableInventory[LootItemFactory.LOOT_GAS];
		Assert.Equal(6, gas.Eval());
		// One more gas returns after 601 s, so recovery is one gas per 600 s.
		Assert.Equal(7, gas.Eval(DateTimeExtensions.currentTimeMillis() + 601000));
	}

	[Fact]
	public void ListenersFireOncePerOutermostTransaction()
	{
		GameStateLocal state = new GameStateLocal();
		state.Init();
		state.FillDefault();
		PlayerProfile profile = state.Profile;
		List<object> changes = new List<object>();
		List<string> gold = new List<string>();
		List<string> keys = new List<string>();
		// The state-level listener records the context of each notification, or null when the
		// change had none.
		state.AddChangeListener((s, context) => changes.Add(context));
		profile.LootInventory.AddChangeListener(LootItemFactory.LOOT_GOLD, (amount, context) => gold.Add(amount + ":" + context));
		profile.TutorialStates.AddInsertListener((key, node) => keys.Add("+" + key));
		profile.TutorialStates.AddDeleteListener(deleted => keys.AddRange(deleted.Keys.Select(k => "-" + k)));

		state.ExecuteTxn(() =>
		{
			profile.LootInventory.Add(new LootItemAmount(LootItemFactory.LOOT_GOLD, 5));
			profile.ExecuteTxn(() => profile.LootInventory.Add(new LootItemAmount(LootItemFactory.LOOT_GOLD, 5)), "inner");
			profile.TutorialStates.Add("shop", new StringDataNode("complete"));
			// Nothing has fired yet, even after the inner transaction ended, because the outer one
			// is still open.
			Assert.Empty(changes);
			Assert.Empty(keys);
		}, "outer");
		Assert.Equal(new object[] { "outer" }, changes);
		// The two gold additions of 5 are reported once, as the total 10, under the outer context.
		Assert.Equal(new[] { "10:outer" }, gold);
		Assert.Equal(new[] { "+shop" }, keys);

		profile.XP.Value = 3;
		// Setting the same value again notifies nothing, so the two assignments add only one null
		// entry.
		profile.XP.Value = 3;
		profile.TutorialStates.Remove("shop");
		Assert.Equal(new object[] { "outer", null, null }, changes);
		Assert.Equal(new[] { "+shop", "-shop" }, keys);

		// A transaction that throws notifies nobody, and the next change is notified again.
		Assert.Throws<InvalidOperationException>(() => state.ExecuteTxn(() =>
		{
			profile.XP.Value = 4;
			throw new InvalidOperationException();
		}, "failed"));
		profile.XP.Value = 5;
		Assert.Equal(new object[] { "outer", null, null, null }, changes);
	}
}

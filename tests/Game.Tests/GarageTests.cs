/*
 * Drives the garage menu end to end through GameHarness. Each test boots to the menu, seeds cars
 * or currency through state transactions, then taps screen lines and checks both the listed text
 * and the saved profile. Screen lines read as "text @ (x,y)". X and Y parse those coordinates so
 * TapLine and TapNew can tap a chosen match, and Tags reads the numeric labels inside the grid
 * band. A short step follows each tap so the UI can respond before the next screen read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using static GameHarness;

public class GarageTests
{
	#region Helpers

	/// <summary>
	/// A getter, so each access reads the state from the manager singleton as it is at that moment.
	/// </summary>
	internal static GameStateLocal State { get { return AutoSingleton<GameStateLocalManager>.Instance.State; } }
	/// <summary>
	/// The page on top of the menu stack; tests poll it in RunUntil to see when a popup opens or
	/// closes.
	/// </summary>
	internal static MetroMenuPage Top { get { return AutoSingleton<MetroMenuStack>.Instance.Peek(); } }
	/// <summary>
	/// The page currently shown inside the menu container, such as MenuGarage or MenuCarInfo.
	/// </summary>
	static MenuContent Content { get { return MenuContainer.Instance.GetCurrentContent(); } }

	internal static void Give(string id, int amount)
	{
		// The addition goes through ExecuteTxn under the label "test", like the other direct state
		// changes in these tests.
		State.ExecuteTxn(() => LootInventoryHelper.Add(new LootItemAmount(id, amount)), "test");
	}

	/// <summary>A car with the given add-ons and level, granted as a reward grants it.</summary>
	static CarProfile AddCar(string bodyId, int level = 1, params string[] addOns)
	{
		// With no add-ons given, the car gets WheelBasic only.
		CarProfile car = Car(bodyId, level, addOns.Length > 0 ? addOns : new[] { "WheelBasic" });
		// The car reaches the inventory by redeeming a wood-container reward that carries it. The
		// returned object is the one placed in that reward, so tests can pass it to TapCar or
		// HasCar.
		RewardHelper.Redeem(new Reward(ContainerType.wood, null, null, car), Profile);
		return car;
	}

	internal static int Y(string line)
	{
		// Takes the number after the last comma and drops the closing parenthesis, so "Buy @
		// (320,442)" gives 442.
		return int.Parse(line.Substring(line.LastIndexOf(',') + 1).TrimEnd(')'));
	}

	static int X(string line)
	{
		// Using the last opening parenthesis keeps a label that itself contains a parenthesis from
		// being misread. For "Buy @ (184,307)" this leaves "184,307)", and the text up to the
		// comma gives 184.
		string xy = line.Substring(line.LastIndexOf('(') + 1);
		return int.Parse(xy.Substring(0, xy.IndexOf(',')));
	}

	internal static void TapAt(GameHarness game, float x, float y)
	{
		// The tap command is built from whole numbers, so float points, such as a camera
		// projection, are rounded first.
		Program.Run("tap " + Mathf.RoundToInt(x) + " " + Mathf.RoundToInt(y));
		// 0.3 s of steps lets the tap's effects run before the caller reads the screen.
		game.Step(0.3f);
	}

	/// <summary>Taps the first screen line that matches.</summary>
	internal static void TapLine(GameHarness game, Func<string, bool> match)
	{
		string line = game.Screen().FirstOrDefault(match);
		// On no match, the failure message is the whole screen listing, which shows what was there
		// instead.
		Assert.True(line != null, string.Join("\n", game.Screen()));
		TapAt(game, X(line), Y(line));
	}

	/// <summary>Taps the text where it appeared since the screen <paramref name="before"/> (a popup's button over a page's).</summary>
	static void TapNew(GameHarness game, string text, List<string> before)
	{
		// Lines already present in the earlier snapshot are excluded, so a button with the same
		// label on the page underneath is skipped. Requiring " @" right after the text stops
		// longer labels that merely start with it from matching.
		TapLine(game, l => l.StartsWith(text + " @") && !before.Contains(l));
	}

	/// <summary>A finger drawn down over the car grid, which pulls the sorting bar into view.</summary>
	static void PullDown(GameHarness game)
	{
		// The touch starts at y 600 and moves to 400 in 25-pixel steps, eight moves from 575 to
		// 400, with a frame step between each. The drag therefore arrives as gradual movement
		// rather than one jump.
		Host.TouchDown(320, 600);
		game.Step(0.05f);
		for (int y = 575; y >= 400; y -= 25)
		{
			Host.TouchMove(320, y);
			game.Step(0.04f);
		}
		Host.TouchUp(320, 400);
		// A longer step after release lets the bar settle before the next tap.
		game.Step(0.2f);
	}

	/// <summary>The grid's bottom tags that parse as numbers, in reading order.</summary>
	static List<int> Tags(GameHarness game, string suffix)
	{
		// Keeps lines with y strictly between 250 and 560, strips the " @ (x,y)" part, and keeps
		// labels that are a whole number followed by the suffix. "250 km/h" with suffix " km/h"
		// gives 250, and an empty suffix keeps bare numbers such as sell values. Order follows the
		// screen listing.
		return game.Screen().Where(l => Y(l) < 560 && Y(l) > 250).Select(l => l.Substring(0, l.LastIndexOf(" @")))
			.Where(t => t.EndsWith(suffix) && int.TryParse(t.Substring(0, t.Length - suffix.Length), out _))
			.Select(t => int.Parse(t.Substring(0, t.Length - suffix.Length))).ToList();
	}

	#endregion

	#region Jobs

	[Fact]
	public void GarageTabShowsCountCapacityValueAndSortsByEachOrdering()
	{
		using (GameHarness game = new GameHarness())
		{
			game.BootToMenu();
			// Two added cars plus the starting car make three, shown as "3/25".
			AddCar("A1");
			AddCar("C2");
			game.Step(0.5f);
			Assert.True(game.Shows("3/25"));
			// The garage value shown is the sum of every car's sell price.
			Assert.True(game.Shows(Profile.CarInventory.Sum(c => SellHelper.GetSellPrice(c).Amount).ToString()));

			// The sort buttons are tapped only after the pull has brought the bar into view.
			PullDown(game);
			game.Tap("Speed");
			List<int> speeds = Tags(game, " km/h");
			Assert.Equal(3, speeds.Count);
			// The first Speed tap lists the fastest first; tapping the same ordering again
			// reverses it.
			Assert.Equal(speeds.OrderByDescending(s => s), speeds);
			game.Tap("Speed");
			Assert.Equal(speeds.AsEnumerable().Reverse(), Tags(game, " km/h"));

			game.Tap("Value");
			List<int> values = Tags(game, "");
			// Value sorts by sell price, highest first; the empty suffix picks up the bare price
			// tags.
			Assert.Equal(Profile.CarInventory.Select(c => SellHelper.GetSellPrice(c).Amount).OrderByDescending(v => v), values);

			game.Tap("Group");
			Assert.True(game.Shows("Racing") && game.Shows("Street"));
			// Grouping must also be stored in the ordering state named "sortGarage", not only
			// shown.
			Assert.True(CarProfileOrderingState.Create("sortGarage").GroupByCategory);
			// Each category's grid has the rows its cars need, the add-car slot in the last one's free cell.
			Assert.All(Content.GetComponentsInChildren<MetroGrid>(), g => Assert.Equal(Mathf.CeilToInt(g.GetChilds().Count / 5f), g.NbRows));
		}
	}

	[Fact]
	public void PlusBuysGarageSlotsForGoldAtARisingPriceUpToTheMaximum()
	{
		using (GameHarness game = new GameHarness())
		{
			game.BootToMenu();
			// 30 gold covers the first purchase and leaves a known remainder to check.
			Give(LootItemFactory.LOOT_GOLD, 30);
			game.Step(0.2f);
			// Only an add icon below y 900 is taken, and TapLine taps the first such line.
			TapLine(game, l => l.StartsWith("[iconAdd] @") && Y(l) < 900);
			Assert.True(game.Shows("Add 5 garage slots?"));
			game.Tap("Buy");
			Assert.True(game.Shows("Your garage now holds 30 cars."));
			// The first five slots cost 10 gold: 30 - 10 = 20.
			Assert.Equal(20, Amount(LootItemFactory.LOOT_GOLD));
			game.Tap("OK");
			Assert.True(game.Shows("1/30"));

			CarManager cars = AutoSingleton<CarManager>.Instance;
			List<int> prices = new List<int>();
			// Buys each remaining step directly through GameOpExecutor, granting the price first
			// so funds never run short.
			while (cars.CanIncreaseCapacity())
			{
				LootItemAmount price = cars.GetNewSlotsPrice();
				prices.Add(price.Amount);
				Give(price.LootItemId, price.Amount);
				GameOpExecutor.IncreaseCapacity(price);
			}
			// Prices run 20, 30, … 150, each 10 gold dearer. Those 14 purchases of five slots take
			// capacity from 30 to 30 + 14 × 5 = 100.
			Assert.Equal(Enumerable.Range(2, 14).Select(n => 10 * n), prices);
			Assert.Equal(100, cars.GetCarInventoryCapacity());
		}
	}

	[Fact]
	public void CarInfoShowsStatsAndSellingCreditsTheSellPrice()
	{
		using (GameHarness game = new GameHarness())
		{
			game.BootToMenu();
			CarProfile car = AddCar("A1", 1, "WheelBasic", "EngineV6");
			// Price and balance are read before selling so the credit can be checked exactly.
			int price = SellHelper.GetSellPrice(car).Amount;
			int bucks = Amount(LootItemFactory.LOOT_BUCK);
			game.Step(0.5f);
			TapCar(game, car);
			Assert.True(game.Shows("Runabout") && game.Shows("+10% power (Engine)"));
			// The speed value multiplied by 3.6 and rounded must match the km/h stat label.
			Assert.True(game.Shows(Mathf.RoundToInt(car.GetMaxSpeed() * 3.6f) + " km/h") && game.Shows("XP"));

			// The snapshot is taken before the confirmation opens, so TapNew hits the popup's Sell
			// and not the page's.
			List<string> before = game.Screen();
			game.Tap("Sell");
			Assert.True(game.Shows("Sell this car?") && game.Shows(price.ToString()));
			TapNew(game, "Sell", before);
			// Selling returns to the garage list with nothing above the menu container.
			Assert.True(game.RunUntil(() => Content is MenuGarage && Top is MenuContainer, 5));
			Assert.Equal(bucks + price, Amount(LootItemFactory.LOOT_BUCK));
			Assert.False(AutoSingleton<CarManager>.Instance.HasCar(car));
			// Two cars before the sale and one after gives "1/25".
			Assert.True(game.Shows("1/25"));
		}
	}

	[Fact]
	public void RepairingABrokenCarSpendsItsLivePriceAndMakesItPlayable()
	{
		using (GameHarness game = new GameHarness())
		{
			game.BootToMenu();
			Give(LootItemFactory.LOOT_GOLD, 20);
			CarProfile car = Profile.CarInventory.First();
			// Setting the broken time to now, in a transaction labelled "endRun", marks the
			// starting car broken.
			State.ExecuteTxn(() => car.SetBrokenTime(DateTimeExtensions.currentTimeMillis()), "endRun");
			game.Step(0.5f);
			Assert.True(game.Shows("Broken"));
			TapCar(game, car);
			// The repair price is read after the car breaks, since that is the value the UI must
			// show.
			int price = AutoSingleton<CarManager>.Instance.GetRepairPrice(car).Amount;
			Assert.True(price > 0 && game.Shows("Repair") && game.Shows(price.ToString()));

			List<string> before = game.Screen();
			game.Tap("Repair");
			TapNew(game, "Repair", before);
			Assert.True(game.RunUntil(() => game.Shows("Play"), 5));
			// The 20 granted gold less the repair price.
			Assert.Equal(20 - price, Amount(LootItemFactory.LOOT_GOLD));
			Assert.False(AutoSingleton<CarManager>.Instance.IsCarBroken(car));
		}
	}

	[Fact]
	public void FusingSelectedCarsSpendsBucksAddsTheirXPAndRemovesThem()
	{
		using (GameHarness game = new GameHarness())
		{
			game.BootToMenu();
			Give(LootItemFactory.LOOT_BUCK, 1000);
			CarProfile target = Profile.CarInventory.First();
			CarProfile a = AddCar("A1");
			CarProfile b = AddCar("B1");
			// Expected XP and cost are summed per material car against the target, and read before
			// the fuse changes anything.
			int xp = FuseHelper.GetXPValue(target, a) + FuseHelper.GetXPValue(target, b);
			int price = FuseHelper.GetPriceAmount(target, a) + FuseHelper.GetPriceAmount(target, b);
			int bucks = Amount(LootItemFactory.LOOT_BUCK);
			game.Step(0.5f);
			TapCar(game, target);
			game.Tap("Fuse");
			Assert.True(game.RunUntil(() => Content is MenuCarFuse, 2));
			game.Step(0.5f);
			TapCar(game, a);
			TapCar(game, b);
			Assert.True(game.Shows("Selected") && game.Shows("+" + xp + " XP") && game.Shows(price.ToString()));

			game.Tap("Fuse");
			Assert.True(game.RunUntil(() => Top is PopupCarFuse, 3));
			Assert.Equal(xp, target.GetXP());
			Assert.Equal(bucks - price, Amount(LootItemFactory.LOOT_BUCK));
			// Only the target is left in the inventory.
			Assert.Equal(new[] { target }, Profile.CarInventory.ToArray());
			game.Tap("OK");
			Assert.True(game.RunUntil(() => Top is MenuContainer && Content is MenuCarInfo, 3));
			game.Tap("[iconBackArrow]");
			// Back in the garage, exactly one car button remains.
			Assert.True(game.RunUntil(() => Content is MenuGarage && UnityEngine.Object.FindObjectsOfType<WidgetButtonCar>().Length == 1, 3));
		}
	}

	[Fact]
	public void FusingACarToItsTopLevelOffersTheMuseumOnce()
	{
		using (GameHarness game = new GameHarness())
		{
			game.BootToMenu();
			Give(LootItemFactory.LOOT_BUCK, 1000);
			// The target starts at level 4 with its XP set to 699, so that one fuse takes it to
			// its top level; the later IsMaxLevel check confirms this.
			CarProfile target = AddCar("A1", 4);
			State.ExecuteTxn(() => target.SetXP(699), "test");
			CarProfile material = AddCar("B1");
			game.Step(0.5f);
			TapCar(game, target);
			game.Tap("Fuse");
			Assert.True(game.RunUntil(() => Content is MenuCarFuse, 2));
			game.Step(0.5f);
			TapCar(game, material);
			game.Tap("Fuse");
			Assert.True(game.RunUntil(() => Top is PopupCarFuse, 3));
			game.Tap("OK");
			// Reaching the top level brings up the museum offer once the fuse result is dismissed.
			Assert.True(game.RunUntil(() => Top is PopupShowroom, 3) && target.IsMaxLevel());
			TapLine(game, l => l.StartsWith("[iconClose]"));
			Assert.True(game.RunUntil(() => Top is MenuContainer && Content is MenuCarInfo, 3));
			game.Tap("[iconBackArrow]");
			Assert.True(game.RunUntil(() => Content is MenuGarage, 3));
			// Returning to the garage must not offer the museum again, so this one-second wait is
			// expected to time out.
			Assert.False(game.RunUntil(() => Top is PopupShowroom, 1));
			// Closing the offer leaves no museum car registered for the body.
			Assert.Null(AutoSingleton<CarManager>.Instance.GetShowroomCar(target.GetBodyConfig()));
		}
	}

	[Fact]
	public void RandomCarDrawsACarThenStartsARun()
	{
		using (GameHarness game = new GameHarness())
		{
			game.BootToMenu();
			int gas = Amount(LootItemFactory.LOOT_GAS);
			game.Tap("Random");
			Assert.True(game.RunUntil(() => Top is PopupRandomCar, 2));
			// The random-car popup leads straight into a run; up to 20 s is allowed for it to
			// load.
			Assert.True(game.RunUntil(() => RoadTripGameManager.IsCreated() && Top is MenuHUD, 20));
			// Starting the run costs one gas.
			Assert.Equal(gas - 1, Amount(LootItemFactory.LOOT_GAS));
		}
	}

	[Fact]
	public void FreeStuffVideoRedeemsTheFixedBucketOnTheFirstView()
	{
		using (GameHarness game = new GameHarness())
		{
			game.BootToMenu();
			game.Tap("Free stuff");
			Assert.True(game.RunUntil(() => Top is PopupReward, 5));
			// The reward adds one car to the starting one.
			Assert.Equal(2, Profile.CarInventory.Count);
			// The watch count is stored under "menuGarageVideoWatchCount"; 1 marks the first view.
			Assert.Equal(1, new PersistentInt("menuGarageVideoWatchCount", 0).Get());
		}
	}

	[Fact]
	public void MuseumShowsOffAMaxLevelCarForItsReward()
	{
		using (GameHarness game = new GameHarness())
		{
			game.BootToMenu();
			CarProfile car = AddCar("A1", 99);
			int bucks = Amount(LootItemFactory.LOOT_BUCK);
			// Only rewards that carry loot are summed into the expected bucks gain.
			int reward = AutoSingleton<CarManager>.Instance.GetShowroomRewards(car).Where(r => r.ContainsLoot()).Sum(r => r.Loot.Amount);
			game.Tap("Museum");
			Assert.True(game.RunUntil(() => game.Shows("0 / 13 cars"), 3));
			game.Step(1f);
			List<string> empty = game.Screen().Where(l => l.StartsWith("[iconEmpty]")).ToList();
			// The leftmost empty slot with the greatest y, which is the top row's first slot,
			// since y grows upward.
			TapAt(game, empty.Min(X), empty.Max(Y));
			Assert.True(game.RunUntil(() => Content is MenuShowroomInfo && game.Shows("Runabout"), 3));
			game.Step(0.5f);
			TapCar(game, car);
			Assert.True(game.Shows("Selected"));
			TapLine(game, l => l.StartsWith("[iconBackArrow]"));
			Assert.True(game.RunUntil(() => Top is PopupShowroom, 2));
			game.Tap("OK");
			Assert.True(game.RunUntil(() => game.Shows("1 / 13 cars"), 3));
			Assert.Equal(bucks + reward, Amount(LootItemFactory.LOOT_BUCK));
			// The museum now holds this exact car for its body.
			Assert.Equal(car.GetUID(), AutoSingleton<CarManager>.Instance.GetShowroomCar(car.GetBodyConfig()).GetUID());
		}
	}

	[Fact]
	public void FriendsGarageOpensFromTheGarageValueRanking()
	{
		// Copies the stub server's seed and gives the player "friend-ann" one C2 car. The result
		// is written to a uniquely named temp file so each run gets its own seed.
		JsonNode seed = JsonNode.Parse(File.ReadAllText(Path.Combine(GameHarness.Root, "stubs", "GameServer", "seed.json")));
		JsonNode ann = seed["Players"].AsArray().First(p => (string)p["ValnevexId"] == "friend-ann");
		// Car profiles are stored as JSON strings keyed by UID inside the saved inventory.
		ann["Local"]["PlayerProfile"]["CarInventory"]["CarProfiles"] = new JsonObject { ["ann-1"] = "{\"UID\":\"ann-1\",\"BodyConfigID\":\"C2\",\"AddOnConfigsId\":[\"WheelBasic\"],\"PrimaryColor\":\"2EA043FF\",\"SecondaryColor\":\"FFFFFFFF\",\"XP\":0,\"BrokenTime\":0,\"UseLevelLock\":false,\"RepairCostLootItemId\":\"\",\"RepairCost\":null,\"IsNew\":false}" };
		string path = Path.Combine(Path.GetTempPath(), "garage-seed-" + Guid.NewGuid().ToString("N") + ".json");
		File.WriteAllText(path, seed.ToJsonString());
		using (GameHarness game = new GameHarness("--seed", path))
		{
			game.BootToMenu();
			FB.FriendIds = new[] { "fb-ann" };
			game.Tap("Ranking");
			game.Tap("Log in to race your friends");
			Assert.True(game.RunUntil(() => game.Shows("Ann"), 5));
			// Ann's row y is remembered so that the Garage button on that same row is tapped, not
			// another player's.
			int row = Y(game.Screen().First(l => l.StartsWith("Ann @")));
			TapLine(game, l => l.StartsWith("Garage @") && Y(l) == row);
			Assert.True(game.RunUntil(() => Content is MenuFriendsGarage && game.Shows("ANN'S GARAGE"), 5));
			game.Step(0.5f);
			WidgetButtonCar button = Content.GetComponentsInChildren<WidgetButtonCar>().Single();
			// The car button is tapped by projecting its world position through the GUI camera.
			Vector3 p = PrefabSingleton<CameraGUI>.Instance.Camera.WorldToScreenPoint(button.transform.position);
			TapAt(game, p.x, p.y);
			Assert.True(game.RunUntil(() => Content is MenuFriendsCarInfo && game.Shows("Podium"), 3));
			// A friend's car offers no Sell.
			Assert.False(game.Shows("Sell"));

			// With the server down the fetch fails: the wait ends on the connection alert.
			game.Tap("[iconBackArrow]");
			game.Tap("[iconBackArrow]");
			Assert.True(game.RunUntil(() => game.Shows("Ann"), 5), Dump(game));
			// With the server stopped, the next Garage tap's fetch fails.
			game.RestartServer(false);
			TapLine(game, l => l.StartsWith("Garage @") && Y(l) == row);
			Assert.True(game.RunUntil(() => NativeAlert.Current != null, 10), Dump(game));
			// The activity wheel must be gone by the time the alert shows.
			Assert.False(ActivityWheel.IsVisible);
			game.Tap("OK");
		}
		// The temp seed is deleted after the game is disposed.
		File.Delete(path);
	}

	#endregion
}

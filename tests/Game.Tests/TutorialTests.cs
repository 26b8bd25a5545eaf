/*
 * Checks the tutorial chain and its single popups through the in-process harness. It covers a new
 * player's controls pages, tutorial race, crash, shop with welcome gift and wood crate, then
 * garage, plus a restart midway, one-time popups for items, events, repair, sell and fuse, the
 * offline notice, the in-race hint by level, and replay from the options. Helpers write tutorial
 * states on GameStateLocal inside ExecuteTxn calls, and Saved reloads from preferences so each
 * check sees what a restart would. Screen lines end in "@ (x,y)", which TapLine and Y parse to tap
 * or compare positions.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameHarness;

public class TutorialTests
{
	#region Helpers

	/// <summary>
	/// Shortcuts over the singletons: the live local state, the top page of the menu stack, and the
	/// buck count in the profile's loot inventory.
	/// </summary>
	static GameStateLocal State { get { return AutoSingleton<GameStateLocalManager>.Instance.State; } }
	static MetroMenuPage Top { get { return AutoSingleton<MetroMenuStack>.Instance.Peek(); } }
	static int Bucks { get { return Profile.LootInventory.GetAmount(LootItemFactory.LOOT_BUCK); } }

	/// <summary>The state saved on the device, as a restart reads it.</summary>
	static string Saved(TutorialType t)
	{
		// Loads a fresh copy from preferences instead of reading State, so a change held only in
		// memory does not pass.
		return GameStateLocalManager.LoadGameStateLocalFromPreference().Profile.TutorialStates[t.ToString()].Value;
	}

	static void SetStates(string state, params TutorialType[] types)
	{
		// Sets every listed type to the given state inside a single ExecuteTxn labelled "test".
		State.ExecuteTxn(() => Array.ForEach(types, t => Profile.TutorialStates[t.ToString()].Value = state), "test");
	}

	static void WaitFor(GameHarness game, string text, float seconds = 20f)
	{
		// Fails with the missing text and a screen dump if the text does not show within the
		// limit, 20 seconds by default.
		Assert.True(game.RunUntil(() => game.Shows(text), seconds), "no " + text + ":\n" + Dump(game));
	}

	static void TapLine(GameHarness game, string line)
	{
		// A null line, as FirstOrDefault returns when nothing matches, fails here with a dump
		// instead of throwing in Substring.
		Assert.True(line != null, Dump(game));
		// Takes what follows the last '(' and drops the ')': "500 @ (320,700)" gives "320,700",
		// which is sent as "tap 320 700" before a 0.3 second step.
		string xy = line.Substring(line.LastIndexOf('(') + 1).TrimEnd(')');
		Program.Run("tap " + xy.Replace(',', ' '));
		game.Step(0.3f);
	}

	static int Y(string line)
	{
		// Parses the number after the last comma: "500 @ (320,700)" gives 700.
		return int.Parse(line.Substring(line.LastIndexOf(',') + 1).TrimEnd(')'));
	}

	static CarProfile AddCar(string body)
	{
		// Builds the car with Car(body, 1) and redeems it through a wood-container Reward, so it
		// enters Profile's inventory the way a crate car would.
		CarProfile car = Car(body, 1);
		RewardHelper.Redeem(new Reward(ContainerType.wood, null, null, car), Profile);
		return car;
	}

	/// <summary>The two controls pages, then the tutorial race: the car waits for the first touch, a finger held down flips it onto its roof.</summary>
	static RoadTripGameManager ControlsThenTutorialRace(GameHarness game)
	{
		Assert.True(game.RunUntil(() => game.Shows("Controls") && game.Shows("Continue"), 60), "no controls tutorial:\n" + Dump(game));
		Assert.True(game.Shows("Touch to accelerate. Tilt in the air to flip."));
		game.Tap("Continue");
		Assert.True(game.Shows("Slam"));
		game.Tap("Continue");
		Assert.True(game.RunUntil(() => RoadTripGameManager.IsCreated() && game.Shows("0m"), 20), "no tutorial race:\n" + Dump(game));
		RoadTripGameManager run = RoadTripGameManager.Instance;
		Assert.True(game.Shows("Hold to flip!") && game.Shows("Swipe down to slam!"));
		// For one second with no touch the car must not start. A touch held down then runs it
		// until it crashes (up to 60 seconds), and is released only after that.
		Host.RunFor(1f, false);
		Assert.False(run.CarController.IsStarted());
		Host.TouchDown(320, 480);
		Assert.True(Host.RunUntil(run.CarController.IsCrashed, 60, false), "no crash");
		Host.TouchUp(320, 480);
		WaitFor(game, "Your car crashed! Now let's get you a new one.");
		return run;
	}

	/// <summary>The crash popup's OK opens the car shop in tutorial mode with the shop tutorial's popup.</summary>
	static void CrashThenShopPopup(GameHarness game)
	{
		game.Tap("OK");
		Assert.True(game.RunUntil(() => MenuContainer.IsInstantiated() && game.Shows("Buy a crate to get a new car."), 20), Dump(game));
		// The shop opens inside MenuContainer in tutorial mode, and by now the crash tutorial is
		// already saved as complete.
		Assert.True(MenuContainer.Instance.TutorialMode && MenuContainer.Instance.GetCurrentContent() is MenuShopProducts);
		Assert.Equal("complete", Saved(TutorialType.crash));
		game.Tap("OK");
	}

	static string ArrowLine(GameHarness game)
	{
		// Returns the tutorial arrow's screen line, or null when no arrow is shown.
		return game.Screen().FirstOrDefault(l => l.StartsWith("[iconTutorialArrow] @"));
	}

	#endregion

	#region Jobs

	[Fact]
	public void ANewPlayerGoesThroughControlsRaceCrashShopAndGarageThenGetsTheMenu()
	{
		using (GameHarness game = new GameHarness())
		{
			game.Boot();
			RoadTripGameManager run = ControlsThenTutorialRace(game);
			// After the tutorial race the inventory holds only the car that was raced.
			Assert.Equal(new[] { run.CarProfile.GetUID() }, Profile.CarInventory.Select(c => c.GetUID()).ToArray());
			Assert.Equal("complete", Saved(TutorialType.game));

			CrashThenShopPopup(game);
			WaitFor(game, "Welcome gift");
			int bucks = Bucks;
			// The gift shows 500, and >= allows for bucks held before it.
			Assert.True(bucks >= 500 && game.Shows("500"));
			game.Tap("Next");

			// The wood crate is lifted over the tutorial panel with the arrow under its price; the other crates can't be bought.
			Assert.True(game.RunUntil(() => ArrowLine(game) != null, 5), Dump(game));
			string price = game.Screen().First(l => l.StartsWith("500 @"));
			// The price's Y must exceed the arrow's by 1 to 150: a price at 700 and an arrow at
			// 620 gives 80.
			Assert.InRange(Y(price) - Y(ArrowLine(game)), 1, 150);
			Assert.False(game.Shows("20") || game.Shows("60"));
			// The back arrow leaves the shop current, since tutorial mode keeps the player there.
			game.Tap("[iconBackArrow]");
			Assert.True(MenuContainer.Instance.GetCurrentContent() is MenuShopProducts);

			TapLine(game, price);
			WaitFor(game, "Buy A WOOD CRATE?");
			game.Tap("Buy");
			WaitFor(game, "Tap the crate to open");
			// Buying the crate took exactly 500 bucks.
			Assert.Equal(bucks - 500, Bucks);
			TapLine(game, game.Screen().Last(l => l.StartsWith("[crateWood] @")));
			WaitFor(game, "Next");
			game.Tap("Next");
			WaitFor(game, "This is your garage. Pick a car and hit the road!");
			Assert.Equal("complete", Saved(TutorialType.shop));
			game.Tap("OK");
			Assert.True(game.RunUntil(() => Top is MenuContainer && MenuContainer.Instance.GetCurrentContent() is MenuGarage, 5));
			Assert.False(MenuContainer.Instance.TutorialMode);
			// The crate added a second car to the one raced.
			Assert.Equal(2, Profile.CarInventory.Count);
			foreach (TutorialType t in new[] { TutorialType.controls, TutorialType.game, TutorialType.crash, TutorialType.shop, TutorialType.garage })
			{
				Assert.Equal("complete", Saved(t));
			}

			// After a restart the menu opens directly and shows 2/25, with no controls page and no
			// race.
			Restart(game);
			Assert.True(game.RunUntil(() => MenuContainer.IsInstantiated() && game.Shows("2/25"), 60), Dump(game));
			Assert.False(game.Shows("Continue") || RoadTripGameManager.IsCreated());
		}
	}

	[Fact]
	public void ARestartBeforeTheCrateIsBoughtReplaysTheChainWithTheSameCarRepairedAndNoSecondGift()
	{
		using (GameHarness game = new GameHarness())
		{
			// Saved as a player leaves it after the crash and the shop's gift: first car broken, 500 bucks.
			game.Boot();
			Assert.True(game.RunUntil(() => AutoSingleton<TutorialManager>.IsCreated(), 60));
			// Initialises GameOpExecutor and runs TutorialShop, which must return a single result.
			GameOpExecutor.Init(null);
			GameOpExecutor.TutorialShop(r => Assert.Single(r));
			CarProfile car = Profile.CarInventory.Single();
			// Breaks the only car at the current time and marks controls, game and crash complete,
			// leaving shop as it was.
			State.ExecuteTxn(() => car.SetBrokenTime(DateTimeExtensions.currentTimeMillis()), "endRun");
			SetStates("complete", TutorialType.controls, TutorialType.game, TutorialType.crash);

			Restart(game);
			RoadTripGameManager run = ControlsThenTutorialRace(game);
			// The replayed race uses the same car UID and adds no car, so the broken car was made
			// usable again, not replaced.
			Assert.Equal(car.GetUID(), run.CarProfile.GetUID());
			Assert.Equal(1, Profile.CarInventory.Count);

			int bucks = Bucks;
			CrashThenShopPopup(game);
			Assert.True(game.RunUntil(() => ArrowLine(game) != null, 5), Dump(game));
			// No second welcome gift and an unchanged buck count.
			Assert.False(game.Shows("Welcome gift"));
			Assert.Equal(bucks, Bucks);
			Assert.Equal("complete", Saved(TutorialType.shop));
		}
	}

	[Fact]
	public void EachSinglePopupShowsOnceAtItsMoment()
	{
		using (GameHarness game = new GameHarness())
		{
			game.BootToMenu();
			// As the chain leaves them: sell active, the others not yet activated.
			SetStates("unactivated", TutorialType.repair, TutorialType.fusion, TutorialType.toolbox, TutorialType.paintbucket, TutorialType.events);
			SetStates("active", TutorialType.sell);

			// A toolbox and a paint bucket tell what they are for the first time one is opened.
			foreach (string body in new[] { "ToolBox", "PaintBucket" })
			{
				CarProfile item = AddCar(body);
				// Each item is opened twice, and a tutorial popup must appear within 0.5 seconds
				// only on the first tap. ChangeTab goes back to the garage after each tap.
				for (int i = 0; i < 2; i++)
				{
					game.Step(0.5f);
					TapCar(game, item);
					Assert.Equal(i == 0, game.RunUntil(() => Top is PopupTutorial, 0.5f));
					if (i == 0)
					{
						game.Tap("OK");
					}
					MenuContainer.Instance.ChangeTab(WidgetTabsBar.Tabs.garage);
				}
			}
			Assert.Equal("complete", Saved(TutorialType.toolbox));
			Assert.Equal("complete", Saved(TutorialType.paintbucket));

			// The events tutorial waits for the player's level.
			int level10 = Databases.PlayerLevelDB.Configs()[10].XPRequired;
			// Adds one XP less than entry 10's XPRequired, so opening Events shows no popup until
			// the last point is added.
			State.ExecuteTxn(() => Profile.AddXP(level10 - 1), "test");
			game.Tap("Events");
			Assert.False(game.RunUntil(() => Top is PopupTutorial, 0.5f));
			State.ExecuteTxn(() => Profile.AddXP(1), "test");
			// The last XP point saves the events tutorial as active at once, before Events is
			// opened again.
			Assert.Equal("active", Saved(TutorialType.events));
			// Over two rounds of Garage then Events, the message shows only the first time, and
			// both times the events page opens.
			for (int i = 0; i < 2; i++)
			{
				game.Tap("Garage");
				game.Tap("Events");
				Assert.Equal(i == 0, game.RunUntil(() => game.Shows("Join events to race against other players for prizes."), 0.5f));
				if (i == 0)
				{
					game.Tap("OK");
				}
				Assert.True(game.RunUntil(() => MenuContainer.Instance.GetCurrentContent() is MenuEvents, 3));
			}
			game.Tap("Garage");

			// Repair, sell and fuse on a broken car: each button's popup comes first, once.
			CarProfile car = Profile.CarInventory.First();
			// Breaks the first car and opens its info page through TapCar, which is where Repair,
			// Sell and Fuse are tapped.
			State.ExecuteTxn(() => car.SetBrokenTime(DateTimeExtensions.currentTimeMillis()), "endRun");
			game.Step(0.5f);
			TapCar(game, car);
			// Goes back to the car info page by answering No to a popup or calling the content's
			// OnBackButton otherwise, then waits until no MetroPopupPage is left.
			Action back = () =>
			{
				if (Top is MetroPopupPage)
				{
					game.Tap("No");
				}
				else
				{
					MenuContainer.Instance.GetCurrentContent().OnBackButton();
				}
				Assert.True(game.RunUntil(() => Top is MenuContainer && MenuContainer.Instance.GetCurrentContent() is MenuCarInfo && UnityEngine.Object.FindObjectsOfType<MetroPopupPage>().Length == 0, 3), Dump(game));
			};
			// For one button, the first tap shows the message and OK leads to the next screen.
			// After going back, a second tap reaches that screen without the message.
			Action<string, string, Func<bool>> once = (button, message, next) =>
			{
				game.Tap(button);
				WaitFor(game, message, 3);
				game.Tap("OK");
				Assert.True(game.RunUntil(next, 3), Dump(game));
				back();
				game.Tap(button);
				Assert.True(game.RunUntil(next, 3), Dump(game));
				Assert.False(game.Shows(message));
				back();
			};
			once("Repair", "Broken cars can be repaired with time or gold.", () => game.Shows("Confirmation"));
			once("Sell", "Sell cars you don't need to earn bucks.", () => game.Shows("Sell this car?"));
			once("Fuse", "Fuse cars into one to give it XP and level it up.", () => MenuContainer.Instance.GetCurrentContent() is MenuCarFuse);
			foreach (TutorialType t in new[] { TutorialType.repair, TutorialType.fusion, TutorialType.sell })
			{
				Assert.Equal("complete", Saved(t));
			}
		}
	}

	[Fact]
	public void OfflineWithEveryCarBrokenTheMenuTellsOnceToGoOnline()
	{
		using (GameHarness game = new GameHarness())
		{
			game.BootToMenu();
			SetStates("active", TutorialType.online);
			CarProfile car = Profile.CarInventory.First();
			// Breaks the first car with the online tutorial active.
			State.ExecuteTxn(() => car.SetBrokenTime(DateTimeExtensions.currentTimeMillis()), "endRun");
			AutoSingleton<LoadingManager>.Instance.Load(new LoadConfigMenu(null));
			// While the server is reachable, reloading the menu shows no offline notice.
			Assert.False(game.RunUntil(() => game.Shows("Connect to the internet to play events."), 3));
			// After RestartServer(false) and a forced sync, the test waits for BackendTime to lose
			// its verification.
			game.RestartServer(false);
			GameStateRemoteSyncManager.Instance.ForceSync();
			Assert.True(game.RunUntil(() => !AutoSingleton<BackendTime>.Instance.IsVerified(), 5));
			// Two menu loads: only the first shows the notice, and OK must clear it.
			for (int i = 0; i < 2; i++)
			{
				AutoSingleton<LoadingManager>.Instance.Load(new LoadConfigMenu(null));
				Assert.Equal(i == 0, game.RunUntil(() => game.Shows("Connect to the internet to play events."), 3));
				if (i == 0)
				{
					game.Tap("OK");
					Assert.True(game.RunUntil(() => !game.Shows("Connect to the internet to play events."), 3));
				}
			}
			Assert.Equal("complete", Saved(TutorialType.online));
			// The car still shows Broken and no native alert is left open.
			Assert.True(game.Shows("Broken") && NativeAlert.Current == null, Dump(game));
		}
	}

	/// <summary>
	/// Level 9 expects the hint and level 10 expects none. In both cases the hint and MicroTutorial
	/// must be gone after 8 seconds.
	/// </summary>
	[Theory]
	[InlineData(9, true)]
	[InlineData(10, false)]
	public void TheInRaceHintShowsBelowItsLevelAndGoesAway(int level, bool shown)
	{
		using (GameHarness game = new GameHarness())
		{
			game.BootToMenu();
			// Sets XP exactly to that level entry's XPRequired.
			State.ExecuteTxn(() => Profile.XP.Value = Databases.PlayerLevelDB.Configs()[level].XPRequired, "test");
			game.Tap("Random");
			Assert.True(game.RunUntil(() => RoadTripGameManager.IsCreated() && game.Shows("0m"), 20), Dump(game));
			Assert.Equal(shown, game.RunUntil(() => game.Shows("Hold to flip!") && game.Shows("Swipe down to slam!"), 1.5f));
			Host.RunFor(8f, false);
			Assert.False(game.Shows("Hold to flip!") || MicroTutorial.IsCreated());
		}
	}

	[Fact]
	public void TutorialsFromTheOptionsReplayWithoutChangingWhatIsSaved()
	{
		using (GameHarness game = new GameHarness())
		{
			game.BootToMenu();
			game.Tap("Options");
			game.Tap("Tutorials");
			Assert.True(new[] { "Controls", "Shop", "Garage", "Fusion", "Repair", "Sell", "Toolbox", "Paint bucket", "Events" }.All(game.Shows), Dump(game));
			game.Tap("Fusion");
			WaitFor(game, "Fuse cars into one to give it XP and level it up.", 3);
			game.Tap("OK");
			Assert.True(game.RunUntil(() => Top is MenuContainer && MenuContainer.Instance.GetCurrentContent() is MenuTutorials, 3));
			game.Tap("Shop");
			WaitFor(game, "Buy a crate to get a new car.", 3);
			// Bucks are read while the shop popup shows, so a replay that granted a gift would
			// fail the comparison further down.
			int bucks = Bucks;
			game.Tap("OK");

			game.Tap("Controls");
			Assert.True(game.RunUntil(() => Top is MenuTutorial && game.Shows("Touch to accelerate. Tilt in the air to flip."), 10), Dump(game));
			game.Tap("Continue");
			game.Tap("Continue");
			// The two controls pages lead back to Options without starting a race.
			Assert.True(game.RunUntil(() => MenuContainer.IsInstantiated() && MenuContainer.Instance.GetCurrentContent() is MenuOptions, 10), Dump(game));
			Assert.False(RoadTripGameManager.IsCreated());
			Assert.Equal(bucks, Bucks);
			// Every tutorial type except invalid must still be saved as complete after the
			// replays.
			Assert.True(Enum.GetValues(typeof(TutorialType)).Cast<TutorialType>().Where(t => t != TutorialType.invalid).All(t => Saved(t) == "complete"));
		}
	}

	#endregion
}

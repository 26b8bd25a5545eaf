/*
 * Drives full road-trip runs through the game harness with scripted touches and frame stepping,
 * then checks car physics, HUD text, end-of-run rewards, saved state, pause handling, retries with
 * a ghost, stunts and mode limits. The static helpers get each test to a common point:
 * StartRandomRun boots to the menu and waits for a live run. HoldUntilCrash and DriveOutOfGas then
 * end that run in one of two ways, and TapSettled and EndRunShown handle the menus that follow.
 * Each test owns a GameHarness in a using block. The game singletons it reads
 * (RoadTripGameManager, MetroMenuStack, AutoSingleton managers) are only valid while that harness
 * is alive.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class RaceTests
{
	/// <summary>From the menu, the garage's Random button plays the only car: the run's HUD is up, the car waiting for input.</summary>
	internal static RoadTripGameManager StartRandomRun(GameHarness game)
	{
		game.BootToMenu();
		game.Tap("Random");
		// Both conditions are needed: the manager can exist before the HUD shows "0m", and the
		// test needs the HUD up before touching. On timeout the whole screen dump goes into the
		// message.
		Assert.True(game.RunUntil(() => RoadTripGameManager.IsCreated() && game.Shows("0m"), 20), "no run:\n" + string.Join("\n", game.Screen()));
		return RoadTripGameManager.Instance;
	}

	/// <summary>Holds a finger down (tilt) in game frames until the car lands on its roof.</summary>
	internal static void HoldUntilCrash(CarController car)
	{
		Host.TouchDown(320, 480);
		// The touch stays down across frames while RunUntil steps the game, so the tilt is applied
		// continuously until IsCrashed turns true.
		Assert.True(Host.RunUntil(car.IsCrashed, 60, false), "no crash at x=" + car.transform.position.x);
		Host.TouchUp(320, 480);
	}

	/// <summary>Starts the car, lets it drive a little, empties its tank: it coasts to a stop, which ends the run before any token.</summary>
	internal static void DriveOutOfGas(CarController car)
	{
		Host.Tap(320, 480);
		Host.RunFor(2f, false);
		// The car drives for two seconds first so it has moved. Then draining 1000 leaves the tank
		// empty, and the car stops on its own rather than flipping.
		car.CarGas.Use(1000f);
		Assert.True(Host.RunUntil(car.IsCrashed, 60, false), "no stop at x=" + car.transform.position.x);
	}

	/// <summary>Taps a text once it stands still (pages slide in).</summary>
	internal static void TapSettled(GameHarness game, string text)
	{
		// Holds the previous poll's screen line, so the text only counts as settled when two
		// consecutive polls report the same text and position.
		string last = null;
		Assert.True(game.RunUntil(() =>
		{
			string line = game.Screen().FirstOrDefault(l => l.StartsWith(text + " @"));
			// A null line, meaning not shown yet, never counts as still. The very first poll can't
			// match either, because last starts null.
			bool still = line != null && line == last;
			last = line;
			return still;
		}, 10), "not shown: " + text + "\n" + string.Join("\n", game.Screen()));
		game.Tap(text);
	}

	/// <summary>
	/// The menu on top of the stack must be the end-run page and its retry button must be on
	/// screen, since the page can be pushed before its content appears.
	/// </summary>
	internal static bool EndRunShown(GameHarness game)
	{
		return MetroMenuStack.Instance.Peek() is MenuEndRun && game.Shows("Repair and retry");
	}

	[Fact]
	public void RandomCarRunDrivesOnTheHillsCollectsAndShowsTheHud()
	{
		using (GameHarness game = new GameHarness())
		{
			RoadTripGameManager run = StartRandomRun(game);
			CarController car = run.CarController;
			// The HUD shows the best distance, the three loot counters and the gas widget before
			// the car has moved.
			Assert.True(game.Shows("Best: 0m") && game.Shows("[lootBuck]") && game.Shows("[lootToken]") && game.Shows("[lootGas]"));
			Host.RunFor(1f, false);
			// A second with no touch proves the car waits for the first tap instead of starting by
			// itself.
			Assert.False(car.IsStarted());
			Host.Tap(320, 480);
			float top = 0f;
			Assert.True(Host.RunUntil(() =>
			{
				// Tracks the highest point the car reaches, so the hill check below can run after
				// the loop ends.
				top = Mathf.Max(top, car.transform.position.y);
				return run.GameStats.GetAmount(LootItemFactory.LOOT_BUCK) > 0 && run.GameStats.Distance > 400;
			}, 60, false), "no bucks by " + run.GameStats.Distance + "m");
			Assert.True(car.IsStarted() && !car.IsCrashed());
			Assert.True(top > 2f, "no hills after the flat start");
			Assert.True(car.CarGas.GetGas01() < 1f);
			Host.RunFor(0.2f, false);
			// The short extra step gives the HUD a frame to catch up with the stats before the
			// text is compared.
			Assert.True(game.Shows(run.GameStats.Distance + "m"), string.Join("\n", game.Screen()));
			Assert.True(game.Shows(run.GameStats.GetAmount(LootItemFactory.LOOT_BUCK).ToString()));
		}
	}

	[Fact]
	public void HoldingTiltFlipsTheCarOntoItsRoofAndTheCrashEndsTheRun()
	{
		using (GameHarness game = new GameHarness())
		{
			RoadTripGameManager run = StartRandomRun(game);
			HoldUntilCrash(run.CarController);
			// A dot product under 0.3 means the car's up axis is tilted more than about 72.5
			// degrees from world up (acos 0.3 ≈ 72.5°).
			Assert.True(Vector3.Dot(run.CarController.transform.up, Vector3.up) < 0.3f);
			// Game over alone isn't enough; the HUD must also have been replaced by another menu.
			Assert.True(game.RunUntil(() => run.IsGameOver() && !(MetroMenuStack.Instance.Peek() is MenuHUD), 5));
			Assert.Equal(1f, Time.timeScale);
			int distance = run.GameStats.Distance;
			Host.RunFor(1f, false);
			// Once the run is over, a further second of frames must not add distance.
			Assert.Equal(distance, run.GameStats.Distance);
		}
	}

	[Fact]
	public void EndOfRunBreaksTheCarAddsLootAndXpAndSendsScoreAndReplay()
	{
		// A unique temp file per run keeps parallel or repeated tests from reading each other's
		// saved state. The file is deleted after it is read.
		string statePath = Path.Combine(Path.GetTempPath(), "race-state-" + Guid.NewGuid().ToString("N") + ".json");
		using (GameHarness game = new GameHarness("--state", statePath))
		{
			RoadTripGameManager run = StartRandomRun(game);
			PlayerProfile profile = AutoSingleton<GameStateLocalManager>.Instance.State.Profile;
			// Sets XP to exactly 99 whatever it was, so the end-of-run XP can be checked against a
			// known base.
			profile.ExecuteTxn(() => profile.AddXP(99 - profile.XP.Value));
			int bucks = profile.LootInventory.Get(LootItemFactory.LOOT_BUCK).Amount;
			DriveOutOfGas(run.CarController);
			Assert.True(game.RunUntil(() => EndRunShown(game), 15));
			RoadTripGameStats stats = run.GameStats;
			Assert.True(AutoSingleton<CarManager>.Instance.IsCarBroken(profile.CarInventory.Get(run.CarProfile.GetUID())));
			// XP gained is a tenth of the distance, rounded. For example 150 m gives 99 + 15 =
			// 114.
			Assert.Equal(99 + Mathf.RoundToInt(0.1f * stats.Distance), profile.XP.Value);
			Assert.True(game.RunUntil(() => game.Shows("Level up!"), 5), string.Join("\n", game.Screen()));
			// The balance must equal the bucks held before the run, plus the bucks picked up, plus
			// a flat 250 added at the end.
			Assert.Equal(bucks + stats.GetAmount(LootItemFactory.LOOT_BUCK) + 250, profile.LootInventory.Get(LootItemFactory.LOOT_BUCK).Amount);
			GameModeLeaderboard entry = AutoSingleton<GameStateLocalManager>.Instance.State.Leaderboards.GetEntry("roadtrip", "longestDistance");
			Assert.Equal(stats.Distance, entry.GameInfoBestEver.Score);
			string replayId = entry.GameInfoLatestEvent.Replay.Id;
			Assert.False(string.IsNullOrEmpty(replayId));
			// The state file is read only after the host is paused and a second is stepped. The
			// test expects that sequence to have written the file.
			Host.Pause(true);
			game.Step(1f);
			JsonObject state = JsonNode.Parse(File.ReadAllText(statePath)).AsObject();
			File.Delete(statePath);
			// The saved state maps replay ids to replay JSON strings. The stored replay must have
			// the same length as the recorder's in-game replay.
			Replay uploaded = Replay.FromJsonData((string)state["Replays"][replayId]);
			Assert.Equal(run.CarController.GetComponent<ReplayRecorder>().GetReplay().GetLength(), uploaded.GetLength());
			Assert.True(uploaded.GetLength() > 10);
			// At least one player record must hold the run's distance as its best roadtrip score.
			// The null-conditional chain skips players missing any level of that path.
			Assert.Contains(state["Players"].AsObject(), p => (int?)p.Value["Local"]?["Leaderboards"]?["Entries"]?["roadtrip"]?["longestDistance"]?["GameInfoBestEver"]?["Score"] == stats.Distance);
			TapSettled(game, "Next");
			TapSettled(game, "Menu");
			// Leaving through Next then Menu must bring back the main menu with its Random button.
			Assert.True(game.RunUntil(() => MenuContainer.IsInstantiated() && game.Shows("Random"), 15), string.Join("\n", game.Screen()));
		}
	}

	[Fact]
	public void PauseStopsTheRunItsTogglesSaveResumeGoesOnAndQuitReturnsToTheMenu()
	{
		using (GameHarness game = new GameHarness())
		{
			RoadTripGameManager run = StartRandomRun(game);
			CarController car = run.CarController;
			Host.Tap(320, 480);
			Host.RunFor(1f, false);
			game.Tap("[iconPause]");
			Assert.True(MetroMenuStack.Instance.Peek() is MenuPause && game.Shows("Resume"));
			// Pausing sets the time scale to 0, so the step below must leave the car exactly where
			// it was.
			Assert.Equal(0f, Time.timeScale);
			float x = car.transform.position.x;
			game.Step(0.5f);
			Assert.Equal(x, car.transform.position.x);
			string ghosts = game.Screen().First(l => l.StartsWith("Ghosts @"));
			// The toggle is found by its row position: the y value comes from the "Ghosts @ (x,y)"
			// line and is tapped at a fixed x.
			Program.Run("tap 469 " + ghosts.Split(',')[1].TrimEnd(')'));
			Assert.False(AutoSingleton<PersistenceManager>.Instance.GhostEnabled);
			game.Tap("Resume");
			// Resume restores a time scale of 2, not 1, for the run.
			Assert.Equal(2f, Time.timeScale);
			Assert.True(MetroMenuStack.Instance.Peek() is MenuHUD);
			Host.RunFor(0.5f, false);
			Assert.True(car.transform.position.x > x + 1f);
			Host.Pause(true);
			game.Step(0.2f);
			// Pausing the host app, as when the app goes to the background, must also open the
			// pause menu and stop time.
			Assert.True(MetroMenuStack.Instance.Peek() is MenuPause && Time.timeScale == 0f);
			game.Tap("Menu");
			game.Tap("Yes");
			Assert.True(game.RunUntil(() => MenuContainer.IsInstantiated() && game.Shows("Random"), 20), string.Join("\n", game.Screen()));
			Assert.Equal(1f, Time.timeScale);
			Assert.False(RoadTripGameManager.IsCreated());
			// Quitting resets the time scale to 1, removes the run manager, and keeps the ghost
			// setting turned off.
			Assert.False(AutoSingleton<PersistenceManager>.Instance.GhostEnabled);
		}
	}

	[Fact]
	public void RepairAndRetryPaysRepairsAndRacesAgainstTheGhostOfTheLastRun()
	{
		using (GameHarness game = new GameHarness())
		{
			RoadTripGameManager run = StartRandomRun(game);
			PlayerProfile profile = AutoSingleton<GameStateLocalManager>.Instance.State.Profile;
			profile.ExecuteTxn(() => LootInventoryHelper.Add(new LootItemAmount(LootItemFactory.LOOT_GOLD, 20)));
			// Samples the track height every 100 m over the first 2900 m, to show later that the
			// retry uses the same terrain.
			float[] hills = Enumerable.Range(0, 30).Select(i => AutoSingleton<WorldManager>.Instance.GetHeight(i * 100f)).ToArray();
			DriveOutOfGas(run.CarController);
			int distance = run.GameStats.Distance;
			Assert.True(game.RunUntil(() => EndRunShown(game) && game.Shows(distance + " m"), 15), distance + "\n" + string.Join("\n", game.Screen()));
			CarProfile car = profile.CarInventory.Get(run.CarProfile.GetUID());
			// Gold was topped up by 20 beforehand, so the repair below can be paid for.
			int gold = profile.LootInventory.Get(LootItemFactory.LOOT_GOLD).Amount, repair = AutoSingleton<CarManager>.Instance.GetRepairPrice(car).Amount;
			Assert.True(repair > 0);
			TapSettled(game, "Repair and retry");
			TapSettled(game, "Repair");
			// A new manager instance plus the old distance shown as "Best" proves a fresh run
			// started and remembered the previous one.
			Assert.True(game.RunUntil(() => RoadTripGameManager.IsCreated() && RoadTripGameManager.Instance != run && game.Shows("Best: " + distance + "m"), 20), string.Join("\n", game.Screen()));
			Assert.Equal(gold - repair, profile.LootInventory.Get(LootItemFactory.LOOT_GOLD).Amount);
			Assert.Equal(hills, Enumerable.Range(0, 30).Select(i => AutoSingleton<WorldManager>.Instance.GetHeight(i * 100f)));
			Assert.False(AutoSingleton<CarManager>.Instance.IsCarBroken(car));
			// The ghost puppet can appear a few frames after the run starts, hence the wait before
			// taking the single instance.
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<ReplayPuppet>().Length > 0, 3));
			ReplayPuppet ghost = UnityEngine.Object.FindObjectsOfType<ReplayPuppet>().Single();
			Assert.Contains(UnityEngine.Object.FindObjectsOfType<WidgetGhostIndicator>(), w => w.gameObject.activeInHierarchy);
			Host.RunFor(2f, false);
			Assert.True(ghost.transform.position.x > 5f);
		}
	}

	[Fact]
	public void InTheAirHoldingFlipsTheCarAndASwipeDownSlamsIt()
	{
		using (GameHarness game = new GameHarness())
		{
			RoadTripGameManager run = StartRandomRun(game);
			CarController car = run.CarController;
			Host.Tap(320, 480);
			Host.RunFor(1f, false);
			// Lifting the car 20 m puts it in the air, so holding makes it rotate instead of
			// tilting on the ground.
			car.transform.position += new Vector3(0f, 20f, 0f);
			Host.TouchDown(320, 480);
			float turned = 0f, angle = car.transform.eulerAngles.z;
			Assert.True(Host.RunUntil(() =>
			{
				// The assignment inside the call updates angle to this frame's value. DeltaAngle
				// measures only the step and handles the 360 wrap, for example 350 to 10 counts as
				// +20.
				turned += Mathf.DeltaAngle(angle, angle = car.transform.eulerAngles.z);
				return turned > 300f;
			}, 5, false));
			Host.TouchUp(320, 480);
			// Stunts are counted after the touch is released, so the wait follows TouchUp.
			Assert.True(Host.RunUntil(() => run.GameStats.Stunts.Count > 0, 5, false));
			Assert.Equal(1, run.GameStats.Stunts[StuntEvent.backFlip]);
			Assert.False(car.IsCrashed());

			Host.RunFor(1f, false);
			car.transform.position += new Vector3(0f, 20f, 0f);
			// The short wait lets the car start falling before the swipe, which moves between two
			// frames so it registers as a gesture.
			Host.RunFor(0.1f, false);
			Host.TouchDown(320, 720);
			Host.Step();
			Host.TouchMove(320, 600);
			Host.Step();
			Host.TouchUp(320, 600);
			float fastest = 0f;
			Assert.True(Host.RunUntil(() =>
			{
				fastest = Mathf.Min(fastest, car.Velocity.y);
				return run.GameStats.SlamCount == 1;
			}, 3, false));
			// Falling freely from 20 m under Earth gravity reaches about 19.8 m/s (√(2·9.81·20)).
			// A minimum below −24 shows the slam added downward speed.
			Assert.True(fastest < -24f, "no faster than a free fall from 20 m: " + fastest);
			Assert.Equal(BoostState.megaBoost, car.CarBoost.BoostState);
		}
	}

	/// <summary>
	/// The first case sets a 60 m limit, which the run passes as valid. The second sets a 2 s time
	/// limit long before its 5000 m, so the run ends short and fails.
	/// </summary>
	[Theory]
	[InlineData("{\"Distance\":60}", true)]
	[InlineData("{\"Distance\":5000,\"Time\":2}", false)]
	public void AModeLimitEndsTheRunWhichCountsOnlyPastItsDistance(string conditions, bool valid)
	{
		using (GameHarness game = new GameHarness())
		{
			game.BootToMenu();
			GameModeConfig gmc = Databases.GameModeDB.GetConfig("roadtrip");
			GameModeConditions limits = GameModeConditions.FromJsonData(conditions.hashtableFromJson());
			GameModeEvent gme = AutoSingleton<GameStateRemoteSyncManager>.Instance.State.GameModeEvents.GetWithModeID("roadtrip");
			GameSetup setup = new GameSetup(gme, limits, Databases.GameModeDB.GetScoreDatas(gmc), gmc.Visuals.LeaderboardType);
			setup.Car = AutoSingleton<GameStateLocalManager>.Instance.State.Profile.CarInventory.First();
			GameOpExecutor.PlayEvent(gme, setup);
			Assert.True(game.RunUntil(() => RoadTripGameManager.IsCreated() && game.Shows("0m"), 20));
			RoadTripGameManager run = RoadTripGameManager.Instance;
			Host.Tap(320, 480);
			Assert.True(Host.RunUntil(run.CarController.IsCrashed, 20, false));
			// The run must end just past the limit: 60–64 m for the distance case, or 2–2.2 s for
			// the time case.
			Assert.True(valid ? run.GameStats.Distance > 60 && run.GameStats.Distance < 64 : run.GameStats.TimeS > 2f && run.GameStats.TimeS < 2.2f, run.GameStats.Distance + "m " + run.GameStats.TimeS + "s");
			Assert.True(game.RunUntil(() => EndRunShown(game), 15));
			// "Failed" must appear exactly when the run is invalid. For a valid run, RunUntil
			// times out and returns false, which is expected.
			Assert.Equal(!valid, game.RunUntil(() => game.Shows("Failed"), 2));
			GameModeLeaderboard entry = AutoSingleton<GameStateLocalManager>.Instance.State.Leaderboards.GetEntry("roadtrip", "longestDistance");
			// A missing leaderboard entry counts as score 0, so the failed run must have recorded
			// nothing.
			Assert.Equal(valid ? run.GameStats.Distance : 0, entry == null ? 0 : entry.GameInfoBestEver.Score);
		}
	}
}

/*
 * Checks the Events tab, event pages, registration, rewards and leaderboards on a game booted to
 * the menu by Online.Start with a chosen device id and server arguments such as a state file or a
 * seed. Assertions read the height of screen rows through Online.Y to check order and row pairing,
 * and read the server's saved state file through Online.Me to check what the server recorded.
 * Online keeps every state file in one temp folder, which its static constructor empties once per
 * test process. Loot is given through the profile's transaction, and screen changes are awaited
 * with RunUntil.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;
using static GameHarness;

public class EventTests
{
	[Fact]
	public void EventsTabListsPendingAvailableUpcomingAndFinishedEvents()
	{
		// The copied state with this device id gives an account that already has event history,
		// including a reward to claim.
		using (GameHarness game = Online.Start("events-device", "--state", Online.Copy("events-state.json")))
		{
			game.Tap("Events");
			Assert.True(game.RunUntil(() => game.Shows("Finished"), 5), Dump(game));
			// Screen y grows upward, so falling heights mean the sections are drawn top to bottom
			// in this order; y[3] > 0 also proves that none was missing (-1).
			int[] y = new[] { "Rewards to collect", "Available", "Upcoming", "Finished" }.Select(t => Online.Y(game, t)).ToArray();
			Assert.True(y[0] > y[1] && y[1] > y[2] && y[2] > y[3] && y[3] > 0, Dump(game));
			Assert.Equal(3, game.Screen().Count(l => l.StartsWith("Desert Dash @")));
			// Lying between the Finished and Upcoming header heights puts Truck Rally in the
			// Upcoming section; Claim below likewise sits in the rewards section.
			Assert.InRange(Online.Y(game, "Truck Rally"), y[3], y[2]);
			Assert.InRange(Online.Y(game, "Claim"), y[1], y[0]);
			Assert.False(game.Shows("Registered"));
		}
	}

	[Fact]
	public void EventDetailShowsPayoutsAndRegisteringSpendsTheJoinPrice()
	{
		// A new path with no file behind it, so the server starts this account with no
		// registrations.
		string state = Online.NewStateFile();
		using (GameHarness game = Online.Start(null, "--state", state))
		{
			game.Tap("Events");
			game.Tap("Desert Dash");
			Assert.True(game.RunUntil(() => game.Shows("Register"), 5));
			Assert.True(game.Shows("10 players") && Online.Y(game, "Ends in ") > 0, Dump(game));
			// Each rank label shares its row with its payout, so equal heights pair rank 1 with
			// 50, 2-3 with 20 and 4+ with 500.
			Assert.True(Online.Y(game, "1") == Online.Y(game, "50") && Online.Y(game, "2-3") == Online.Y(game, "20") && Online.Y(game, "4+") == Online.Y(game, "500"), Dump(game));

			game.Tap("Register");
			Assert.True(game.RunUntil(() => game.Shows("Not enough bucks"), 5), Dump(game));
			// Escape closes the popup; the server must have recorded no registration.
			Program.Run("key Escape");
			Assert.True(game.RunUntil(() => !game.Shows("Not enough bucks"), 5));
			Assert.Empty(Online.Me(state)["Registrations"].AsObject());

			// With 1000 bucks the registration goes through and leaves 800, so the join price is
			// 200.
			Online.Give(LootItemFactory.LOOT_BUCK, 1000);
			game.Tap("Register");
			Assert.True(game.RunUntil(() => game.Shows("Play"), 5), Dump(game));
			Assert.Equal(800, Amount(LootItemFactory.LOOT_BUCK));
			Assert.True(game.Shows("Ann") && game.Shows("Bob") && game.Shows("Cid"));
			// The event id comes from the remote state and keys the registration in the server's
			// file.
			string eventId = Online.Remote.GameModeEvents.GetWithModeID("desertDash").EventID;
			Assert.NotNull(Online.Me(state)["Registrations"][eventId]);
			game.Tap("Events");
			// The listing now marks the event Registered and no longer has an Available section.
			Assert.True(game.RunUntil(() => game.Shows("Registered") && !game.Shows("Available"), 5), Dump(game));
		}
	}

	[Fact]
	public void NotifyForAnUpcomingEventIsKept()
	{
		using (GameHarness game = Online.Start(null))
		{
			game.Tap("Events");
			game.Tap("Truck Rally");
			Assert.True(game.RunUntil(() => game.Shows("Notify me"), 5), Dump(game));
			// The trailing space makes Y match by prefix, so any countdown text that starts with
			// "23h " counts.
			Assert.True(Online.Y(game, "23h ") > 0 && game.Shows("1-3"), Dump(game));
			game.Tap("Notify me");
			Assert.True(game.Shows("You will be notified"));
			// The choice is kept in the local profile, and reopening the page shows it again.
			Assert.True(AutoSingleton<GameStateLocalManager>.Instance.State.Profile.WillNotifyForEventID("truckRally-1"));
			game.Tap("Events");
			game.Tap("Truck Rally");
			Assert.True(game.RunUntil(() => game.Shows("You will be notified"), 5), Dump(game));
		}
	}

	[Fact]
	public void PlayingAnEventPutsTheScoreOnTheGroupBoardAndItsEndTheRewardToCollect()
	{
		string state = Online.NewStateFile();
		// This seed is expected to end the event during the test, which waits up to 60 seconds for
		// a reward to collect.
		using (GameHarness game = Online.Start(null, "--state", state, "--seed", Online.Data("events-end-seed.json")))
		{
			// Exactly the 200-buck join price.
			Online.Give(LootItemFactory.LOOT_BUCK, 200);
			game.Tap("Events");
			game.Tap("Desert Dash");
			game.Tap("Register");
			Assert.True(game.RunUntil(() => game.Shows("Play"), 5), Dump(game));
			game.Tap("Play");
			Online.PlayRandomCar(game);
			// Fetched before the run ends, for its EventID and Seed.
			GameModeEvent gme = Online.Remote.GameModeEvents.GetWithModeID("desertDash");
			int distance = Online.CrashAndEndRun(game);
			Assert.True(game.RunUntil(() => game.Shows("You"), 5), Dump(game));
			// The "You" row on the group board shows the run's distance in metres.
			Assert.Equal(Online.Y(game, "You"), Online.Y(game, distance + " m"));
			JsonNode run = Online.Me(state)["Registrations"][gme.EventID]["GameRunInfo"];
			Assert.Equal(distance, (int)run["Score"]);
			Assert.Equal(gme.Seed, (int)run["Seed"]);

			// The end-of-run Events button opens the event's page, which goes back to the Events tab at the end.
			RaceTests.TapSettled(game, "Events");
			Assert.True(game.RunUntil(() => game.Shows("Play") && Online.Y(game, "Ends in ") > 0, 10), Dump(game));
			// Bucks are read before the event ends, so the claim must add exactly 500 on top of
			// them.
			int bucks = Amount(LootItemFactory.LOOT_BUCK);
			Assert.True(game.RunUntil(() => game.Shows("Rewards to collect"), 60), Dump(game));
			game.Tap("Claim");
			Assert.True(game.RunUntil(() => game.Shows("Event reward"), 5), Dump(game));
			game.Step(0.3f);
			Assert.Equal(bucks + 500, Amount(LootItemFactory.LOOT_BUCK));
		}
	}

	[Fact]
	public void ClaimingAPendingRewardRedeemsItOnce()
	{
		string state = Online.Copy("events-state.json");
		using (GameHarness game = Online.Start("events-device", "--state", state))
		{
			game.Tap("Events");
			Assert.True(game.RunUntil(() => game.Shows("Claim"), 5), Dump(game));
			game.Tap("Claim");
			Assert.True(game.RunUntil(() => game.Shows("Event reward"), 5), Dump(game));
			game.Step(0.3f);
			// The reward is 50 gold; the board then ranks You above Ann, Bob and Cid, with 2000 m
			// on the You row.
			Assert.Equal(50, Amount(LootItemFactory.LOOT_GOLD));
			int[] ranks = new[] { "You", "Ann", "Bob", "Cid" }.Select(n => Online.Y(game, n)).ToArray();
			Assert.True(ranks[0] > ranks[1] && ranks[1] > ranks[2] && ranks[2] > ranks[3] && ranks[0] == Online.Y(game, "2000 m"), Dump(game));
			// The server marks the registration consumed at the first claim.
			Assert.True((bool)Online.Me(state)["Registrations"]["desertDash-0"]["Consumed"]);

			// A second tap closes the reward; afterwards only the Finished section stays.
			game.Tap("Claim");
			Assert.True(game.RunUntil(() => !game.Shows("Event reward") && !game.Shows("Rewards to collect") && game.Shows("Finished"), 5), Dump(game));
			// After a reboot no Claim is offered and the gold is still 50, so the reward was
			// granted once.
			App.Reboot();
			game.Step(1f);
			Assert.True(game.RunUntil(() => MenuContainer.IsInstantiated(), 30));
			game.Tap("Events");
			Assert.True(game.RunUntil(() => game.Shows("Finished"), 5));
			Assert.False(game.Shows("Claim"));
			Assert.Equal(50, Amount(LootItemFactory.LOOT_GOLD));
		}
	}

	[Fact]
	public void AnUpcomingEventOpensAtItsStartToTheCarsItAllows()
	{
		using (GameHarness game = Online.Start(null, "--seed", Online.Data("events-seed.json")))
		{
			PlayerProfile profile = AutoSingleton<GameStateLocalManager>.Instance.State.Profile;
			// Adds a car from config D1; the run started later is expected to be in a truck body.
			profile.ExecuteTxn(() => AutoSingleton<CarManager>.Instance.AddCar(CarProfileFactory.CreateBasedOnConfigIDs("D1")));
			// The 5 gold is spent entirely on registration, leaving 0.
			Online.Give(LootItemFactory.LOOT_GOLD, 5);
			game.Tap("Events");
			Assert.True(game.RunUntil(() => game.Shows("Upcoming"), 5), Dump(game));
			Assert.False(game.Shows("Available"));
			// The event leaves Upcoming and shows under Available within 15 seconds, its start
			// falling during the test.
			Assert.True(game.RunUntil(() => game.Shows("Available"), 15), Dump(game));
			Assert.False(game.Shows("Upcoming"));
			Assert.True(Online.Y(game, "Ends in ") > 0);

			game.Tap("Truck Rally");
			game.Tap("Register");
			Assert.True(game.RunUntil(() => game.Shows("Play"), 5), Dump(game));
			Assert.Equal(0, Amount(LootItemFactory.LOOT_GOLD));
			game.Tap("Play");
			Online.PlayRandomCar(game);
			Assert.Equal(BodyCategory.truck, RoadTripGameManager.Instance.CarProfile.GetBodyConfig().Category);
		}
	}

	[Fact]
	public void LeaderboardPagesRankFriendsOpenTheirGaragesAndGooglePlay()
	{
		using (GameHarness game = Online.Start(null))
		{
			// Set before logging in, so the ranking request carries Ann as the only friend.
			FB.FriendIds = new[] { "fb-ann" };
			game.Tap("Ranking");
			game.Tap("Log in to race your friends");
			Assert.True(game.RunUntil(() => game.Shows("Ann"), 5), Dump(game));
			int garageValue = AutoSingleton<CarManager>.Instance.GetGarageSellValue().Amount;
			// Ann's row shows 12000 and the You row shows this garage's sell value.
			Assert.True(Online.Y(game, "Ann") == Online.Y(game, "12000") && Online.Y(game, "You") == Online.Y(game, garageValue.ToString()), Dump(game));
			Assert.True(Online.Y(game, "Ann") > Online.Y(game, "You"));
			game.Tap("[iconGooglePlay]");
			Assert.Equal("googlePlay.garageValue", PlayGameServices.LastShownLeaderboard);
			Online.TapOnRow(game, "Ann", "Garage");
			Assert.True(game.RunUntil(() => game.Shows("ANN'S GARAGE"), 5), Dump(game));

			game.Tap("Museum");
			game.Tap("Ranking");
			Assert.True(game.RunUntil(() => game.Shows("Friends' museums"), 5), Dump(game));
			// The museum board pairs Ann with 9 and lists no You row.
			Assert.True(Online.Y(game, "Ann") == Online.Y(game, "9"), Dump(game));
			Assert.False(game.Shows("You"));
			game.Tap("[iconGooglePlay]");
			Assert.Equal("googlePlay.showroomNbCars", PlayGameServices.LastShownLeaderboard);

			LeaderboardsManager boards = AutoSingleton<LeaderboardsManager>.Instance;
			string me = AutoSingleton<BackendSessionManager>.Instance.LatestSessionIdentity.GetValnevexId();
			// The same two entries come back in opposite order depending on the last argument.
			Assert.Equal(new[] { "friend-ann", me }, boards.GetScores(LeaderboardsManager.GLOBAL_MODE_ID, "garageValue", true).Select(s => s.PlayerId));
			Assert.Equal(new[] { me, "friend-ann" }, boards.GetScores(LeaderboardsManager.GLOBAL_MODE_ID, "garageValue", false).Select(s => s.PlayerId));
		}
	}
}

/// <summary>
/// What the online tests share: a boot to the menu on a device of their choice, the server's saved
/// state, screen rows and the player's loot.
/// </summary>
internal static class Online
{
	/// <summary>
	/// One folder for every state file the online tests make.
	/// </summary>
	private static readonly string Temp = Path.Combine(Path.GetTempPath(), "online-tests");

	/// <summary>
	/// Runs once per test process, before Online is first used, and empties the folder of files
	/// left by an earlier run.
	/// </summary>
	static Online()
	{
		if (Directory.Exists(Temp))
		{
			Directory.Delete(Temp, true);
		}
		Directory.CreateDirectory(Temp);
	}

	public static GameStateRemote Remote
	{
		get { return AutoSingleton<GameStateRemoteSyncManager>.Instance.State; }
	}

	/// <summary>
	/// The device id goes into preferences before the boot so the session is made for it; if the
	/// boot fails, the harness is disposed so its server process stops, and the exception is
	/// rethrown.
	/// </summary>
	public static GameHarness Start(string device, params string[] serverArgs)
	{
		GameHarness game = new GameHarness(serverArgs);
		try
		{
			if (device != null)
			{
				PlayerPrefs.SetString("BackendDeviceId", device);
			}
			game.BootToMenu();
			return game;
		}
		catch
		{
			game.Dispose();
			throw;
		}
	}

	public static string Data(string name)
	{
		return Path.Combine(GameHarness.Root, "tests", "Game.Tests", "Data", name);
	}

	public static string NewStateFile()
	{
		// Only a fresh path; the file exists once the server or Copy writes it.
		return Path.Combine(Temp, Guid.NewGuid().ToString("N") + ".json");
	}

	/// <summary>A copy of a state file of Data/, which the server then rewrites.</summary>
	public static string Copy(string name)
	{
		string path = NewStateFile();
		// The Guid-based name keeps File.Copy from meeting an existing destination.
		File.Copy(Data(name), path);
		return path;
	}

	/// <summary>The server's saved state (it rewrites the file after each change).</summary>
	public static JsonObject State(string path)
	{
		// The server rewrites the file, so a read can fail mid-write; up to 20 failures are
		// retried 50 ms apart (about one second), and the 21st exception escapes because the
		// filter is false at i = 20.
		for (int i = 0; ; i++)
		{
			try
			{
				return JsonNode.Parse(File.ReadAllText(path)).AsObject();
			}
			catch (Exception) when (i < 20)
			{
				Thread.Sleep(50);
			}
		}
	}

	/// <summary>The session player's record in the server's saved state.</summary>
	public static JsonNode Me(string path)
	{
		// Keyed by the current session's account id under Players.
		return State(path)["Players"][AutoSingleton<BackendSessionManager>.Instance.LatestSessionIdentity.GetValnevexId()];
	}

	public static void Give(string lootId, int amount)
	{
		PlayerProfile profile = AutoSingleton<GameStateLocalManager>.Instance.State.Profile;
		profile.ExecuteTxn(() => profile.LootInventory.Add(new LootItemAmount(lootId, amount)));
	}

	/// <summary>Screen height of the first text that is the label or starts it (label ending in a space); -1 when none.</summary>
	public static int Y(GameHarness game, string label)
	{
		// A label ending in a space matches by prefix: "Ends in " matches the row "Ends in 3h @
		// (120,700)" and gives 700. Other labels must equal the whole text.
		Match m = Rows(game).FirstOrDefault(r => r.Groups[1].Value == label || (label.EndsWith(" ") && r.Groups[1].Value.StartsWith(label)));
		return m == null ? -1 : int.Parse(m.Groups[3].Value);
	}

	/// <summary>Taps the text shown on the same row as the row's label.</summary>
	public static void TapOnRow(GameHarness game, string row, string text)
	{
		// Recomputes the row's height for each candidate; First throws when the text has no match
		// on that row.
		Match m = Rows(game).First(r => r.Groups[1].Value == text && int.Parse(r.Groups[3].Value) == Y(game, row));
		Program.Run("tap " + m.Groups[2].Value + " " + m.Groups[3].Value);
		game.Step(0.2f);
	}

	/// <summary>Taps Random on a garage page and waits for the run to start.</summary>
	public static void PlayRandomCar(GameHarness game)
	{
		game.Tap("Random");
		Assert.True(game.RunUntil(() => RoadTripGameManager.IsCreated() && game.Shows("0m"), 20), Dump(game));
	}

	/// <summary>Holds the finger down until the car crashes.</summary>
	public static RoadTripGameManager Crash()
	{
		RoadTripGameManager run = RoadTripGameManager.Instance;
		// The centre of the 640 by 960 screen that GameHarness sets up.
		Host.TouchDown(320, 480);
		Assert.True(Host.RunUntil(run.CarController.IsCrashed, 60, false));
		Host.TouchUp(320, 480);
		return run;
	}

	/// <summary>Crashes, then opens what the bonus game won, up to the end of run; the run's distance.</summary>
	public static int CrashAndEndRun(GameHarness game)
	{
		RoadTripGameManager run = Crash();
		// Limited by 40 seconds of real time measured by Stopwatch, not game time; each 0.3-second
		// step taps a crate icon if one is shown, else Next, until the end-of-run menu is on top.
		for (Stopwatch clock = Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < 40 && !(MetroMenuStack.Instance.Peek() is MenuEndRun);)
		{
			game.Step(0.3f);
			string crate = game.Screen().FirstOrDefault(l => l.StartsWith("[crate"));
			if (crate != null || game.Shows("Next"))
			{
				// Takes the text before " @", so for a line such as "[crate1] @ (200,300)" the tap
				// is on "[crate1]".
				game.Tap(crate != null ? crate.Substring(0, crate.IndexOf(" @")) : "Next");
			}
		}
		Assert.True(MetroMenuStack.Instance.Peek() is MenuEndRun, Dump(game));
		// Reads the distance from the run captured at the crash.
		return run.GameStats.Distance;
	}

	private static IEnumerable<Match> Rows(GameHarness game)
	{
		// For "Claim @ (412,-30)" the groups are "Claim", "412" and "-30"; the greedy text group
		// with the anchored tail still works if a text holds " @ ", and lines in other forms are
		// dropped.
		return game.Screen().Select(l => Regex.Match(l, @"^(.*) @ \((-?\d+),(-?\d+)\)$")).Where(m => m.Success);
	}
}

using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using static GameHarness;

/// <summary>
/// The boot: the loading flow from the start, the save on the device and the server, pause and resume, and the
/// server's failures (unreachable, unknown session) and several identities on one device.
/// </summary>
public class BootTests
{
	/// <summary>
	/// Goes through Profile.ExecuteTxn rather than touching the inventory directly; the save test
	/// reads the amount back from the saved preference right after this call.
	/// </summary>
	private static void AddGold(int amount)
	{
		Profile.ExecuteTxn(() => Profile.LootInventory.Add(new LootItemAmount(LootItemFactory.LOOT_GOLD, amount)));
	}

	/// <summary>The gold of the local state the server holds for the session's account, through the game's client.</summary>
	private static long ServerGold(GameHarness game)
	{
		Hashtable state = null;
		bool done = false;
		// The API is callback-based: done flips on success or on error, so RunUntil stops either
		// way, and the assertion then fails if the error path ran (state stays null) or 10 seconds
		// passed.
		BackendLocalGameStateApiClient.Get(h => { state = h; done = true; }, e => done = true);
		Assert.True(game.RunUntil(() => done, 10) && state != null, "no local state from the server");
		Hashtable profile = state["PlayerProfile"] as Hashtable;
		// Gives -1 when the state has no PlayerProfile, which keeps a polling comparison false;
		// otherwise it walks LootInventory and FixedInventory down to the gold entry, and a
		// missing table there throws an invalid cast or null reference instead.
		return profile == null ? -1 : Convert.ToInt64(((Hashtable)((Hashtable)profile["LootInventory"])["FixedInventory"])[LootItemFactory.LOOT_GOLD]);
	}

	/// <summary>Waits until a menu other than the one given is up.</summary>
	private static void AssertNewMenu(GameHarness game, MenuContainer old, string what)
	{
		// Requiring an instance other than old means the menu was built again after the resume or
		// reboot; the Garage text shows its content has loaded.
		Assert.True(game.RunUntil(() => MenuContainer.IsInstantiated() && MenuContainer.Instance != old && game.Shows("Garage"), 60), what + ":\n" + Dump(game));
	}

	[Fact]
	public void FirstStartRunsEveryStateAndShowsTheTutorial()
	{
		using (GameHarness game = new GameHarness())
		{
			game.Boot();
			// Either a started run or the tutorial menu on top of the stack counts as the end of a
			// first boot.
			Assert.True(game.RunUntil(() => RoadTripGameManager.IsCreated() || MetroMenuStack.Instance.Peek() is MenuTutorial, 60), "no tutorial:\n" + Dump(game));
			string id = AutoSingleton<BackendSessionManager>.Instance.LatestSessionIdentity.GetValnevexId();
			Assert.False(string.IsNullOrEmpty(id));
			Assert.True(AutoSingleton<BackendSessionManager>.Instance.IsSessionValid());
			// The device keeps the session's account id in its preferences, so a later boot can
			// find the same account.
			Assert.Equal(id, Preference.GetString(GameStateLocalManager.PREFERENCE_VALNEVEX_ID, null));
			// A fresh account is expected to start with 25 garage slots.
			Assert.Equal(25, Profile.LootInventory.GetAmount(LootItemFactory.LOOT_GARAGE_SLOT));
			GameStateRemote remote = AutoSingleton<GameStateRemoteSyncManager>.Instance.State;
			Assert.True(remote.Mailbox.Messages.ContainsKey("welcome") && remote.GameModeEvents.GameModeEvent.ContainsKey("tutorial"));
			Assert.True(IAPManager.IsCreated() && AutoSingleton<MissionsManager>.IsCreated() && AutoSingleton<PRTAnalyticsLogging>.IsCreated());
		}
	}

	[Fact]
	public void TheStateIsSavedOnTheDeviceAndTheServerAndASecondStartRestoresIt()
	{
		using (GameHarness game = new GameHarness())
		{
			game.BootToMenu();
			AddGold(321);
			// Right after the transaction the gold is already in the saved local state, before any
			// pause or quit.
			Assert.Equal(321, GameStateLocalManager.LoadGameStateLocalFromPreference().Profile.LootInventory.GetAmount(LootItemFactory.LOOT_GOLD));

			// The player leaves the game (the phone pauses it, then ends it) and starts it again.
			Host.Pause(true);
			Host.Quit();
			// Init is given the same DataPath, so the second boot reads the preferences and files
			// the first one wrote.
			Host.Reset();
			Host.Init(Path.Combine(GameHarness.Root, "001_ChartboostSDK", "Resources"), game.DataPath, 640, 960);
			game.Boot();
			Assert.True(game.RunUntil(() => MenuContainer.IsInstantiated() && game.Shows("321"), 60), "not restored:\n" + Dump(game));
			// Polled, since the server's copy may arrive after the menu is up; ServerGold asserts
			// inside itself if the server gives no state.
			Assert.True(game.RunUntil(() => ServerGold(game) == 321, 10), "not on the server");
		}
	}

	[Fact]
	public void PauseUploadsThePendingSaveAndResumeComesBackToTheMenu()
	{
		using (GameHarness game = new GameHarness())
		{
			game.BootToMenu();
			AddGold(55);
			// The server does not yet hold the 55, so the pause below is what has to upload it.
			Assert.NotEqual(55, ServerGold(game));
			MenuContainer menu = MenuContainer.Instance;
			Program.Run("pause");
			Assert.True(game.RunUntil(() => ServerGold(game) == 55, 10), "the pause did not upload");
			Program.Run("resume");
			AssertNewMenu(game, menu, "no menu after the resume");
			Assert.Equal(55, Profile.LootInventory.GetAmount(LootItemFactory.LOOT_GOLD));
		}
	}

	/// <summary>The alert's wording tells a device without internet from a server that does not answer.</summary>
	[Theory]
	[InlineData(NetworkReachability.ReachableViaLocalAreaNetwork, "Connection error")]
	[InlineData(NetworkReachability.NotReachable, "No connection")]
	public void WithTheServerDownTheBootShowsTheConnectionAlertAndItsRetryFinishesTheBoot(NetworkReachability reachability, string title)
	{
		using (GameHarness game = new GameHarness())
		{
			game.RestartServer(false);
			// The reachability picks which alert title the theory expects, per its InlineData
			// rows.
			Application.internetReachability = reachability;
			game.Boot();
			Assert.True(game.RunUntil(() => NativeAlert.Current != null, 30), "no alert:\n" + Dump(game));
			Assert.Equal(title, NativeAlert.Current.Title);
			Assert.False(RoadTripGameManager.IsCreated() || MetroMenuStack.Instance.Peek() is MenuTutorial);

			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			// Restarting with true reuses the old port from GAME_SERVER_URL, so the URL the game
			// already holds reaches the new process when OK retries.
			game.RestartServer(true);
			game.Tap("OK");
			Assert.True(game.RunUntil(() => AutoSingleton<BackendSessionManager>.Instance.IsSessionValid() && (RoadTripGameManager.IsCreated() || MetroMenuStack.Instance.Peek() is MenuTutorial), 60), "no boot after the retry:\n" + Dump(game));
			Assert.Null(NativeAlert.Current);

			// Each alert's OK runs its own error callback once.
			int[] calls = new int[2];
			for (int i = 0; i < 2; i++)
			{
				// Copies the loop variable, since a lambda capturing i would see it after the loop
				// at 2 and index past the two-element array.
				int alert = i;
				ConnectionErrorHandler.ShowAlertOnNoInternet(() => calls[alert]++);
				game.Tap("OK");
			}
			Assert.Equal(new[] { 1, 1 }, calls);
		}
	}

	[Fact]
	public void AnOutdatedVersionStopsTheBootAtTheUpdateAlert()
	{
		// A unique temp name per run; the copy differs from the seed only in MinVersion, set to
		// 99.0 so the game's version falls below it.
		string seed = Path.Combine(Path.GetTempPath(), "boot-seed-" + Guid.NewGuid().ToString("N") + ".json");
		JsonObject data = JsonNode.Parse(File.ReadAllText(Path.Combine(GameHarness.Root, "stubs", "GameServer", "seed.json"))).AsObject();
		data["MinVersion"] = "99.0";
		File.WriteAllText(seed, data.ToJsonString());
		try
		{
			using (GameHarness game = new GameHarness("--seed", seed))
			{
				game.Boot();
				Assert.True(game.RunUntil(() => NativeAlert.Current != null, 30), "no alert:\n" + Dump(game));
				Assert.Equal("Update required", NativeAlert.Current.Title);
				game.Tap("OK");
				// Gives the boot two seconds after OK to carry on; the session must still be
				// invalid and no game or tutorial must have started.
				game.Step(2f);
				Assert.False(AutoSingleton<BackendSessionManager>.Instance.IsSessionValid());
				Assert.False(RoadTripGameManager.IsCreated() || MetroMenuStack.Instance.Peek() is MenuTutorial);
			}
		}
		finally
		{
			File.Delete(seed);
		}
	}

	[Fact]
	public void AnUnknownSessionShowsTheAlertAndOkRebootsIntoANewSessionThatStillResumes()
	{
		// Only a path; the server given --state writes to it, and the restarted server reads the
		// same file.
		string state = Path.Combine(Path.GetTempPath(), "boot-state-" + Guid.NewGuid().ToString("N") + ".json");
		try
		{
			using (GameHarness game = new GameHarness("--state", state))
			{
				game.BootToMenu();
				string token = AutoSingleton<BackendSessionManager>.Instance.Token;
				string id = AutoSingleton<BackendSessionManager>.Instance.LatestSessionIdentity.GetValnevexId();
				// The server comes back with the same state file, yet the test expects it not to
				// know the old token, so the pause's upload below meets an unknown session.
				game.RestartServer(true, "--state", state);
				AddGold(7);
				Program.Run("pause");
				Assert.True(game.RunUntil(() => NativeAlert.Current != null, 10), "no alert:\n" + Dump(game));
				Assert.Equal("txt_backendInvalidSessionTitle".Localize(), NativeAlert.Current.Title);
				Program.Run("resume");
				// Taken after the resume, so AssertNewMenu only passes for the menu built by the
				// reboot that OK starts.
				MenuContainer menu = MenuContainer.Instance;
				game.Tap("OK");
				AssertNewMenu(game, menu, "no menu after the reboot");
				Assert.NotEqual(token, AutoSingleton<BackendSessionManager>.Instance.Token);
				Assert.Equal(id, AutoSingleton<BackendSessionManager>.Instance.LatestSessionIdentity.GetValnevexId());
				// The new session has a new token but the same account id, and the gold added
				// before the failed upload survives the reboot.
				Assert.Equal(7, Profile.LootInventory.GetAmount(LootItemFactory.LOOT_GOLD));

				menu = MenuContainer.Instance;
				// A second pause and resume proves that the new session handles them as the first
				// boot's session did.
				Program.Run("pause");
				Program.Run("resume");
				AssertNewMenu(game, menu, "no resume after the reboot");
			}
		}
		finally
		{
			File.Delete(state);
		}
	}

	/// <summary>Picking the cloud save loads it; linking it instead keeps this device's account, with its saved state; the next start asks no more.</summary>
	[Theory]
	[InlineData("Select", "shared-cloud", 4200, 40, "Level 9")]
	[InlineData("Link accounts", "shared-local", 300, 5, "Level 3")]
	public void SeveralIdentitiesShowThePopupAndTheChosenAccountsStateLoads(string button, string id, int xp, int gold, string level)
	{
		using (GameHarness game = new GameHarness())
		{
			// The test expects the server to know this device id under more than one account,
			// which brings up the Cloud save popup.
			PlayerPrefs.SetString(BackendSessionManager.PREFERENCE_DEVICE_ID, "shared-device");
			game.Boot();
			Assert.True(game.RunUntil(() => game.Shows("Cloud save"), 30), "no identities popup:\n" + Dump(game));
			game.Step(0.5f);
			string line = game.Screen().Last(l => l.StartsWith(button + " @"));
			// Turns a row such as "Select @ (320,410)" into "tap 320 410"; Last picks the final
			// matching row of the screen list.
			Program.Run("tap " + line.Substring(line.IndexOf('(') + 1).TrimEnd(')').Replace(',', ' '));
			game.Step(0.2f);
			// Confirms the choice in the question that follows the button.
			game.Tap("Yes");
			Assert.True(game.RunUntil(() => MenuContainer.IsInstantiated() && game.Shows(level), 30), "no menu:\n" + Dump(game));
			Assert.Equal(xp, Profile.XP.Value);
			Assert.Equal(gold, Profile.LootInventory.GetAmount(LootItemFactory.LOOT_GOLD));
			Assert.Equal(id, Preference.GetString(GameStateLocalManager.PREFERENCE_VALNEVEX_ID, null));
			// Restart keeps DataPath, so the chosen account id stays in preferences and the second
			// boot is expected to skip the popup.
			Restart(game);
			Assert.True(game.RunUntil(() => MenuContainer.IsInstantiated() && game.Shows(level), 30), "no menu:\n" + Dump(game));
			Assert.False(game.Shows("Cloud save"), Dump(game));
		}
	}
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the Player does (server stand-in on a loopback port, the Boot scene, the frame loop)
/// and drives it; one at a time, since the game's singletons are static.
/// </summary>
public sealed class GameHarness : IDisposable
{
	public static readonly string Root = Program.FindRoot();
	public readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
	public Process Server;

	public GameHarness(params string[] serverArgs)
	{
		Host.Reset();
		FB.Logout();
		FB.FriendIds = new string[0];
		PlatformSignIn.GameCenter.Logout();
		PlatformSignIn.GooglePlay.Logout();
		AppStore.TestPaidPurchases = false;
		if (NativeAlert.Current != null)
		{
			NativeAlert.Cancel();
		}
		while (ActivityWheel.IsVisible)
		{
			ActivityWheel.Hide();
		}
		Host.LogToConsole = false;
		Host.Init(Path.Combine(Root, "001_ChartboostSDK", "Resources"), DataPath, 640, 960);
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
		Server = Program.StartServer(Root, serverArgs);
	}

	public void Boot()
	{
		Host.LoadScene("Boot");
	}

	/// <summary>Boots, leaves every tutorial complete with the first car in the garage, and reboots into the menu.</summary>
	public void BootToMenu()
	{
		Boot();
		Assert.True(RunUntil(() => AutoSingleton<TutorialManager>.IsCreated() || MenuContainer.IsInstantiated(), 60), "boot did not reach game init");
		PlayerProfile profile = AutoSingleton<GameStateLocalManager>.Instance.State.Profile;
		if (profile.CarInventory.Count == 0)
		{
			GameOpExecutor.Init(null);
		}
		profile.ExecuteTxn(() =>
		{
			foreach (string key in profile.TutorialStates.Keys.ToList())
			{
				profile.TutorialStates[key].Value = TutorialManager.TutorialState.complete.ToString();
			}
		});
		App.Reboot();
		Step(1f);
		Assert.True(RunUntil(() => MenuContainer.IsInstantiated(), 60), "menu not shown:\n" + string.Join("\n", Host.ListScreen()));
	}

	public bool RunUntil(Func<bool> condition, float seconds)
	{
		return Host.RunUntil(condition, seconds, true);
	}

	public void Step(float seconds)
	{
		Host.RunFor(seconds, true);
	}

	public List<string> Screen()
	{
		return Host.ListScreen();
	}

	public bool Shows(string text)
	{
		return Screen().Any(l => l.StartsWith(text + " @", StringComparison.OrdinalIgnoreCase));
	}

	/// <summary>Taps where the text is shown, as the Player's `tap TEXT` does.</summary>
	public void Tap(string text)
	{
		Assert.True(NativeAlert.Current != null || Shows(text) || Screen().Any(l => l.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0), "not on screen: " + text + "\n" + string.Join("\n", Screen()));
		Program.Run("tap " + text);
		Step(0.2f);
	}

	/// <summary>Stops the game server stand-in and, unless told not to, starts it again on the same port.</summary>
	public void RestartServer(bool start, params string[] serverArgs)
	{
		string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
		Program.Stop(Server);
		Server.WaitForExit();
		if (start)
		{
			Server = Program.StartServer(Root, serverArgs.Concat(new[] { "--port", new Uri(url).Port.ToString() }).ToArray());
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
		}
	}

	public static PlayerProfile Profile
	{
		get { return AutoSingleton<GameStateLocalManager>.Instance.State.Profile; }
	}

	public static int Amount(string lootId)
	{
		return Profile.LootInventory.GetAmount(lootId);
	}

	/// <summary>The screen's lines and the device alert's title, for a failed assertion's message.</summary>
	public static string Dump(GameHarness game)
	{
		return string.Join("\n", game.Screen()) + (NativeAlert.Current != null ? "\nalert: " + NativeAlert.Current.Title : string.Empty);
	}

	/// <summary>Taps the car's button in the current menu's car grid.</summary>
	public static void TapCar(GameHarness game, CarProfile car)
	{
		WidgetButtonCar button = MenuContainer.Instance.GetCurrentContent().GetComponentsInChildren<WidgetCarInventory>().Select(i => i.GetButtonCar(car)).FirstOrDefault(b => b != null && b.gameObject.activeInHierarchy);
		Assert.True(button != null, "car not in the garage:\n" + Dump(game));
		Vector3 p = PrefabSingleton<CameraGUI>.Instance.Camera.WorldToScreenPoint(button.transform.position);
		Program.Run("tap " + Mathf.RoundToInt(p.x) + " " + Mathf.RoundToInt(p.y));
		game.Step(0.3f);
	}

	/// <summary>The player leaves the game and starts it again on the same device.</summary>
	public static void Restart(GameHarness game)
	{
		Host.Quit();
		Host.Reset();
		Host.Init(Path.Combine(Root, "001_ChartboostSDK", "Resources"), game.DataPath, 640, 960);
		game.Boot();
	}

	/// <summary>Resources as the Player sets them, a fresh device folder, and the databases through DatabaseManager; the folder.</summary>
	public static string LoadData()
	{
		string path = Path.Combine(Path.GetTempPath(), "game-model-" + Guid.NewGuid().ToString("N"));
		Host.Reset();
		Host.LogToConsole = false;
		Host.Init(Path.Combine(Root, "001_ChartboostSDK", "Resources"), path, 640, 960);
		AutoSingleton<DatabaseManager>.Instance.Initialize();
		return path;
	}

	public static CarProfile Car(string body, int level, params string[] addOns)
	{
		return CarProfileFactory.CreateBasedOnConfigIDs(body, addOns.ToList(), level, Color.red, Color.white, false);
	}

	public void Dispose()
	{
		Host.Reset();
		Program.Stop(Server);
		try
		{
			Directory.Delete(DataPath, true);
		}
		catch (IOException)
		{
		}
	}
}

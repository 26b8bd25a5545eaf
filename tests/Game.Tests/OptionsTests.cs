/*
 * Drives the Options menu screens through the harness by tapping labels and reading screen lines,
 * then checks settings, persistence, URLs and popups. The static properties read the live
 * singletons: game state, persisted settings, the top menu page, the current menu content and the
 * session's public id. TapNth picks one of several same-text buttons by its order down the screen.
 * OpenedUrls captures what the URL opener prints to the console. The tests cover the sound and
 * music toggles across a restart, the support and rate links, credits, settings and language, the
 * cloud account card, mission toasts and the rate prompt.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameHarness;

public class OptionsTests
{
	#region Helpers

	static GameStateLocal State { get { return AutoSingleton<GameStateLocalManager>.Instance.State; } }
	static PersistenceManager Settings { get { return AutoSingleton<PersistenceManager>.Instance; } }
	static MetroMenuPage Top { get { return AutoSingleton<MetroMenuStack>.Instance.Peek(); } }
	static MenuContent Content { get { return MenuContainer.Instance.GetCurrentContent(); } }
	static string PublicId { get { return AutoSingleton<BackendSessionManager>.Instance.LatestSessionIdentity.GetPublicId(); } }

	/// <summary>Taps the nth line (from the top) that starts with the text, e.g. the second toggle's ON.</summary>
	static void TapNth(GameHarness game, string text, int n)
	{
		// Screen lines have the form "text @ ... (x,y)". A line is matched by the text plus " @",
		// and n picks among the matches counting from 0.
		string line = game.Screen().Where(l => l.StartsWith(text + " @")).ElementAtOrDefault(n);
		Assert.True(line != null, "no " + text + ":\n" + Dump(game));
		// Takes the text after the last '(' and drops the closing ')', leaving "x,y". That becomes
		// "tap x y" for the program's command runner.
		string xy = line.Substring(line.LastIndexOf('(') + 1).TrimEnd(')');
		Program.Run("tap " + xy.Replace(',', ' '));
		// Steps the game 0.3 s so the tap's effect shows on screen before the caller checks it.
		game.Step(0.3f);
	}

	/// <summary>What Application.OpenURL printed while the action ran.</summary>
	static string OpenedUrls(Action action)
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try
		{
			action();
		}
		finally
		{
			// Console output is restored in finally, so an action that throws does not leave later
			// output captured.
			Console.SetOut(console);
		}
		return output.ToString();
	}

	static void OpenOptions(GameHarness game)
	{
		game.BootToMenu();
		game.Tap("Options");
		Assert.True(game.RunUntil(() => Content is MenuOptions, 3));
	}

	#endregion

	#region Jobs

	[Fact]
	public void SoundAndMusicTogglesSetTheVolumesAndStaySavedAfterARestart()
	{
		using (GameHarness game = new GameHarness())
		{
			OpenOptions(game);
			AudioSource sounds = PrefabSingleton<GameSoundManager>.Instance.GetComponent<AudioSource>();
			AudioSource music = PrefabSingleton<GameMusicManager>.Instance.GetComponent<AudioSource>();
			Assert.Equal(1f, sounds.volume);
			Assert.Equal(1f, music.volume);
			TapNth(game, "ON", 0);
			Assert.True(game.Shows("OFF") && game.Shows("ON"));
			Assert.Equal(0f, Settings.SoundsVolume);
			Assert.Equal(0f, sounds.volume);
			Assert.Equal(1f, music.volume);
			TapNth(game, "ON", 0);
			Assert.Equal(0f, Settings.MusicVolume);
			Assert.Equal(0f, music.volume);

			Restart(game);
			Assert.True(game.RunUntil(() => MenuContainer.IsInstantiated() && game.Shows("Garage"), 60), Dump(game));
			game.Tap("Options");
			// After the restart both toggles read OFF, so both volumes were saved.
			Assert.Equal(2, game.Screen().Count(l => l.StartsWith("OFF @")));
			Assert.Equal(0f, PrefabSingleton<GameMusicManager>.Instance.GetComponent<AudioSource>().volume);
			// Index 1 is the second OFF, the music toggle.
			TapNth(game, "OFF", 1);
			Assert.Equal(1f, Settings.MusicVolume);
			Assert.Equal(1f, PrefabSingleton<GameMusicManager>.Instance.GetComponent<AudioSource>().volume);
		}
	}

	[Fact]
	public void OptionsOpenSupportWithThePlayersIdTheRatePageTheCreditsAndShowVersionAndId()
	{
		using (GameHarness game = new GameHarness())
		{
			OpenOptions(game);
			Assert.True(game.Shows("Version: 1.8.2.6") && game.Shows("ID: " + PublicId), Dump(game));

			string support = OpenedUrls(() => game.Tap("Support"));
			// The support link's body carries the player's id and the game version. The checks
			// below expect them percent-encoded, with a CR LF between the two.
			Assert.StartsWith("OpenURL: http://support.valnevex.example?subject=Feedback&body=", support);
			Assert.Contains("ID:%20" + PublicId + "%0D%0AVersion:%201.8.2.6", support);
			// The whole URL after the "OpenURL: " prefix must contain no raw spaces.
			Assert.DoesNotContain(" ", support.Trim().Substring("OpenURL: ".Length));

			Assert.Equal("OpenURL: http://store.valnevex.example/rate", OpenedUrls(() => game.Tap("Rate the game")).Trim());

			game.Tap("[iconCredits]");
			Assert.True(game.RunUntil(() => Content is MenuCredits && game.Shows("Development") && game.Shows("The Valnevex Team"), 3), Dump(game));
			game.Tap("[iconBackArrow]");
			Assert.True(game.RunUntil(() => Content is MenuOptions, 3));
		}
	}

	[Fact]
	public void SettingsTogglesAreSavedAndFrenchReloadsTheMenuInFrenchOnTheOptions()
	{
		using (GameHarness game = new GameHarness())
		{
			OpenOptions(game);
			game.Tap("Settings");
			Assert.True(game.RunUntil(() => Content is MenuSettings && game.Shows("Notifications") && game.Shows("Ghosts"), 3), Dump(game));
			// The same index-0 pattern as the sound toggles: notifications turn off first, then
			// the next first ON is ghosts.
			TapNth(game, "ON", 0);
			Assert.False(Settings.UseNotifications);
			TapNth(game, "ON", 0);
			Assert.False(Settings.GhostEnabled);
			Assert.Equal(2, game.Screen().Count(l => l.StartsWith("OFF @")));

			MenuContainer menu = MenuContainer.Instance;
			// Tapping the current language's label switches to French. The wait requires a new
			// MenuContainer instance, reopened on the options content.
			game.Tap("English");
			Assert.True(game.RunUntil(() => MenuContainer.IsInstantiated() && MenuContainer.Instance != menu && Content is MenuOptions && game.Shows("Réglages"), 10), Dump(game));
			Assert.Equal(Language.french, Settings.Language);
			Assert.True(game.Shows("Sons") && game.Shows("Boutique") && game.Shows("Tutoriels"));
			// The fallback of 1 means a stored 0 can only come from the toggles being written to
			// PlayerPrefs.
			Assert.Equal(0, PlayerPrefs.GetInt("UseNotifications", 1));
			Assert.Equal(0, PlayerPrefs.GetInt("GhostEnabled", 1));
		}
	}

	[Fact]
	public void CloudSettingsShowTheCurrentAccountsCard()
	{
		using (GameHarness game = new GameHarness())
		{
			OpenOptions(game);
			State.ExecuteTxn(() =>
			{
				// 350 XP shows as level 3, and 37 gold is expected on two lines of the screen.
				State.Profile.XP.Value = 350;
				LootInventoryHelper.Add(new LootItemAmount(LootItemFactory.LOOT_GOLD, 37));
			}, "test");
			game.Tap("Settings");
			game.Tap("Cloud settings");
			Assert.True(game.RunUntil(() => Content is MenuCloudSettings && game.Shows("Current account"), 3), Dump(game));
			Assert.True(game.Shows("ID: " + PublicId) && game.Shows("Total XP: 350"), Dump(game));
			Assert.True(game.Shows("Level 3") && game.Screen().Count(l => l.StartsWith("37 @")) == 2, Dump(game));
			// Two "Log in" buttons are expected on the card screen.
			Assert.Equal(2, game.Screen().Count(l => l.StartsWith("Log in @")));
		}
	}

	[Fact]
	public void AMissionToastShowsOverTheMenuAndWaitsForTheEndOfARun()
	{
		using (GameHarness game = new GameHarness())
		{
			game.BootToMenu();
			// Takes the first two missions that are not completed. Because it is a function, it is
			// evaluated afresh each time it is called.
			Func<Mission[]> open = () => AutoSingleton<MissionsManager>.Instance.GetCurrentMissions().Where(m => !m.Completed).Take(2).ToArray();
			Assert.True(game.RunUntil(() => open().Length == 2, 3));
			Mission[] missions = open();
			Func<Mission, bool> toast = m => game.Screen().Any(l => l.StartsWith(m.GetDescription() + " @"));

			missions[0].OnCompleted();
			Assert.True(game.RunUntil(() => toast(missions[0]), 2), Dump(game));
			// The toast shows, then goes away on its own within 5 s.
			Assert.True(game.RunUntil(() => !toast(missions[0]), 5));

			game.Tap("Random");
			Assert.True(game.RunUntil(() => RoadTripGameManager.IsCreated() && Top is MenuHUD, 20), Dump(game));
			CarController car = RoadTripGameManager.Instance.CarController;
			missions[1].OnCompleted();
			// Holding the touch keeps the car driving until it crashes or the toast appears.
			Host.TouchDown(320, 480);
			Assert.True(Host.RunUntil(() => car.IsCrashed() || toast(missions[1]), 60, false));
			Host.TouchUp(320, 480);
			// The loop ended on the crash, not the toast, so the toast is held back during the
			// run.
			Assert.False(toast(missions[1]));
			Assert.True(game.RunUntil(() => toast(missions[1]), 15), Dump(game));
			// The toast appears only once the run is over and the HUD has been replaced.
			Assert.True(RoadTripGameManager.Instance.IsGameOver() && !(Top is MenuHUD));
		}
	}

	[Fact]
	public void TheRatePromptComesEveryFifthRunUntilThePlayerRates()
	{
		using (GameHarness game = new GameHarness())
		{
			game.BootToMenu();
			RateGameManager rate = AutoSingleton<RateGameManager>.Instance;
			// Calls TryRateGame once per simulated run, dismisses any prompt with "No", and counts
			// how many prompts appeared.
			Func<int, int> prompts = runs =>
			{
				int count = 0;
				for (int i = 0; i < runs; i++)
				{
					rate.TryRateGame();
					game.Step(0.1f);
					if (Top is MetroPopupAlert)
					{
						count++;
						game.Tap("No");
					}
				}
				return count;
			};
			// Ten runs give two prompts, one every fifth run.
			Assert.Equal(2, prompts(10));
			// Five more calls reach the next prompt. It is then answered with "Yes" instead of
			// being dismissed.
			for (int i = 0; i < 5; i++)
			{
				rate.TryRateGame();
			}
			Assert.True(game.RunUntil(() => game.Shows("Rate the game"), 2), Dump(game));
			Assert.Equal("OpenURL: http://store.valnevex.example/rate", OpenedUrls(() => game.Tap("Yes")).Trim());
			// After the player rates, ten more runs bring no prompt.
			Assert.Equal(0, prompts(10));
		}
	}

	#endregion
}

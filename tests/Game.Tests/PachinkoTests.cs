/*
 * Tests the pachinko bonus that follows a run, both through the UI and by starting the machine
 * directly. RunAndCrash starts a run from the menu, sets the tokens picked up, and crashes the
 * car. The end of the run then decides whether the board opens. Detectors lists the board's
 * detectors left to right, so their order matches the reward list that Go builds. Go starts the
 * machine with five equally weighted configs and a fixed extra, then returns the rewards in config
 * order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameHarness;

public class PachinkoTests
{
	#region Helpers

	static MetroMenuPage Top { get { return GarageTests.Top; } }

	/// <summary>From the menu: the first car's Play, then the run ends with the tokens picked up.</summary>
	static void RunAndCrash(GameHarness game, int tokens)
	{
		game.Step(0.5f);
		TapCar(game, Profile.CarInventory.First());
		game.Tap("Play");
		Assert.True(game.RunUntil(() => RoadTripGameManager.IsCreated() && Top is MenuHUD, 20));
		RoadTripGameManager run = RoadTripGameManager.Instance;
		// Writes the token count into the run's loot before the crash. The end of the run reads
		// this count.
		run.GameStats.Loot[LootItemFactory.LOOT_TOKEN] = tokens;
		run.CarController.Crash();
	}

	/// <summary>Whether the extra-balls offer shows that price in gold beside it.</summary>
	static bool Offers(GameHarness game, int gold)
	{
		List<string> screen = game.Screen();
		// Finds the row of the "+5 balls" offer. The gold icon and the price must both sit on that
		// same row.
		int y = GarageTests.Y(screen.First(l => l.StartsWith("+5 balls @")));
		return screen.Any(l => l.StartsWith("[lootGold] @") && GarageTests.Y(l) == y) && screen.Any(l => l.StartsWith(gold + " @") && GarageTests.Y(l) == y);
	}

	static List<PachinkoDetector> Detectors()
	{
		return Object.FindObjectsOfType<PachinkoDetector>().OrderBy(d => d.transform.position.x).ToList();
	}

	/// <summary>The bonus game as RoadTripGameManager starts it, with configs whose extra is fixed.</summary>
	static List<Reward> Go(int tokens, int extra, System.Action<List<Reward>> continuation)
	{
		PachinkoManager pachinko = AutoSingleton<PachinkoManager>.Instance;
		pachinko.Setup(PrefabSingleton<CameraGUI>.Instance.Camera);
		List<PachinkoConfig> configs = new List<PachinkoConfig>();
		List<Reward> rewards = new List<Reward>();
		foreach (string id in new[] { "pachinkoBucksSmall", "pachinkoBucksLarge", "pachinkoGas", "pachinkoGold", "pachinkoCrate" })
		{
			// ExtraMin and ExtraMax are equal, so every detector's objective is fixed and can be
			// checked exactly.
			configs.Add(new PachinkoConfig { RewardId = id, Weight = 1, ExtraMin = extra, ExtraMax = extra });
			rewards.Add(RewardFactory.Create(id)[0]);
		}
		pachinko.Go(configs, rewards, continuation, tokens, Vector3.zero);
		return rewards;
	}

	#endregion

	[Fact]
	public void RunWithTokensPlaysTheBoardSellsExtraBallsPaysCompleteDetectorsThenSubmits()
	{
		using (GameHarness game = new GameHarness())
		{
			game.BootToMenu();
			// Three gold pays for the first extra-balls offer (2) but not the second (4).
			GarageTests.Give(LootItemFactory.LOOT_GOLD, 3);
			RunAndCrash(game, 12);
			Assert.True(game.RunUntil(() => Top is MenuPachinko, 10));
			List<PachinkoDetector> detectors = Detectors();
			Assert.Equal(5, detectors.Count);
			// Every detector starts at zero progress.
			Assert.All(detectors, d => Assert.Matches(@"^0/\d+$", d._label.text));

			Assert.True(game.RunUntil(() => game.Shows("+5 balls"), 15));
			Assert.True(Offers(game, 2));
			int detected = detectors.Sum(d => d.Count);
			// All 12 tokens have landed on detectors before the offer appears.
			Assert.Equal(12, detected);
			game.Step(0.5f);
			game.Tap("+5 balls");
			// Buying the first offer spends 2 of the 3 gold and adds 5 balls, making 17.
			Assert.Equal(1, Amount(LootItemFactory.LOOT_GOLD));
			Assert.True(game.RunUntil(() => detectors.Sum(d => d.Count) == 17, 15));
			// The next offer costs 4 gold, more than the 1 left, so the tap below brings up "Not
			// enough gold".
			Assert.True(game.RunUntil(() => game.Shows("+5 balls") && Offers(game, 4), 5));
			game.Step(0.5f);
			game.Tap("+5 balls");
			Assert.True(game.RunUntil(() => Top is PopupMessage && game.Shows("Not enough gold"), 2));
			game.Tap("OK");

			// Detectors that are complete when the balls run out each give one crate on the reward
			// popup.
			int complete = detectors.Count(d => d.IsComplete());
			Assert.True(game.RunUntil(() => Top is PopupReward || Top is MenuEndRun, 10));
			if (complete > 0)
			{
				Assert.Equal(complete, game.Screen().Count(l => l.StartsWith("[crate")));
				// Opens the crates and taps Next, for at most 12 steps, until the end-run menu
				// appears.
				for (int i = 0; i < 12 && !(Top is MenuEndRun); i++)
				{
					if (game.Shows("Next"))
					{
						game.Tap("Next");
					}
					else if (Top is PopupReward)
					{
						GarageTests.TapLine(game, l => l.StartsWith("[crate"));
					}
					game.Step(1f);
				}
			}
			Assert.True(game.RunUntil(() => Top is MenuEndRun, 10));
			// The pachinko page is destroyed, not just hidden.
			Assert.DoesNotContain(Object.FindObjectsOfType<MetroMenuPage>(), p => p is MenuPachinko);
		}
	}

	[Fact]
	public void RunWithoutTokensGoesStraightToTheSubmission()
	{
		using (GameHarness game = new GameHarness())
		{
			game.BootToMenu();
			RunAndCrash(game, 0);
			bool pachinko = false;
			// The flag records whether the pachinko page appeared at any point during the wait,
			// not just at the end.
			Assert.True(game.RunUntil(() => (pachinko |= Top is MenuPachinko) || Top is MenuEndRun, 15));
			Assert.False(pachinko);
		}
	}

	[Fact]
	public void DetectorObjectivesSplitTheTokensPlusTheConfigExtraAndAreAtLeastOne()
	{
		using (GameHarness game = new GameHarness())
		{
			game.BootToMenu();
			// Each row holds tokens, extra and the expected objective. Every row fits tokens
			// divided by four, rounded down, plus extra, with a floor of 1: 12 gives 3, 10 gives
			// 2, and 3 and 1 (with -2) both give 1.
			foreach (int[] c in new[] { new[] { 12, 0, 3 }, new[] { 12, 2, 5 }, new[] { 10, 0, 2 }, new[] { 3, 0, 1 }, new[] { 1, -2, 1 } })
			{
				Go(c[0], c[1], won => { });
				List<PachinkoDetector> detectors = Detectors();
				Assert.All(detectors, d => Assert.Equal("0/" + c[2], d._label.text));
				// Stops the machine and destroys its objects so the next row starts on an empty
				// board.
				AutoSingleton<PachinkoManager>.Instance.StopAllCoroutines();
				foreach (Component o in Object.FindObjectsOfType<PachinkoMachine>().Concat<Component>(Object.FindObjectsOfType<PachinkoToken>()))
				{
					Object.DestroyImmediate(o.gameObject);
				}
			}
		}
	}

	[Fact]
	public void OnlyCompleteDetectorsPayAndTheExtraBallsOfferGrowsWithTheTokens()
	{
		using (GameHarness game = new GameHarness())
		{
			game.BootToMenu();
			// Each pair holds tokens and the size of the offer expected: 12 tokens offer 5 balls,
			// and 26 offer 10.
			foreach (int[] c in new[] { new[] { 12, 5 }, new[] { 26, 10 } })
			{
				List<Reward> won = null;
				List<Reward> rewards = Go(c[0], 0, w => won = w);
				List<PachinkoDetector> detectors = Detectors();
				bool offered = false;
				// Waits until the offer has been seen at some point and the continuation has
				// delivered the won rewards.
				Assert.True(Host.RunUntil(() => (offered |= game.Shows("+" + c[1] + " balls")) && won != null, 30, false));
				// The expected winnings are the rewards whose detector, in left-to-right order,
				// ended complete.
				List<Reward> expected = Enumerable.Range(0, 5).Where(i => detectors[i].IsComplete()).Select(i => rewards[i]).ToList();
				// A valid board completes at least one detector and at most four of the five.
				Assert.InRange(expected.Count, 1, 4);
				Assert.Equal(expected, won);
			}
		}
	}
}

/*
 * Tests daily missions: generation for the player's level, progress from runs and game events,
 * collecting rewards, and saving. StartWithMissions waits for the first five missions and replaces
 * them in a profile transaction with missions built from the given type, objective and progress.
 * It then pauses the game so the state saves to the server, and restarts so the menu loads the
 * missions back. AssertMadeForLevel checks a mission's objective and reward tier against its
 * config for any level within two of the given one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameHarness;

public class MissionTests
{
	/// <summary>From the menu, once the first missions are out: saves these missions instead (car ones ask for the first car's category) and restarts.</summary>
	private static void StartWithMissions(GameHarness game, params (MissionType type, float objective, float progress)[] missions)
	{
		Assert.True(game.RunUntil(() => AutoSingleton<MissionsManager>.Instance.GetCurrentMissionsCount() == 5, 5));
		PlayerProfile profile = AutoSingleton<GameStateLocalManager>.Instance.State.Profile;
		profile.ExecuteTxn(() =>
		{
			// Keys are copied first so removing missions does not change the collection being
			// enumerated.
			foreach (string id in profile.Missions.CurrentMissionData.Keys.ToList())
			{
				profile.Missions.RemoveCurrentMission(id);
			}
			for (int i = 0; i < missions.Length; i++)
			{
				Mission m = MissionGenerator.CreateMission(missions[i].type.ToString());
				Hashtable data = m.GetCustomData();
				data["Objective"] = missions[i].objective;
				data["Progress"] = missions[i].progress;
				// Every mission gets the first car's category as its car parameter, so car-bound
				// kinds match the car used in runs.
				data["Param"] = new MissionCarParam(profile.CarInventory.First().GetBodyConfig().Category, null).ToJson();
				m.SetCustomData(data);
				// Slot index i follows the argument order.
				profile.Missions.OnNewMission(i, m);
			}
		});
		// In the background first, so that it saves to the server.
		Host.Pause(true);
		// The half-second step lets the paused game's save go out before Restart.
		game.Step(0.5f);
		Restart(game);
		// Up to 60 s is allowed for the restarted game to reach the menu.
		Assert.True(game.RunUntil(() => MenuContainer.IsInstantiated(), 60), "no menu after restart");
	}

	private static Mission Get(MissionType type)
	{
		return AutoSingleton<MissionsManager>.Instance.GetCurrentMissions().Single(m => m.ID == type);
	}

	/// <summary>Objective = lerp(min, max, (level +/- 2) / LevelMax), rounded to its step; reward id by the same level tier.</summary>
	private static void AssertMadeForLevel(Mission m, int level)
	{
		MissionConfig c = Databases.MissionDB.GetConfig(m.ID);
		// Distance objectives round to 100, loot and token objectives to 5, and all others to 1.
		float step = c.Type == "distance" ? 100f : c.Type == "loot" || c.Type == "token" ? 5f : 1f;
		// Mathf.Lerp clamps its fraction to 0–1. For example, with level 1, LevelMax 20, min 1000
		// and max 5000 for a distance mission, the fraction spans -0.05 to 0.15. Lerp turns that
		// into 1000 to 1600, so with half a step of slack either side the range is 950 to 1650.
		Assert.InRange(m.Objective, Mathf.Lerp(c.ObjectiveMin, c.ObjectiveMax, (level - 2f) / c.LevelMax) - step / 2f, Mathf.Lerp(c.ObjectiveMin, c.ObjectiveMax, (level + 2f) / c.LevelMax) + step / 2f);
		// The objective must be an exact multiple of its step.
		Assert.Equal(0f, m.Objective % step);
		// The reward id's index in the config list is its tier.
		int tier = c.RewardsIds.IndexOf((string)m.GetCustomData()["RewardId"]);
		// The level fraction times 3, truncated and capped at 2, gives the tier. In the example
		// above, (int)(-0.15) = 0 and (int)(0.45) = 0, so the tier must be 0.
		Assert.InRange(tier, Mathf.Min((int)((level - 2f) / c.LevelMax * 3f), 2), Mathf.Min((int)((level + 2f) / c.LevelMax * 3f), 2));
	}

	[Fact]
	public void MissionsPageShowsOnePerTypeForTheLevelAndTheyRenewAtTheNextSlot()
	{
		using (GameHarness game = new GameHarness())
		{
			game.BootToMenu();
			MissionsManager missions = AutoSingleton<MissionsManager>.Instance;
			Assert.True(game.RunUntil(() => missions.GetCurrentMissionsCount() == 5, 5));
			List<Mission> current = missions.GetCurrentMissions().ToList();
			// One mission of each type: five distinct types.
			Assert.Equal(5, current.Select(m => m.Type).Distinct().Count());
			current.ForEach(m => AssertMadeForLevel(m, 1));
			PlayerProfile profile = AutoSingleton<GameStateLocalManager>.Instance.State.Profile;
			// Missions are generated at the start of the UTC day, and the next batch is due one
			// day later.
			DateTime slot = DateTime.UtcNow.Date;
			Assert.Equal(slot, profile.Missions.GenerationTime.Value);
			Assert.Equal(slot.AddDays(1), missions.NextMissionsStartTime());
			Assert.Equal(current.Select(m => m.ID.ToString()).OrderBy(k => k), profile.Missions.CurrentMissionData.Keys.OrderBy(k => k));

			game.Tap("Missions");
			Assert.All(current, m => Assert.True(game.Shows(m.GetDescription()) && game.Shows("0/" + m.Objective), m.GetDescription()));
			Assert.Contains(game.Screen(), l => l.StartsWith("New missions in "));

			// Moving server time one minute past the next slot triggers renewal without real
			// waiting.
			AutoSingleton<BackendTime>.Instance.SetServerTime(new DateTimeOffset(slot.AddDays(1).AddMinutes(1)).ToUnixTimeMilliseconds());
			Assert.True(game.RunUntil(() => profile.Missions.GenerationTime.Value == slot.AddDays(1), 3));
			Assert.Equal(5, missions.GetCurrentMissionsCount());
			Assert.All(missions.GetCurrentMissions(), m => Assert.True(game.Shows(m.GetDescription()), m.GetDescription()));

			// After 6600 XP is added, a new mission from every config must be made for level 12.
			profile.ExecuteTxn(() => profile.AddXP(6600));
			Assert.All(Databases.MissionDB.GetConfigs(), c => AssertMadeForLevel(MissionGenerator.CreateMission(c.ID.ToString()), 12));
		}
	}

	[Fact]
	public void RunsProgressEachInGameKindSingleRunOrCumulativeAndSaveIt()
	{
		using (GameHarness game = new GameHarness())
		{
			game.BootToMenu();
			// Cumulative distance and bucks, their single-run versions, and a two-race mission for
			// the first car's category, all starting at zero.
			StartWithMissions(game, (MissionType.distance, 20000, 0), (MissionType.distanceSingleRun, 3000, 0), (MissionType.bucks, 3000, 0), (MissionType.bucksSingleRun, 500, 0), (MissionType.raceWithCar, 2, 0));
			PlayerProfile profile = AutoSingleton<GameStateLocalManager>.Instance.State.Profile;
			// Gold is granted so the repair between the two runs can be paid.
			profile.ExecuteTxn(() => LootInventoryHelper.Add(new LootItemAmount(LootItemFactory.LOOT_GOLD, 20)));
			int[] distance = new int[2], bucks = new int[2];
			game.Tap("Random");
			for (int i = 0; i < 2; i++)
			{
				// Waits for a fresh run at zero distance, which also holds after the retry.
				Assert.True(game.RunUntil(() => RoadTripGameManager.IsCreated() && RoadTripGameManager.Instance.GameStats.Distance == 0 && game.Shows("0m"), 20));
				RoadTripGameManager run = RoadTripGameManager.Instance;
				// Driving out of gas ends the run; its distance and bucks are read before the end
				// screen.
				RaceTests.DriveOutOfGas(run.CarController);
				distance[i] = run.GameStats.Distance;
				bucks[i] = run.GameStats.GetAmount(LootItemFactory.LOOT_BUCK);
				Assert.True(game.RunUntil(() => RaceTests.EndRunShown(game), 15));
				if (i == 0)
				{
					// After the first run, one of the two races counts.
					Assert.Equal(1, Get(MissionType.raceWithCar).Progress);
					RaceTests.TapSettled(game, "Repair and retry");
					RaceTests.TapSettled(game, "Repair");
				}
			}
			Assert.Equal(distance[0] + distance[1], Get(MissionType.distance).Progress);
			// Single-run kinds keep only the last run's figure, distance[1], not the sum.
			Assert.Equal(distance[1], Get(MissionType.distanceSingleRun).Progress);
			Assert.Equal(bucks[0] + bucks[1], Get(MissionType.bucks).Progress);
			Assert.Equal(bucks[1], Get(MissionType.bucksSingleRun).Progress);
			Assert.True(Get(MissionType.raceWithCar).Completed);
			Assert.True(game.RunUntil(() => game.Shows(Get(MissionType.raceWithCar).GetDescription()), 5), "no toast");
			// The saved mission data, held as JSON text, carries the summed progress.
			Assert.Contains("\"Progress\":" + (distance[0] + distance[1]), profile.Missions.CurrentMissionData["distance"].Data);
		}
	}

	[Fact]
	public void CollectingACompletedMissionPaysItsRewardAndRemovesIt()
	{
		using (GameHarness game = new GameHarness())
		{
			game.BootToMenu();
			// A repair mission saved at 1/1 comes back completed.
			StartWithMissions(game, (MissionType.repairCar, 1, 1));
			Mission mission = Get(MissionType.repairCar);
			Assert.True(mission.Completed);
			PlayerProfile profile = AutoSingleton<GameStateLocalManager>.Instance.State.Profile;
			int bucks = profile.LootInventory.Get(LootItemFactory.LOOT_BUCK).Amount;
			game.Tap("Missions");
			Assert.True(game.Shows(mission.GetDescription()) && game.Shows("1/1"));
			RaceTests.TapSettled(game, "Collect");
			Assert.Equal(bucks + mission.GetReward().Loot.Amount, profile.LootInventory.Get(LootItemFactory.LOOT_BUCK).Amount);
			// Collecting removes the mission, leaving none until the next slot.
			Assert.Equal(0, AutoSingleton<MissionsManager>.Instance.GetCurrentMissionsCount());
			Assert.Empty(profile.Missions.CurrentMissionData.Keys);
			game.Step(0.2f);
			Assert.False(game.Shows(mission.GetDescription()));
			Assert.True(game.Shows("No missions"));
			Assert.Contains(game.Screen(), l => l.StartsWith("New missions are on their way. "));
		}
	}

	/// <summary>Two runs, the first with the player's car, the second with a car of another category and colour.</summary>
	[Fact]
	public void EachKindCountsItsEventPerRunOrAcrossRunsForMatchingCarsOnly()
	{
		using (GameHarness game = new GameHarness())
		{
			game.BootToMenu();
			CarProfile car = AutoSingleton<GameStateLocalManager>.Instance.State.Profile.CarInventory.First();
			Dictionary<string, ColorConfig> colours = Databases.ColorDB.GetAllConfigs();
			// The car's colour id is found by matching its primary colour. The other car gets a
			// different colour and a body of another category, so each car parameter matches only
			// one of the two runs.
			string colour = colours.First(c => c.Value.Color.Equals(car.GetPrimaryColor())).Key;
			Color other = colours.First(c => c.Key != colour).Value.Color;
			CarProfile otherCar = CarProfileFactory.CreateBasedOnConfigIDs(Databases.BodyDB.GetConfigsRanked().First(b => b.Category != car.GetBodyConfig().Category).BodyID, new List<string>(), 1, other, other, false);
			// byColour carries the invalid category, so only the colour decides a match.
			MissionCarParam byCategory = new MissionCarParam(car.GetBodyConfig().Category, null), byColour = new MissionCarParam(BodyCategory.invalid, colour);
			LootItemAmount price = new LootItemAmount(LootItemFactory.LOOT_BUCK, 1);
			GameModeConfig gmc = Databases.GameModeDB.GetConfig("roadtrip");
			// Per run, the raise adds 2 tokens, 1 slam, 2 flips (big air is not counted) and 1
			// mine. Cumulative kinds double that over two runs, and single-run kinds keep one
			// run's count. Sell, fuse, repair and race kinds count only the run whose car matches
			// the parameter, so they end at 1.
			var kinds = new (MissionType type, MissionCarParam param, float afterTwoRuns, Action raise)[]
			{
				(MissionType.tokens, byCategory, 4, () => GameEvents.OnPickup(null, new LootItemAmount(LootItemFactory.LOOT_TOKEN, 2))),
				(MissionType.tokensSingleRun, byCategory, 2, () => GameEvents.OnGameStatsLootUpdate(LootItemFactory.LOOT_TOKEN, 2)),
				(MissionType.slamCount, byCategory, 2, () => GameEvents.OnGameStatsSlamUpdate(1)),
				(MissionType.slamSingleRunCount, byCategory, 1, () => GameEvents.OnGameStatsSlamUpdate(1)),
				(MissionType.flipCount, byCategory, 4, () => GameEvents.OnStuntsLanded(new List<StuntEvent> { StuntEvent.backFlip, StuntEvent.frontFlip, StuntEvent.bigAir })),
				(MissionType.flipSingleRunCount, byCategory, 2, () => GameEvents.OnStuntsLanded(new List<StuntEvent> { StuntEvent.backFlip, StuntEvent.frontFlip, StuntEvent.bigAir })),
				(MissionType.hitMine, byCategory, 2, () => GameEvents.OnGameStatsMineExplosionUpdate(1)),
				(MissionType.sellCar, byCategory, 1, null),
				(MissionType.fuseCar, byColour, 1, null),
				(MissionType.repairCar, byColour, 1, null),
				(MissionType.raceWithCar, byColour, 1, null),
				(MissionType.raceWithCar, byCategory, 1, null),
			};
			foreach (var kind in kinds)
			{
				Mission m = MissionGenerator.CreateMission(kind.type.ToString());
				Hashtable data = m.GetCustomData();
				// The objective of 10 is above every expected count.
				data["Objective"] = 10f;
				data["Param"] = kind.param.ToJson();
				m.SetCustomData(data);
				m.Setup();
				foreach (CarProfile runCar in new[] { car, otherCar })
				{
					GameSetup setup = new GameSetup(null, gmc.GameConditions, Databases.GameModeDB.GetScoreDatas(gmc), gmc.Visuals.LeaderboardType) { Car = runCar };
					m.OnGameStart(setup);
					(kind.raise ?? (() => { }))();
					// Sell, repair and fuse events fire on every run for every kind, so each
					// mission must ignore events meant for other kinds.
					GameEvents.OnCarSold(price, runCar);
					GameEvents.OnCarRepaired(price, runCar);
					// The fuse event names the player's car as the target and the run's car as the
					// material.
					GameEvents.OnCarFused(price, car, new List<CarProfile> { runCar }, 1, 0f);
					m.OnEndRun(null, setup);
				}
				// The failure message names the type and its actual progress.
				Assert.True(kind.afterTwoRuns == m.Progress, kind.type + ": " + m.Progress);
			}
		}
	}
}

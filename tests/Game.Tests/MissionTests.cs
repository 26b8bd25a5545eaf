using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class MissionTests
{
	private readonly ITestOutputHelper _out;
	public MissionTests(ITestOutputHelper o) { _out = o; }

	[Fact]
	public void MissionsButtonShowsTheLevelsMissionsWhichRenewAtTheNextSlot()
	{
		using (GameHarness game = new GameHarness())
		{
			game.BootToMenu();
			MissionsManager missions = AutoSingleton<MissionsManager>.Instance;
			Assert.True(game.RunUntil(() => missions.GetCurrentMissionsCount() == 5, 5));
			List<Mission> current = missions.GetCurrentMissions().ToList();
			_out.WriteLine(string.Join("\n", current.Select(m => m.ID + " " + m.Type + " " + m.Objective + " " + m.GetDescription() + " " + m.GetReward())));
			game.Tap("Missions");
			game.Step(1f);
			_out.WriteLine(string.Join("\n", game.Screen()));
		}
	}

	/// <summary>Sends the app to the background (it saves to the server), kills it and starts it again on the same device.</summary>
	internal static void Restart(GameHarness game)
	{
		Host.Pause(true);
		game.Step(0.5f);
		Host.Quit();
		Host.Reset();
		Host.Init(Path.Combine(GameHarness.Root, "001_ChartboostSDK", "Resources"), game.DataPath, 640, 960);
		game.Boot();
		Assert.True(game.RunUntil(() => MenuContainer.IsInstantiated(), 60), "no menu after restart");
	}

	/// <summary>Replaces the saved missions: (type, objective); car missions ask for the first car's category.</summary>
	internal static void SaveMissions(params (MissionType type, float objective)[] missions)
	{
		PlayerProfile profile = AutoSingleton<GameStateLocalManager>.Instance.State.Profile;
		CarProfile car = profile.CarInventory.First();
		profile.ExecuteTxn(() =>
		{
			foreach (string id in profile.Missions.CurrentMissionData.Keys.ToList())
			{
				profile.Missions.RemoveCurrentMission(id);
			}
			for (int i = 0; i < missions.Length; i++)
			{
				Mission m = MissionGenerator.CreateMission(missions[i].type.ToString());
				Hashtable data = m.GetCustomData();
				data["Objective"] = missions[i].objective;
				data["Param"] = new MissionCarParam(car.GetBodyConfig().Category, null).ToJson();
				m.SetCustomData(data);
				profile.Missions.OnNewMission(i, m);
			}
		});
	}

	private static Mission Get(MissionType type)
	{
		return AutoSingleton<MissionsManager>.Instance.GetCurrentMissions().Single(m => m.ID == type);
	}

	[Fact]
	public void RunsProgressSingleRunAndCumulativeMissionsAndARepairCompletesOne()
	{
		using (GameHarness game = new GameHarness())
		{
			game.BootToMenu();
			Assert.True(game.RunUntil(() => AutoSingleton<MissionsManager>.Instance.GetCurrentMissionsCount() == 5, 5));
			SaveMissions((MissionType.distance, 20000), (MissionType.distanceSingleRun, 3000), (MissionType.bucks, 3000), (MissionType.bucksSingleRun, 500), (MissionType.repairCar, 1));
			_out.WriteLine("before: " + string.Join(", ", AutoSingleton<GameStateLocalManager>.Instance.State.Profile.Missions.CurrentMissionData.Keys));
			Restart(game);
			_out.WriteLine("after: " + string.Join(", ", AutoSingleton<MissionsManager>.Instance.GetCurrentMissions().Select(m => m.ID + " " + m.GetDescription())));
			Assert.Equal(5, AutoSingleton<MissionsManager>.Instance.GetCurrentMissionsCount());
			PlayerProfile profile = AutoSingleton<GameStateLocalManager>.Instance.State.Profile;
			profile.ExecuteTxn(() => LootInventoryHelper.Add(new LootItemAmount(LootItemFactory.LOOT_GOLD, 20)));
			game.Tap("Random");
			Assert.True(game.RunUntil(() => RoadTripGameManager.IsCreated() && game.Shows("0m"), 20));
			RoadTripGameManager run = RoadTripGameManager.Instance;
			RaceTests.DriveOutOfGas(run.CarController);
			int d1 = run.GameStats.Distance, b1 = run.GameStats.GetAmount(LootItemFactory.LOOT_BUCK);
			Assert.True(game.RunUntil(() => RaceTests.EndRunShown(game), 15));
			RaceTests.TapSettled(game, "Repair and retry");
			RaceTests.TapSettled(game, "Repair");
			_out.WriteLine(string.Join("\n", game.Screen()) + " broken " + AutoSingleton<CarManager>.Instance.IsCarBroken(profile.CarInventory.First()) + " mission " + Get(MissionType.repairCar).Progress + " reg " + Get(MissionType.repairCar).Registered + " desc " + Get(MissionType.repairCar).GetDescription() + " cat " + profile.CarInventory.First().GetBodyConfig().Category);
			Assert.True(Get(MissionType.repairCar).Completed);
			Assert.True(game.RunUntil(() => RoadTripGameManager.IsCreated() && RoadTripGameManager.Instance != run && game.Shows("0m"), 20));
			run = RoadTripGameManager.Instance;
			RaceTests.DriveOutOfGas(run.CarController);
			int d2 = run.GameStats.Distance, b2 = run.GameStats.GetAmount(LootItemFactory.LOOT_BUCK);
			Assert.True(game.RunUntil(() => RaceTests.EndRunShown(game), 15));
			_out.WriteLine(d1 + " " + d2 + " " + b1 + " " + b2);
			Assert.Equal(d1 + d2, Get(MissionType.distance).Progress);
			Assert.Equal(d2, Get(MissionType.distanceSingleRun).Progress);
			Assert.Equal(b1 + b2, Get(MissionType.bucks).Progress);
			Assert.Equal(b2, Get(MissionType.bucksSingleRun).Progress);
			Assert.Contains("\"Progress\":" + (d1 + d2), profile.Missions.CurrentMissionData["distance"].Data);
			_out.WriteLine(string.Join("\n", game.Screen()));
		}
	}
}

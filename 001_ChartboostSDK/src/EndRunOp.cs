/*
 * Finishes a run. If the car is owned, it fires the end-run event, stamps the car's broken time
 * and adds the loot. It then awards XP from distance and redeems the reward of each level gained.
 * If the run passes the setup's validity conditions, the scores go to the game-mode leaderboards
 * and continuation follows. An invalid run skips the leaderboards and calls continuation at once
 * with the success flag, the per-level rewards and the XP gained. On the leaderboard path, the
 * main score goes first, then possibly an event-score sync, then the side leaderboards, then
 * continuation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class EndRunOp
{
	public static void Execute(GameSetup gameSetup, RoadTripGameStats gameStats, string friendValnevexId, 
	                           int seed, string replayData,
	                           Action<bool, Dictionary<int, List<Reward>>, int> continuation,
	                           Action onError)
	{
		PlayerProfile profile = GameStateLocalManager.Instance.State.Profile;
		// If the car is not in the inventory, continuation gets (false, null, 0) and nothing else
		// changes: no event, loot or XP.
		if (!profile.CarInventory.Contains(gameSetup.Car.GetUID()))
		{
			Debug.LogWarning("Can't find car UID in player's inventory");
			continuation(false, null, 0);
			return;
		}
		//common
		GameEvents.OnEndRun(gameStats, gameSetup);

		//loot
		CarProfile car = profile.CarInventory.Get(gameSetup.Car.GetUID());
		// Broken time is stored in milliseconds since the epoch.
		car.SetBrokenTime(DateTimeExtensions.currentTimeMillis());
		// Each loot key adds its counted amount to the inventory.
		foreach (string resource in gameStats.Loot.Keys)
		{
			LootInventoryHelper.Add(new LootItemAmount(resource, gameStats.Loot[resource]));
		}

		//leveling up
		int lastLevel = PlayerProfileHelper.GetPlayerLevel(profile);
		// XP per meter, defaulting to 0.1. For example, Distance 1234 gives 123.4, which rounds to
		// 123 XP.
		float xpFactor = Databases.KeyValueDB.Get(KeyValues.XP_ONEMETER, 0.1f);
		int xpGained = Mathf.RoundToInt(xpFactor * gameStats.Distance);
		profile.AddXP(xpGained);
		// The level is read before and after AddXP so the rewards cover every level crossed in one
		// run.
		int newLevel = PlayerProfileHelper.GetPlayerLevel(profile);
		Dictionary<int, List<Reward>> levelRewards = GetLevelUpRewards(lastLevel, newLevel, profile);

		//Leaderboards & GameMode
		GameModeEvent gme = gameSetup.GameModeEvent;
		string modeId = gme.ModeID;
		GameModeConfig gameModeConfig = Databases.GameModeDB.GetConfig(modeId);

		// Validity is checked only after loot and XP have been granted, so an invalid run still
		// keeps both.
		bool success = gameSetup.Conditions.CheckRunValidity(gameStats.Distance, gameStats.TimeS);

		// Captures success, levelRewards and xpGained so the leaderboard path can report them once
		// its sync steps finish.
		Action next = delegate() {
			continuation(success, levelRewards, xpGained);
		};
		if (success == true)
		{
			// Scores are submitted while the event is active or when the mode is not listed.
			// Otherwise the player gets an "event over" popup.
			if (gameSetup.GameModeEvent.IsActive || !gameModeConfig.Requirements.Listed)
			{
				UpdateGameModeLeaderboards(gameSetup, gameModeConfig, gme, car, gameStats, seed, replayData, next, onError);
			}
			else
			{
				MetroPopupAlert alert = MetroMenuPage.Create<MetroPopupAlert>().Setup(
					"txt_popupEventOverTitle", 
					"txt_popupEventOverMsg", 
					"txt_ok",
					false,
					true);
				// The OK button reloads the config menu and then switches to the events tab.
				alert.OnActionButton1Clicked += delegate() { 
					LoadingManager.Instance.Load(new LoadConfigMenu(delegate() {
						MenuContainer.Instance.ChangeTab(WidgetTabsBar.Tabs.events);
					})); 
				};
				MetroMenuStack.Instance.Push(alert);
			}
		}
		else
		{
			next();
		}
	}

	/// <summary>
	/// Maps each level in (previousLevel, newLevel] to the rewards redeemed for it. For example, 3
	/// to 5 covers levels 4 and 5. Levels with a null config or an empty RewardId get no entry, and
	/// no level gain gives an empty map. Rewards are redeemed into the profile here, so the map is
	/// only used for reporting.
	/// </summary>
	private static Dictionary<int, List<Reward>> GetLevelUpRewards(int previousLevel, int newLevel, PlayerProfile profile)
	{
		Dictionary<int, List<Reward>> ret = new Dictionary<int, List<Reward>>();
		PlayerLevelDatabase db = Databases.PlayerLevelDB;
		if (previousLevel < newLevel)
		{
			for (int i=previousLevel+1;i<=newLevel;i++)
			{
				// Configs() is indexed by level number.
				PlayerLevelConfig cfg = db.Configs()[i];
				if (cfg != null && !string.IsNullOrEmpty(cfg.RewardId))
				{
					List<Reward> rewards = RewardFactory.Create(cfg.RewardId, false);
					RewardHelper.Redeem(rewards, profile);
					ret[i] = rewards;
				}
			}
		}
		return ret;
	}

	private static void UpdateGameModeLeaderboards(GameSetup gameSetup, GameModeConfig gameModeConfig, 
	                                               GameModeEvent gameModeEvent, CarProfile car, RoadTripGameStats gameStats, int seed, string replayData,
	                                               Action continuation, Action onError)
	{
		//side leaderboard from GM's second score
		List<GameModeScoreData> sideScoreDatas = 
			gameSetup.ScoreDatas.FindAll(delegate(GameModeScoreData scoreData) {
				// Side entries are every score data except the main one, compared by reference.
				return scoreData != gameSetup.MainScoreData; 
			});
		
		// Submits each nonzero side score, then calls continuation. This is the last step of every
		// leaderboard path.
		Action runSideLeaderboards = () => { 
			foreach (GameModeScoreData scoreData in sideScoreDatas)
			{
				int score = GetLeaderboardScore(scoreData, gameStats);
				if (score != 0)
				{
					GameRunInfo run = new GameRunInfo(score, seed, String.Empty, car, gameModeEvent.EventID, true);
					LeaderboardsHelper.UpdateGameModeEntryIfBetter(gameModeConfig.GameModeID, scoreData.LeaderboardId, run, scoreData.BiggerIsBetter, replayData, gameSetup.MainScoreData.LeaderboardId);
				}
			}
			continuation();
		};
		
		//main leaderboard : either event or default based on event completion state
		int mainScore = GetLeaderboardScore(gameSetup.MainScoreData, gameStats);
		// A zero main score skips the main leaderboard and goes straight to the side ones.
		if (mainScore != 0)
		{
			GameRunInfo mainRun = new GameRunInfo(mainScore, seed, String.Empty, car, gameModeEvent.EventID, true);
			bool mainLBUpdated = LeaderboardsHelper.UpdateGameModeEntryIfBetter(gameModeConfig.GameModeID, gameSetup.MainScoreData.LeaderboardId, mainRun, gameSetup.MainScoreData.BiggerIsBetter, replayData, gameSetup.MainScoreData.LeaderboardId);
			// If the main entry improved and the event has a group, the event score is synced and
			// the side leaderboards run as that call's continuation. Otherwise a sync is forced
			// and the side leaderboards run at once.
			if (mainLBUpdated == true && gameModeEvent.Group != null)
			{
				GameStateSyncOpExecutor.UpdateGameModeEventScore(mainRun, runSideLeaderboards, onError);
			}
			else
			{
				GameStateRemoteSyncManager.Instance.ForceSync(null, null, false);
				runSideLeaderboards();
			}
		}
		else
		{
			runSideLeaderboards();
		}
	}

	/// <summary>
	/// Turns a score category into an integer leaderboard value. An unhandled category yields 0,
	/// which callers treat as "no score" and skip.
	/// </summary>
	private static int GetLeaderboardScore(GameModeScoreData scoreData, RoadTripGameStats gameStats)
	{
		ScoreCategory cat = scoreData.Category;

		int ret = 0;
		switch (cat)
		{
		case ScoreCategory.distance:
			ret = gameStats.Distance;
			break;
		case ScoreCategory.time:
			// Time is stored in milliseconds. For example, TimeS 12.3456 gives 12345.6, which
			// rounds to 12346.
			ret = Mathf.RoundToInt(gameStats.TimeS * 1000);
			break;
		case ScoreCategory.cash:
			ret = gameStats.GetAmount(LootItemFactory.LOOT_BUCK);
			break;
		case ScoreCategory.stunt:
			ret = Mathf.RoundToInt((float)gameStats.BestStuntScore);
			break;
		default:
			Debug.LogWarning("This leaderboards Category isn't handled...");
			break;
		}

		return ret;
	}
	
	
}

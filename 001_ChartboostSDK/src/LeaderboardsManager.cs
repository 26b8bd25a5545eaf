using System.Collections.Generic;

/// <summary>
/// Friends leaderboards: the best scores of the player (local state) and of their friends (remote
/// state) on a game mode's board, or their garage value and showroom size. The player's garage and
/// showroom scores are kept in the local leaderboards under GLOBAL_MODE_ID, where friends read them.
/// </summary>
public class LeaderboardsManager : AutoSingleton<LeaderboardsManager>
{
	public const string GLOBAL_MODE_ID = "global";

	/// <summary>
	/// The board's id on a platform's own leaderboards.
	/// </summary>
	public static string GetId(SocialPlatformType platform, LeaderboardType type)
	{
		return platform + "." + type;
	}

	/// <summary>
	/// Best first: the biggest score, or the smallest when !biggerIsBetter.
	/// </summary>
	public List<LeaderboardScore> GetScores(string modeId, string leaderboardId, bool biggerIsBetter)
	{
		List<LeaderboardScore> scores = new List<LeaderboardScore>();
		AddScore(scores, AutoSingleton<GameStateLocalManager>.Instance.State.Leaderboards.GetEntry(modeId, leaderboardId),
			AutoSingleton<BackendSessionManager>.Instance.LatestSessionIdentity.GetValnevexId(), GameSocialHelper.GetLoggedUserPictureUrl());
		foreach (Friend friend in AutoSingleton<GameStateRemoteSyncManager>.Instance.State.Friends.Get())
		{
			AddScore(scores, friend.Leaderboards.GetEntry(modeId, leaderboardId), friend.ValnevexID,
				AutoSingleton<SocialManager>.Instance.GetPictureUrl(friend.FacebookID, friend.GameCenterID, friend.GoogleID));
		}
		scores.Sort((x, y) => biggerIsBetter
			? y.Score.GetScoreValue().CompareTo(x.Score.GetScoreValue())
			: x.Score.GetScoreValue().CompareTo(y.Score.GetScoreValue()));
		return scores;
	}

	/// <summary>
	/// For LeaderboardType.garageValue (the garage's sell value) or showroomNbCars (cars in the showroom).
	/// </summary>
	public List<LeaderboardScore> GetScores(string leaderboardId, bool biggerIsBetter)
	{
		GameStateLocal state = AutoSingleton<GameStateLocalManager>.Instance.State;
		int mine = leaderboardId == LeaderboardType.garageValue.ToString()
			? AutoSingleton<CarManager>.Instance.GetGarageSellValue().Amount
			: state.Profile.ShowroomInventory.Count;
		GameModeLeaderboard entry = state.Leaderboards.GetEntry(GLOBAL_MODE_ID, leaderboardId);
		if (entry == null || entry.GameInfoBestEver == null || entry.GameInfoBestEver.Score != mine)
		{
			state.Leaderboards.ExecuteTxn(() =>
			{
				state.Leaderboards.GetOrAddEntry(GLOBAL_MODE_ID, leaderboardId).GameInfoBestEver = new GameRunInfo(mine, 0, string.Empty, null, string.Empty, false);
			});
		}
		return GetScores(GLOBAL_MODE_ID, leaderboardId, biggerIsBetter);
	}

	private static void AddScore(List<LeaderboardScore> scores, GameModeLeaderboard entry, string playerId, string pictureUrl)
	{
		if (entry != null && entry.GameInfoBestEver != null)
		{
			GameRunInfo best = entry.GameInfoBestEver;
			scores.Add(new LeaderboardScore(best.CarProfile, playerId, pictureUrl, new Score(best.Score)));
		}
	}
}

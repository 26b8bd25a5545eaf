/// <summary>
/// One player's row on a leaderboard: their car (or null), id, picture and score.
/// </summary>
public class LeaderboardScore
{
	public LeaderboardScore(CarProfile car, string playerId, string pictureUrl, IScore score)
	{
		Car = car;
		PlayerId = playerId;
		PictureUrl = pictureUrl;
		Score = score;
	}

	public CarProfile Car { get; private set; }

	public string PlayerId { get; private set; }

	public string PictureUrl { get; private set; }

	public IScore Score { get; private set; }
}

/*
 * Describes how one score is ranked and shown: its category, whether a bigger value is better,
 * whether it counts and which leaderboard it belongs to. The static helpers turn a raw value into
 * a widget or a string according to its category.
 */
using UnityEngine;

public class GameModeScoreData
{
    public GameModeScoreData(ScoreCategory category, bool biggerIsBetter, bool isValid, string leaderboardId)
    {
        Category = category;
        BiggerIsBetter = biggerIsBetter;
        IsValidScore = isValid;
        LeaderboardId = leaderboardId;
    }

    /// <summary>
    /// Copy constructor. IsValidScore has a public setter, so a copy can be marked invalid without
    /// touching the source.
    /// </summary>
    public GameModeScoreData(GameModeScoreData scoreData) :
        this(scoreData.Category,
            scoreData.BiggerIsBetter,
            scoreData.IsValidScore,
            scoreData.LeaderboardId)
    {
    }

    public ScoreCategory Category { get; private set; }

    public bool BiggerIsBetter { get; private set; }

    public bool IsValidScore { get; set; }
	
	public string LeaderboardId {get; private set;}

    public static MetroWidget CreateOutputWidget(ScoreCategory category, float value)
    {
        switch (category)
        {
            case ScoreCategory.cash:
                var li = new LootItemAmount(LootItemFactory.LOOT_BUCK, Mathf.RoundToInt(value));
                return MetroWidgetInventory.Create(li, 0.5f, Direction.horizontal, true, false);

            case ScoreCategory.time:
                // Time values are divided by 1000 before formatting, so 83500 reaches
                // TimeUtil.FormatRacing as 83.5.
                return MetroLabel.Create(FormatOutputString(category, value / 1000));
            case ScoreCategory.distance:
            case ScoreCategory.value:
            case ScoreCategory.stunt:
                return MetroLabel.Create(FormatOutputString(category, value));

            default:
                Debug.LogWarning("Unsupported category!");
                break;
        }

        return null;
    }
    
    public static string FormatOutputString(ScoreCategory category, float value)
    {
        switch (category)
        {
            case ScoreCategory.value:
            case ScoreCategory.stunt:
                return Mathf.RoundToInt(value).ToString();
            case ScoreCategory.distance:
                // For example, 1234.6 becomes "1235 m".
                return (Mathf.RoundToInt(value)).ToString()+" m";
            case ScoreCategory.time:
                return TimeUtil.FormatRacing(value, true);
        }

        // The cash category is not handled here, so it logs this warning and returns an empty
        // string.
        Debug.LogWarning("Unsupported category!");
        return string.Empty;
    }
}

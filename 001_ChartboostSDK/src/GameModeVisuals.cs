/*
 * Display settings for a game mode card, read from a JSON hashtable by FromJsonData. A null table
 * keeps the constructor defaults, which include ShowTokens set to true and an invalid leaderboard
 * type. GetIconFileName derives a bare file name from the icon URL.
 */
using System.Collections;

public class GameModeVisuals
{
    #region Const members

    public const long ICON_CACHE_TTL_IN_SECONDS = 604800L; //Seven days

    #endregion

    #region Properties

    public string Title { get; private set; }
    public string SubTitle { get; private set; }

    public string Description { get; private set; }
    public WidgetLeaderboardType LeaderboardType { get; private set; }

    public string IconURL { get; private set; }

    public int SortIndex { get; private set; }

    public bool ShowTokens { get; private set; }

    public string Color { get; private set; }

    public bool IsSpecial { get; private set; }

    #endregion

    public GameModeVisuals()
    {
        Title = string.Empty;
        SubTitle = string.Empty;
        Description = string.Empty;
        LeaderboardType = WidgetLeaderboardType.invalid;
        IconURL = string.Empty;
        SortIndex = 0;
        ShowTokens = true;
        Color = string.Empty;
        IsSpecial = false;
    }

    public static GameModeVisuals FromJsonData(Hashtable data)
    {
        GameModeVisuals vis = new GameModeVisuals();

        if (data != null)
        {
            vis.Title = data.ExtractString("Title");
            // The JSON key is spelled Subtitle, unlike the SubTitle property.
            vis.SubTitle = data.ExtractString("Subtitle");
            vis.Description = data.ExtractString("Description");
            // WidgetLeaderboardType.invalid is passed as the fallback value for the parse.
            vis.LeaderboardType = EnumUtil.Parse(data.ExtractString("LeaderboardType"), WidgetLeaderboardType.invalid);
            vis.IconURL = data.ExtractString("IconURL");
            vis.SortIndex = data.ExtractInt("SortIndex");
            vis.ShowTokens = data.ExtractBool("ShowTokens", true);
            vis.Color = data.ExtractString("Color");
            vis.IsSpecial = data.ExtractBool("IsSpecial");
        }

        return vis;
    }

    public string GetIconFileName()
    {
        // Keeps the text after the last '/' and before the first '.', so "icons/sport.car.png"
        // gives "sport". A value without '/' is used whole, and an empty IconURL gives an empty
        // string.
        string[] components = IconURL.Split('/');
        if (components.Length > 0)
        {
            string fileName = components[components.Length - 1];
            return fileName.Split('.')[0];
        }

        return IconURL;
    }
}

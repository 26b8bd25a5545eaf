/// <summary>
/// Reads pachinko prize rows from tab-separated text into a weighted list, and Pick returns one row
/// at random in proportion to its Weight. PachinkoConfig holds the columns of one row.
/// </summary>
public class PachinkoConfig
{
    public string PrizeId;
    public int Weight;
    public int ExtraMin;
    public int ExtraMax;
    public string RewardId;
}

public class PachinkoDatabase : IDatabase
{
    public string GetConfigName()
    {
        return "Pachinko";
    }

    public void ParseConfig(string text)
    {
        CSVData data = new CSVData(text, '\t');
        for (int i=0;i<data.Count;i++)
        {
            PachinkoConfig config = new PachinkoConfig();
            config.PrizeId = data.GetString(i, "PrizeId");
            config.Weight = data.GetInt(i, "Weight");
            config.ExtraMin = data.GetInt(i, "ExtraMin");
            config.ExtraMax = data.GetInt(i, "ExtraMax");
            config.RewardId = data.GetString(i, "RewardId");

            // Rows are appended, so parsing twice keeps the earlier rows.
            _weightedListConfig.Add(config, config.Weight);
        }
    }

    public PachinkoConfig Pick()
    {
        return _weightedListConfig.Pick();
    }

    private WeightedList<PachinkoConfig> _weightedListConfig = new WeightedList<PachinkoConfig>();
}

/*
 * Parses the tab-separated "SpecialOffers" table into SpecialOfferConfig rows in file order, which
 * SpecialOfferHelper scans to pick, start and look up offers.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The special offers. Placements is a JSON array of page names (or game mode ids) where the offer
/// may start; Duration is in seconds; Color is hex.
/// </summary>
public class SpecialOfferDatabase : IDatabase
{
	/// <summary>
	/// Null until ParseConfig runs, and replaced whole on each parse.
	/// </summary>
	private List<SpecialOfferConfig> _configs;

	public string GetConfigName()
	{
		return "SpecialOffers";
	}

	public void ParseConfig(string config)
	{
		_configs = new List<SpecialOfferConfig>();

		CSVData data = new CSVData(config, '\t');
		for (int i = 0; i < data.Count; ++i)
		{
			string id = data.GetString(i, "SpecialOfferId");
			// Rows without a SpecialOfferId are skipped.
			if (!string.IsNullOrEmpty(id))
			{
				// When the Scheduling cell is not parsed, Scheduling.always is the fallback handed
				// to EnumUtil.Parse, so IsScheduled allows a repeat unless ShowOnlyOnce is set.
				SpecialOfferConfig offer = new SpecialOfferConfig()
				{
					SpecialOfferId = id,
					Title = data.GetString(i, "Title"),
					Description = data.GetString(i, "Description"),
					PictureURL = data.GetString(i, "PictureURL"),
					ProductId = data.GetString(i, "ProductId"),
					Placements = new List<string>(),
					LevelRequiredMin = data.GetInt(i, "LevelRequiredMin"),
					LevelRequiredMax = data.GetInt(i, "LevelRequiredMax"),
					Scheduling = EnumUtil.Parse(data.GetString(i, "Scheduling"), Scheduling.always),
					Duration = data.GetFloat(i, "Duration"),
					Weight = data.GetInt(i, "Weight"),
					ShowOnlyOnce = data.GetBool(i, "ShowOnlyOnce"),
					ShowInterstitial = data.GetBool(i, "ShowInterstitial"),
					Color = ColorUtil.FromHex(data.GetString(i, "Color"))
				};

				// A cell such as ["garage","shop"] gives two placements; when the parse gives null
				// the list stays empty, and the offer matches no placement.
				ArrayList placements = data.GetString(i, "Placements").arrayListFromJson();
				if (placements != null)
				{
					foreach (object placement in placements)
					{
						offer.Placements.Add(placement as string);
					}
				}

				_configs.Add(offer);
			}
		}
	}

	public List<SpecialOfferConfig> GetConfigs()
	{
		return _configs;
	}
}

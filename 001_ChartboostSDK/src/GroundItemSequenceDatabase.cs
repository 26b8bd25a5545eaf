/*
 * Parses a tab-separated table into sequence configs keyed by ID and serves lookups. ParseConfig
 * must run before the getters, because they read the dictionary it builds.
 */
using System.Collections.Generic;

public class GroundItemSequenceDatabase : IDatabase
{
	Dictionary<string, GroundItemSequenceConfig> _groundItemSequenceConfigs;

	public string GetConfigName()
	{
		return "GroundItemSequences";
	}

	public void ParseConfig(string config)
	{
		_groundItemSequenceConfigs = new Dictionary<string, GroundItemSequenceConfig>();
		
		CSVData csv = new CSVData(config, '\t');
		for (int i = 0; i < csv.Count; ++i)
		{
			string gisID = csv.GetString(i, "GroundItemSequenceID");
			// Rows with an empty ID are skipped; a repeated ID makes Dictionary.Add throw.
			if (!string.IsNullOrEmpty(gisID))
			{
				GroundItemSequenceConfig gisc = new GroundItemSequenceConfig
				{
					GroundItemSequenceID = gisID,
					MinDistance = csv.GetInt(i, "MinDistance"),
					MaxDistance = csv.GetInt(i, "MaxDistance"),
					Weight = csv.GetInt(i, "Weight")
				};
				_groundItemSequenceConfigs.Add(gisID, gisc);
			}
		}
	}

	public Dictionary<string, GroundItemSequenceConfig> GetAllConfigs()
	{
		return _groundItemSequenceConfigs;
	}

	public GroundItemSequenceConfig GetConfig(string id)
	{
		if (_groundItemSequenceConfigs.ContainsKey(id))
			return _groundItemSequenceConfigs[id];
		// Unknown IDs return the shared Invalid config instead of throwing.
		return GroundItemSequenceConfig.Invalid;
	}
}

/*
 * Parses a tab-separated table in which each row's XPRequired value is one level's XP threshold.
 * It then maps an XP total to a level, a progress fraction within that level, and the threshold
 * for a given level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CarLevelDatabase : IDatabase
{
	private List<int> _levelsRequiredXP;
	
	public CarLevelDatabase()
	{
	}
	
	public string GetConfigName()
	{
		return "CarLevels";
	}
	
	public void ParseConfig(string config)
	{
		_levelsRequiredXP = new List<int>();
		
		CSVData carLevelsData = new CSVData(config, '\t');
		
		for(int i=0; i < carLevelsData.Count; i++)
		{
			_levelsRequiredXP.Add(carLevelsData.GetInt(i, "XPRequired"));
		}		
	}
	
	public List<int> GetConfigs()
	{
		return _levelsRequiredXP;
	}
	
	public int GetLevel(int xp)
	{
		// This is the index of the first threshold above xp. With thresholds [0,100,250], an xp of
		// 150 gives level 2 and progress InverseLerp(100,250,150)=0.33. An xp of 300 gives level
		// 3, the row count, with progress 0.
		int level = _levelsRequiredXP.FindIndex(v => v > xp);		
		return level >= 0 ? level : _levelsRequiredXP.Count;
	}
	
	public float GetLevelProgress(int xp)
	{
		int level = GetLevel(xp);
		
		if(level > 0 && level < _levelsRequiredXP.Count)
		{
			return Mathf.InverseLerp(_levelsRequiredXP[level - 1], _levelsRequiredXP[level], xp);
		}
		
		return 0f;
	}
	
	public int GetRequiredXP(int level)
	{
		if(level > 0 && level < _levelsRequiredXP.Count)
		{
			return _levelsRequiredXP[level - 1];
		}
		
		return 0;
	}
}

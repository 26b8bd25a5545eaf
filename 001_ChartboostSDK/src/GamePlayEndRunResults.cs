/*
 * Records a finished run as a gamePlay analytics event, built once in the constructor from the
 * mode, car body and run stats.
 */
using UnityEngine;

public class GamePlayEndRunResults : AnalyticEvents, IValnevexEvent
{
	private ValnevexEventData _rdData;

	public GamePlayEndRunResults(RoadTripGameStats stats, GameSetup setup)
	{
		// Run time in seconds is rounded to a whole int, and bucks are the stats' LOOT_BUCK
		// amount.
		_rdData = ValnevexAnalyticsManager.ToData(ValnevexAnalyticsManager.EventCategory.gamePlay, PRTAnalyticEventAction.endRunResults.ToString(), setup.GameModeEvent.ModeID, setup.Car.GetBodyConfig().BodyID, null,
			stats.Distance, stats.GetAmount(LootItemFactory.LOOT_BUCK), Mathf.RoundToInt(stats.TimeS));
	}

	public ValnevexEventData ToValnevexEventData()
	{
		return _rdData;
	}
}

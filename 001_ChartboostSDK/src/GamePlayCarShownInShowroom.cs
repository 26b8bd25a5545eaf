/*
 * Builds one gamePlay analytics record when constructed and returns that same record on every
 * ToValnevexEventData call.
 */
using UnityEngine;

public class GamePlayCarShownInShowroom : AnalyticEvents, IValnevexEvent
{
	private ValnevexEventData _rdData;

	public GamePlayCarShownInShowroom(CarProfile car, int carsInShowroom)
	{
		// The rating is sent times ten and rounded, so 3.46 becomes 35.
		_rdData = ValnevexAnalyticsManager.ToData(ValnevexAnalyticsManager.EventCategory.gamePlay, PRTAnalyticEventAction.carShownInShowroom.ToString(), car.GetBodyConfig().BodyID, null, null,
			carsInShowroom, car.GetLevel(), Mathf.RoundToInt(car.GetRating() * 10));
	}

	public ValnevexEventData ToValnevexEventData()
	{
		return _rdData;
	}
}

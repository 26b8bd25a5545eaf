using System;
using System.Collections;

/// <summary>
/// Builds analytics records and sends them to the game server (POST /rest/analytics); the game's
/// header adds its player fields to each record on the way out.
/// </summary>
public static class ValnevexAnalyticsManager
{
	public enum EventCategory
	{
		sessionActivity,
		gamePlay,
		inGameExpense,
		inGameIncome,
		inAppPurchase,
		specialOffer,
		messaging,
	}

	private static Action<ValnevexEventData> _externalDataHeader;

	public static void RegisterExternalDataHeader(Action<ValnevexEventData> header)
	{
		_externalDataHeader = header;
	}

	public static ValnevexEventData ToData(EventCategory category, string action, string paramString1, string paramString2, string paramString3, int paramInt1, int paramInt2, int paramInt3)
	{
		Hashtable data = new Hashtable();
		data["category"] = category.ToString();
		data["action"] = action;
		data["paramString1"] = paramString1;
		data["paramString2"] = paramString2;
		data["paramString3"] = paramString3;
		data["paramInt1"] = paramInt1;
		data["paramInt2"] = paramInt2;
		data["paramInt3"] = paramInt3;
		return new ValnevexEventData(data);
	}

	public static void LogEvent(ValnevexEventData eventData)
	{
		if (_externalDataHeader != null)
		{
			_externalDataHeader(eventData);
		}
		Hashtable data = eventData.Data ?? new Hashtable();
		AutoSingleton<ValnevexAnalyticData>.Instance.AddTo(data);
		BackendApiClient.Instance.Request("POST", "/rest/analytics", data.toJson(), null, null);
	}
}

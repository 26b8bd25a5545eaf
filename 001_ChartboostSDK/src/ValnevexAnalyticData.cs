/*
 * Keeps running player totals (session count, money spent, ads watched) as doubles in a Hashtable
 * loaded from Preference on Awake. Every change is written back and saved at once. AddTo copies
 * all totals into each analytics record.
 */
using System.Collections;

/// <summary>
/// Player totals sent with every analytics record (sessions, money spent, ads watched), kept in
/// Preference.
/// </summary>
public class ValnevexAnalyticData : DontDestroyAutoSingleton<ValnevexAnalyticData>
{
	private const string PREFERENCE_NAME = "ValnevexAnalyticData";

	private Hashtable _totals;

	protected override void OnAwake()
	{
		_totals = Preference.GetString(PREFERENCE_NAME, "{}").hashtableFromJson() ?? new Hashtable();
		base.OnAwake();
	}

	public void OnSessionStarted()
	{
		Add("sessionCount", 1);
	}

	public void OnMoneySpend(float amount)
	{
		Add("moneySpent", amount);
	}

	public void IncrementAddWatched()
	{
		Add("adsWatched", 1);
	}

	public void AddTo(Hashtable data)
	{
		foreach (DictionaryEntry total in _totals)
		{
			data[total.Key] = total.Value;
		}
	}

	private void Add(string key, double amount)
	{
		_totals[key] = (_totals.ContainsKey(key) ? System.Convert.ToDouble(_totals[key]) : 0) + amount;
		Preference.SetString(PREFERENCE_NAME, _totals.toJson());
		Preference.Save();
	}
}

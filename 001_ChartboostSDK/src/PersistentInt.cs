using UnityEngine;

/// <summary>
/// An int kept in PlayerPrefs under its id.
/// </summary>
public class PersistentInt
{
	private string _id;
	private int _default;

	public PersistentInt(string id, int defaultValue = 0)
	{
		_id = id;
		_default = defaultValue;
	}

	public int Get()
	{
		return PlayerPrefs.GetInt(_id, _default);
	}

	public void Set(int value)
	{
		PlayerPrefs.SetInt(_id, value);
		PlayerPrefs.Save();
	}
}

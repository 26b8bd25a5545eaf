using UnityEngine;

/// <summary>
/// A string kept in PlayerPrefs under its id.
/// </summary>
public class PersistentString
{
	private string _id;
	private string _default;

	public PersistentString(string id, string defaultValue = "")
	{
		_id = id;
		_default = defaultValue;
	}

	public string Get()
	{
		return PlayerPrefs.GetString(_id, _default);
	}

	public void Set(string value)
	{
		PlayerPrefs.SetString(_id, value);
		PlayerPrefs.Save();
	}
}

using System.Collections.Generic;

/// <summary>
/// The known locations by name; an unknown name gives the first one.
/// </summary>
public static class LocationFactory
{
	private static readonly string[] _names = { "countryside", "canyon" };

	public static Location Create(string name)
	{
		switch (name)
		{
			case "canyon":
				return new Location(name, new List<string> { "Rocks", "Fences" });
			default:
				return new Location(_names[0], new List<string> { "Trees", "Rocks", "Fences" });
		}
	}

	public static Location CreateRandom()
	{
		return Create(_names[UnityEngine.Random.Range(0, _names.Length)]);
	}
}

using System.Collections.Generic;

/// <summary>
/// A place to drive in: its name and the prop sequences that dress its roadside.
/// </summary>
public class Location
{
	public Location(string name, List<string> propSequences)
	{
		Name = name;
		PropSequences = propSequences;
	}

	public string Name { get; private set; }
	public List<string> PropSequences { get; private set; }
}

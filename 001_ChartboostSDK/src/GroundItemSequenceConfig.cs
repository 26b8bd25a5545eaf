/// <summary>
/// Holds one sequence's spawn distance window and weight; Prefab turns the ID into a Resources
/// path.
/// </summary>
public struct GroundItemSequenceConfig
{
	public static GroundItemSequenceConfig Invalid = new GroundItemSequenceConfig { GroundItemSequenceID = "Invalid" };

	public string GroundItemSequenceID;
	public int MinDistance;
	public int MaxDistance;
	public int Weight;

	public string Prefab
	{
		get { return "GroundItemSequences/" + GroundItemSequenceID; }
	}
}

using UnityEngine;

/// <summary>
/// Fixed settings of the game world: layers and tag of the ground and its items, where pooled items
/// wait, and how many of one item sequence may exist.
/// </summary>
public static class GameSettings
{
	public static readonly Vector3 OutOfWorldVector = new Vector3(-10000f, -10000f, 0f);
	public const int GroundLayer = 10;
	public const int GroundItemOnLayer = 11;
	public const int GroundItemOffLayer = 12;
	public const string GroundColliderTag = "Ground";
	public const int GroundItemSequenceMaxPoolSize = 4;
}

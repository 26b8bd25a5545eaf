/// <summary>
/// When a special offer may be activated again once it has been shown: at any time, from the next
/// day (UTC), or a week later.
/// </summary>
public enum Scheduling
{
	always,
	daily,
	weekly,
}

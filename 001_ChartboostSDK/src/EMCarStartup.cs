/// <summary>
/// Announces the car's startup; it carries nothing but sender and target.
/// </summary>
public class EMCarStartup : EntityMessage
{
	public EMCarStartup(Entity from, Entity to) : base(from, to)
	{
	}
}

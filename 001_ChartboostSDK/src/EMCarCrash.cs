/// <summary>
/// Tells the target, or every entity when none, that the car crashed.
/// </summary>
public class EMCarCrash : EntityMessage
{
	public EMCarCrash(Entity from, Entity to) : base(from, to)
	{
	}
}

/// <summary>
/// Tells an entity that the car's boost state changed, with the states before and after.
/// </summary>
public class EMCarBoostStateChange : EntityMessage
{
	public EMCarBoostStateChange(Entity from, Entity to, BoostState previous, BoostState next) : base(from, to)
	{
		PreviousBS = previous;
		NewBS = next;
	}

	public BoostState PreviousBS { get; private set; }
	public BoostState NewBS { get; private set; }
}

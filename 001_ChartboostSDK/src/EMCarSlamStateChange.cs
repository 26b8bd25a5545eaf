/// <summary>
/// Tells an entity the car's slam state is now the given one.
/// </summary>
public class EMCarSlamStateChange : EntityMessage
{
	public EMCarSlamStateChange(Entity from, Entity to, SlamState state) : base(from, to)
	{
		State = state;
	}

	public SlamState State { get; private set; }
}

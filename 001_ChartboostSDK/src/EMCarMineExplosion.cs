/// <summary>
/// Reports a mine explosion between two entities, with a Trigger flag.
/// </summary>
public class EMCarMineExplosion : EntityMessage
{
	public EMCarMineExplosion(Entity from, Entity to, bool trigger) : base(from, to)
	{
		Trigger = trigger;
	}

	public bool Trigger { get; private set; }
}

/// <summary>
/// Carries one stunt event from the car to its target entity.
/// </summary>
public class EMCarStunt : EntityMessage
{
	public EMCarStunt(Entity from, Entity to, StuntEvent stunt) : base(from, to)
	{
		Stunt = stunt;
	}

	public StuntEvent Stunt { get; private set; }
}

/// <summary>
/// Carries the car's distance as a whole number, plus an InputOnce flag, to an entity.
/// </summary>
public class EMCarDistance : EntityMessage
{
	public EMCarDistance(Entity from, Entity to, int distance, bool inputOnce) : base(from, to)
	{
		Distance = distance;
		InputOnce = inputOnce;
	}

	public int Distance { get; private set; }
	public bool InputOnce { get; private set; }
}

/// <summary>
/// True while the run's start phase lasts, false once the car is past it.
/// </summary>
public class EMCarSetup : EntityMessage
{
	public EMCarSetup(Entity from, Entity to, bool isSetup) : base(from, to)
	{
		IsSetup = isSetup;
	}

	public bool IsSetup { get; private set; }
}

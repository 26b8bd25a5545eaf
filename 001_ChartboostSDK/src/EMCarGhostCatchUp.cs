/// <summary>
/// Carries the lead, as a float, in a ghost catch-up message.
/// </summary>
public class EMCarGhostCatchUp : EntityMessage
{
	public EMCarGhostCatchUp(Entity from, Entity to, float lead) : base(from, to)
	{
		Lead = lead;
	}

	public float Lead { get; private set; }
}

/// <summary>
/// Sent by a bumper with no target, so it reaches every entity.
/// </summary>
public class EMPachinkoBump : EntityMessage
{
	public EMPachinkoBump(PachinkoBumper bumper) : base(bumper, null)
	{
	}
}

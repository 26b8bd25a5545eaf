/// <summary>
/// Sent by a detector with no target, carrying a container type to every entity.
/// </summary>
public class EMPachinkoUnlock : EntityMessage
{
	public EMPachinkoUnlock(PachinkoDetector detector, ContainerType containerType) : base(detector, null)
	{
		ContainerType = containerType;
	}

	public ContainerType ContainerType { get; private set; }
}

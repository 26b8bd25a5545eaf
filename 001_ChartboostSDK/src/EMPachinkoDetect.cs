/*
 * Sent by a detector with no target, so every entity gets the position it carries.
 */
using UnityEngine;

public class EMPachinkoDetect : EntityMessage
{
	public EMPachinkoDetect(PachinkoDetector detector, Vector3 position) : base(detector, null)
	{
		Position = position;
	}

	public Vector3 Position { get; private set; }
}

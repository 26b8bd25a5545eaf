/*
 * Carries a landing's stunt events; the list passed in is kept, not copied.
 */
using System.Collections.Generic;

public class EMCarLandingStunt : EntityMessage
{
	public EMCarLandingStunt(Entity from, Entity to, List<StuntEvent> stuntEvents) : base(from, to)
	{
		StuntEvents = stuntEvents;
	}

	public List<StuntEvent> StuntEvents { get; private set; }
}

/// <summary>
/// A message between entities. Send hands it to its target, or to every entity when it has none,
/// then to the GameEvents listeners.
/// </summary>
public class EntityMessage
{
	public EntityMessage(Entity from, Entity to)
	{
		From = from;
		To = to;
	}

	public Entity From { get; private set; }
	public Entity To { get; private set; }

	public static void Send(EntityMessage message)
	{
		if (message.To != null)
		{
			message.To.OnMessage(message);
		}
		else
		{
			foreach (Entity entity in Entity.All.ToArray())
			{
				if (entity != null)
				{
					entity.OnMessage(message);
				}
			}
		}
		GameEvents.OnEntityMessage(message);
	}
}

using System.Collections;

/// <summary>
/// The game server's account: its internal id and the id shown to the player.
/// </summary>
public class ValnevexIdentity
{
	public readonly string ValnevexId;
	public readonly string PublicId;

	public ValnevexIdentity(Hashtable data)
	{
		ValnevexId = (string)data["ValnevexId"];
		PublicId = (string)data["PublicId"];
	}
}

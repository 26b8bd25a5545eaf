using System.Collections;

/// <summary>
/// One analytics record as sent to the game server.
/// </summary>
public class ValnevexEventData
{
	public Hashtable Data { get; set; }

	public ValnevexEventData(Hashtable data)
	{
		Data = data;
	}
}

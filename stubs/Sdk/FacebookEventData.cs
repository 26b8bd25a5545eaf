// Stand-in for the Facebook SDK's app event data (name, value to sum, parameters).
using System.Collections.Generic;

public class FacebookEventData
{
	public string Name;
	public float? FloatValue;
	public Dictionary<string, object> Parameters;
}

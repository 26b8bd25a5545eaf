using System;

/// <summary>
/// Asks the server whether this version of the game may still be played.
/// </summary>
public static class BackendVersionApiClient
{
	public static void CheckVersion(string version, Action<VersionStatusEnum> onChecked, Action<string> onError)
	{
		BackendApiClient.Instance.Request("GET", "/rest/version?version=" + Uri.EscapeDataString(version), null,
			data => onChecked((VersionStatusEnum)Enum.Parse(typeof(VersionStatusEnum), (string)data["Status"])), onError);
	}
}

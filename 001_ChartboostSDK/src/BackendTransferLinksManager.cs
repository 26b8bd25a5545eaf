using System;
using System.Collections;

/// <summary>
/// Moves the device and social links of another account to the session's account.
/// </summary>
public class BackendTransferLinksManager : DontDestroyAutoSingleton<BackendTransferLinksManager>
{
	public static event Action TransferLinksCompletedEvent;
	public static event Action<string> TransferLinksErrorEvent;

	public void DeleteLinks(string valnevexId)
	{
		Hashtable request = new Hashtable();
		request["FromValnevexId"] = valnevexId;
		BackendApiClient.Instance.Request("POST", "/rest/transferlinks", request.toJson(),
			data =>
			{
				if (TransferLinksCompletedEvent != null) TransferLinksCompletedEvent();
			},
			error =>
			{
				if (TransferLinksErrorEvent != null) TransferLinksErrorEvent(error);
			});
	}
}

using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Opens another app by its scheme, or its store page when the device can't launch it.
/// Data: {Scheme, StoreURL}; onDone gets whether the app was launched.
/// </summary>
public class ExternalAppLauncher : AutoSingleton<ExternalAppLauncher>
{
	public void LaunchOrStoreRedirect(Hashtable data, Action<bool> onDone)
	{
		bool launched = NativeAppLauncher.Launch(data["Scheme"] as string);
		if (!launched)
		{
			Application.OpenURL(data["StoreURL"] as string);
		}
		if (onDone != null)
		{
			onDone(launched);
		}
	}
}

using UnityEngine;

/// <summary>
/// An AutoSingleton whose object survives scene loads.
/// </summary>
public class DontDestroyAutoSingleton<T> : AutoSingleton<T> where T : MonoBehaviour
{
	internal override bool KeepOnLoad
	{
		get { return true; }
	}
}

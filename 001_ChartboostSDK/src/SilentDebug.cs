using UnityEngine;

/// <summary>
/// Warnings that are logged only, never raised.
/// </summary>
public static class SilentDebug
{
	public static void LogWarning(string message, Object context = null)
	{
		Debug.LogWarning(message, context);
	}
}

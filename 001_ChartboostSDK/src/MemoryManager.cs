using System.Collections;
using UnityEngine;

/// <summary>
/// Unloads unused assets once, a moment after the last of a burst of requests.
/// </summary>
public class MemoryManager : AutoSingleton<MemoryManager>
{
	private const float Delay = 1f;

	private float _unloadTime = -1f;

	public void DelayUnloadUnusedAssets()
	{
		if (_unloadTime < 0f)
		{
			StartCoroutine(UnloadCR());
		}
		_unloadTime = Time.realtimeSinceStartup + Delay;
	}

	private IEnumerator UnloadCR()
	{
		yield return null;
		while (Time.realtimeSinceStartup < _unloadTime)
		{
			yield return null;
		}
		_unloadTime = -1f;
		Resources.UnloadUnusedAssets();
	}
}

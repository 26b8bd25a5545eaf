using System;
using System.Collections;
using UnityEngine;

public static class MonoBehaviourExtension
{
	/// <summary>
	/// Runs the action after the given seconds of game time.
	/// </summary>
	public static Coroutine After(this MonoBehaviour behaviour, float seconds, Action action)
	{
		return behaviour.StartCoroutine(AfterCR(seconds, action));
	}

	/// <summary>
	/// Runs the action on the next frame.
	/// </summary>
	public static Coroutine YieldAndExecute(this MonoBehaviour behaviour, Action action)
	{
		return behaviour.StartCoroutine(YieldAndExecuteCR(action));
	}

	private static IEnumerator AfterCR(float seconds, Action action)
	{
		yield return new WaitForSeconds(seconds);
		action();
	}

	private static IEnumerator YieldAndExecuteCR(Action action)
	{
		yield return null;
		action();
	}
}

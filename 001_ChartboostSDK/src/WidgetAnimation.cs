using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A widget made from an animation prefab whose placeholders are swapped for live objects. Play
/// shows the hidden parts halfway through the duration and raises AnimationCompletedEvent at its
/// end.
/// </summary>
public class WidgetAnimation : MetroWidget
{
	public float duration = 2f;

	public event Action AnimationCompletedEvent;

	protected static T CreateWidget<T>(string prefabPath) where T : WidgetAnimation
	{
		GameObject go = (GameObject)Instantiate(Resources.Load(prefabPath));
		return go.GetComponent<T>();
	}

	/// <summary>
	/// Puts the new object where the placeholder was (parent, position, rotation, scale) and
	/// destroys the placeholder.
	/// </summary>
	protected void ReplaceGameObject(GameObject placeholder, GameObject replacement)
	{
		Transform from = placeholder.transform;
		Transform to = replacement.transform;
		to.SetParent(from.parent, false);
		to.localPosition = from.localPosition;
		to.localRotation = from.localRotation;
		to.localScale = from.localScale;
		Destroy(placeholder);
	}

	public virtual void Play()
	{
		StartCoroutine(PlayCR());
	}

	private IEnumerator PlayCR()
	{
		yield return new WaitForSeconds(duration / 2f);
		foreach (Transform child in transform)
		{
			child.gameObject.SetActive(true);
		}
		yield return new WaitForSeconds(duration / 2f);
		if (AnimationCompletedEvent != null)
		{
			AnimationCompletedEvent();
		}
	}
}

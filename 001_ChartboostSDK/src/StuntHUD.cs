/*
 * A camera-parented label that SetText fills on each StuntsLandedEvent; a numbered coroutine
 * clears it unless a newer batch came, and GameOverEvent destroys the widget, whose Cleanup
 * unsubscribes both events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// In stunt modes, shows the stunts of each landing over the track for two seconds; it goes away
/// with the run.
/// </summary>
public class StuntHUD : MetroWidget
{
	private MetroLabel _label;
	/// <summary>
	/// Counts the batches shown; each clear coroutine carries the count it started with.
	/// </summary>
	private int _shown;

	public static StuntHUD Create(bool show)
	{
		if (!show)
		{
			return null;
		}
		return new GameObject(typeof(StuntHUD).ToString()).AddComponent<StuntHUD>().Setup();
	}

	private StuntHUD Setup()
	{
		// Parented to the camera so the label moves with the view.
		transform.parent = Camera.transform;
		_label = MetroLabel.Create(string.Empty);
		Add(_label);
		Layout(new Rect(-Camera.HalfScreenWidth, Camera.HalfScreenHeight * 0.2f, Camera.ScreenWidth, 1f));
		transform.localPosition = new Vector3(0f, Camera.HalfScreenHeight * 0.25f, -Camera.transform.position.z + 4f);
		GameEvents.StuntsLandedEvent += OnStuntsLanded;
		GameEvents.GameOverEvent += OnGameOver;
		return this;
	}

	protected override void Cleanup()
	{
		GameEvents.StuntsLandedEvent -= OnStuntsLanded;
		GameEvents.GameOverEvent -= OnGameOver;
		base.Cleanup();
	}

	private void OnGameOver(RoadTripGameStats stats, GameSetup setup)
	{
		Destroy();
	}

	private void OnStuntsLanded(List<StuntEvent> stunts)
	{
		_label.SetText(string.Join(" + ", stunts.ConvertAll(s => s.ToString()).ToArray()));
		// Example: batches at 0 s and 1.5 s give counts 1 and 2; the first coroutine wakes at 2 s,
		// sees 2 and keeps the text, the second clears it at 3.5 s.
		StartCoroutine(ClearCR(++_shown));
	}

	private IEnumerator ClearCR(int shown)
	{
		yield return new WaitForSeconds(2f);
		if (shown == _shown)
		{
			_label.SetText(string.Empty);
		}
	}
}

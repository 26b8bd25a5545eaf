/*
 * Turns touch and keyboard input into tilt and slam flags that are refreshed each physics step; a
 * quick downward swipe sets a latch, and the next FixedUpdate turns it into one step of slamming.
 */
using System.Collections;
using UnityEngine;

public class PlayerInputController : CarInputController
{
	private float _slamDistance;
	
	private bool _slamTriggered;

	public void Awake()
	{
		// The threshold scales with screen height, so it is -40 at 960 pixels and -80 at 1920.
		_slamDistance = -40 * (Screen.height / 960.0f);
	}

	public void Start()
	{
		AutoSingleton<InputManager>.Instance.FingerEvent += OnFinger;
	}

	public void OnDestroy()
	{
		if (AutoSingleton<InputManager>.IsCreated())
			AutoSingleton<InputManager>.Instance.FingerEvent -= OnFinger;
	}

	private void OnFinger(Finger finger)
	{
		_inputOnce = true;
		StartCoroutine(WatchFingerCR(finger));
	}

	private IEnumerator WatchFingerCR(Finger finger)
	{
		while (!finger.IsFinished())
		{
			// A slam needs the y delta below the threshold while the finger's Duration is under
			// 0.25.
			if (finger.DeltaPosition.y < _slamDistance && finger.Duration < 0.25f)
			{
				_slamTriggered = true;
				break;
			}

			yield return null;
		}
	}

	private void CheckTilt()
	{
		_tilting = false;

		var touches = AutoSingleton<InputManager>.Instance.GetTouches();
		foreach (var touch in touches)
		{
			if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
				_tilting = true;
		}

		// Any touch that is not ended or cancelled, or one of these held keys, counts as tilting.
		_tilting |= Input.GetKey(KeyCode.LeftArrow) ||
						 Input.GetKey(KeyCode.A) ||
						 Input.GetKey(KeyCode.Return);
	}

	private void CheckSlam()
	{
		if (_slamTriggered)
		{
			_slamming = true;
			_slamTriggered = false;
		}
		else
			_slamming = false;

		_slamming |= Input.GetKey(KeyCode.Space)
			|| Input.GetKey(KeyCode.DownArrow);
	}

	void FixedUpdate()
	{
		CheckTilt();
		CheckSlam();
	}
}

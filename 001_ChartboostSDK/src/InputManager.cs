/*
 * Copies Unity's touches into FakeTouch values at most once per frame, on whichever of Update,
 * GetTouches or IsTouching comes first, and tracks one Finger per finger id across frames.
 * FingerEvent fires only after the whole frame is processed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The frame's touches, read from Input once a frame, and the fingers behind them: FingerEvent
/// tells of each finger that comes down.
/// </summary>
public class InputManager : AutoSingleton<InputManager>
{
	private readonly List<FakeTouch> _touches = new List<FakeTouch>();
	private readonly Dictionary<int, Finger> _fingers = new Dictionary<int, Finger>();
	private int _frame = -1;

	public event Action<Finger> FingerEvent;

	public List<FakeTouch> GetTouches()
	{
		Refresh();
		return _touches;
	}

	public bool IsTouching()
	{
		Refresh();
		return _touches.Count > 0;
	}

	private void Update()
	{
		Refresh();
	}

	internal void Refresh()
	{
		if (_frame == Time.frameCount)
		{
			return;
		}
		_frame = Time.frameCount;
		_touches.Clear();
		List<Finger> down = new List<Finger>();
		HashSet<int> seen = new HashSet<int>();
		foreach (Touch touch in Input.touches)
		{
			_touches.Add(new FakeTouch(touch));
			seen.Add(touch.fingerId);
			Finger finger;
			// A Began phase, or an id first seen mid-press, starts a new Finger, and any old
			// Finger under that id is finished first.
			if (touch.phase == TouchPhase.Began || !_fingers.TryGetValue(touch.fingerId, out finger))
			{
				if (_fingers.TryGetValue(touch.fingerId, out finger))
				{
					finger.Finish();
				}
				finger = new Finger(this, touch);
				_fingers[touch.fingerId] = finger;
				down.Add(finger);
			}
			finger.Update(touch);
		}
		// The keys are copied because entries are removed during the loop.
		foreach (int id in new List<int>(_fingers.Keys))
		{
			if (!seen.Contains(id))
			{
				_fingers[id].Finish();
				_fingers.Remove(id);
			}
		}
		if (FingerEvent != null)
		{
			foreach (Finger finger in down)
			{
				FingerEvent(finger);
			}
		}
	}
}

using UnityEngine;

/// <summary>
/// A finger from the frame it touches the screen until it is lifted: how long it has been down
/// and how far it has moved (screen pixels) since.
/// </summary>
public class Finger
{
	private readonly InputManager _manager;
	private readonly float _startTime;
	private readonly Vector2 _start;
	private Vector2 _position;
	private float _endTime = -1f;

	public int Id { get; private set; }

	internal Finger(InputManager manager, Touch touch)
	{
		_manager = manager;
		Id = touch.fingerId;
		_start = _position = touch.position;
		_startTime = Time.unscaledTime;
	}

	internal void Update(Touch touch)
	{
		_position = touch.position;
		if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
		{
			Finish();
		}
	}

	internal void Finish()
	{
		if (_endTime < 0f)
		{
			_endTime = Time.unscaledTime;
		}
	}

	public Vector2 DeltaPosition
	{
		get
		{
			_manager.Refresh();
			return _position - _start;
		}
	}

	public float Duration
	{
		get
		{
			_manager.Refresh();
			return (_endTime < 0f ? Time.unscaledTime : _endTime) - _startTime;
		}
	}

	public bool IsFinished()
	{
		_manager.Refresh();
		return _endTime >= 0f;
	}
}

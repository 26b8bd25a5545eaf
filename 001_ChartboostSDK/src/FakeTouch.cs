using UnityEngine;

/// <summary>
/// One touch of the current frame, as InputManager hands it out (screen pixels).
/// </summary>
public class FakeTouch
{
	public int fingerId;
	public Vector2 position;
	public Vector2 deltaPosition;
	public TouchPhase phase;

	public FakeTouch(Touch touch)
	{
		fingerId = touch.fingerId;
		position = touch.position;
		deltaPosition = touch.deltaPosition;
		phase = touch.phase;
	}
}

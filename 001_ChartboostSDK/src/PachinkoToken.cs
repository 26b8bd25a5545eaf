using System;
using UnityEngine;

/// <summary>
/// A pachinko ball (Rigidbody2D and Collider2D on the same object). Once it falls below the GUI
/// camera's view it raises OutOfBoundsEvent, once.
/// </summary>
public class PachinkoToken : MonoBehaviour
{
	public event Action<PachinkoToken> OutOfBoundsEvent;

	private bool _outOfBounds;

	private void FixedUpdate()
	{
		Camera camera = PrefabSingleton<CameraGUI>.Instance.Camera;
		if (!_outOfBounds && transform.position.y < camera.transform.position.y - camera.orthographicSize - 1f)
		{
			_outOfBounds = true;
			if (OutOfBoundsEvent != null)
			{
				OutOfBoundsEvent(this);
			}
		}
	}
}

/*
 * Follows a target with an orthographic camera. Each late update places the target a quarter of
 * the view width left of centre, eases the height towards two units above it, and adds a shake
 * that fades over its duration.
 */
using UnityEngine;

/// <summary>
/// The orthographic game camera: keeps its target in the left part of the view, eases after it
/// vertically, and shakes on demand.
/// </summary>
public class CameraGame : PrefabSingleton<CameraGame>
{
	public Transform _target;

	private Camera _camera;
	private float _shakeAmount;
	private Duration _shake;

	protected override void OnAwake()
	{
		_camera = GetComponent<Camera>();
		if (_camera == null)
		{
			_camera = gameObject.AddComponent<Camera>();
			_camera.orthographic = true;
			_camera.orthographicSize = 12f;
		}
		transform.position = new Vector3(0f, 0f, -100f);
	}

	public void SetTarget(Transform target)
	{
		_target = target;
	}

	public void Shake(float amount, float duration)
	{
		_shakeAmount = amount;
		_shake = new Duration(duration);
	}

	public bool IsLeftOfScreen(float x)
	{
		return _camera.WorldToViewportPoint(new Vector3(x, transform.position.y, 0f)).x < 0f;
	}

	private void LateUpdate()
	{
		if (_target != null)
		{
			Vector3 p = transform.position;
			// For example, size 12 and aspect 1.5 give a half width of 18, so the camera sits 9
			// units right of the target.
			p.x = _target.position.x + _camera.orthographicSize * _camera.aspect * 0.5f;
			p.y = Mathf.Lerp(p.y, _target.position.y + 2f, 5f * Time.deltaTime);
			if (_shake != null && !_shake.IsDone())
			{
				p += (Vector3)(Random.insideUnitCircle * _shakeAmount * (1f - _shake.Value01()));
			}
			transform.position = new Vector3(p.x, p.y, -100f);
		}
	}
}

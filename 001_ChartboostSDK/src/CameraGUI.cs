using UnityEngine;

/// <summary>
/// Orthographic camera that shows the Metro pages: the screen is ten GUI units high and centred
/// on the world origin. It draws only the GUI layer; viewports add their own cameras.
/// </summary>
public class CameraGUI : PrefabSingleton<CameraGUI>
{
	private const float HalfHeight = 5f;

	private Camera _camera;

	public Camera Camera { get { return _camera; } }
	public float ScreenHeight { get { return 2f * _camera.orthographicSize; } }
	public float ScreenWidth { get { return ScreenHeight * Screen.width / Screen.height; } }
	public float HalfScreenHeight { get { return ScreenHeight / 2f; } }
	public float HalfScreenWidth { get { return ScreenWidth / 2f; } }

	protected override void OnAwake()
	{
		_camera = GetComponent<Camera>();
		if (_camera == null)
		{
			_camera = gameObject.AddComponent<Camera>();
			_camera.orthographic = true;
			_camera.orthographicSize = HalfHeight;
			_camera.cullingMask = 1 << MetroWidget.GuiLayer;
			_camera.clearFlags = CameraClearFlags.Depth;
			_camera.depth = 10f;
			_camera.nearClipPlane = 0.1f;
			_camera.farClipPlane = 100f;
			transform.position = new Vector3(0f, 0f, -50f);
		}
	}
}

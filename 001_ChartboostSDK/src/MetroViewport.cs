using UnityEngine;

/// <summary>
/// Clips its children: they go on their own layer, which only this viewport's camera draws, and
/// that camera covers exactly the viewport's zone of the screen.
/// </summary>
public class MetroViewport : MetroWidget
{
	private int _viewLayer;
	private Camera _viewCamera;

	public static MetroViewport Create(int layer)
	{
		return Create(MetroStyle.Default, layer);
	}

	public static MetroViewport Create(MetroStyle style, int layer)
	{
		GameObject go = new GameObject(typeof(MetroViewport).ToString());
		MetroViewport viewport = go.AddComponent<MetroViewport>();
		viewport._viewLayer = layer;
		viewport.ChangeStyle(style);
		GameObject cameraGO = new GameObject("ViewportCamera");
		cameraGO.transform.SetParent(go.transform, false);
		viewport._viewCamera = cameraGO.AddComponent<Camera>();
		viewport._viewCamera.orthographic = true;
		viewport._viewCamera.cullingMask = 1 << layer;
		viewport._viewCamera.clearFlags = CameraClearFlags.Depth;
		return viewport;
	}

	internal override int ChildLayer()
	{
		return _viewLayer;
	}

	public override void Layout(Rect zone)
	{
		base.Layout(zone);
		UpdateCamera();
	}

	private void LateUpdate()
	{
		UpdateCamera();
	}

	protected override void SetVisible(bool visible)
	{
		base.SetVisible(visible);
		_viewCamera.enabled = visible;
	}

	/// <summary>
	/// Whether a world point is inside the part of the screen this viewport shows.
	/// </summary>
	internal bool Shows(Vector2 worldPoint)
	{
		return WorldRect().Contains(worldPoint);
	}

	private void UpdateCamera()
	{
		Camera gui = Camera.Camera;
		Rect w = WorldRect();
		Vector3 min = gui.WorldToViewportPoint(new Vector3(w.xMin, w.yMin, 0f));
		Vector3 max = gui.WorldToViewportPoint(new Vector3(w.xMax, w.yMax, 0f));
		_viewCamera.rect = Rect.MinMaxRect(min.x, min.y, max.x, max.y);
		_viewCamera.orthographicSize = Mathf.Max(0.001f, w.height / 2f);
		_viewCamera.nearClipPlane = gui.nearClipPlane;
		_viewCamera.farClipPlane = gui.farClipPlane;
		_viewCamera.depth = gui.depth + 1f;
		_viewCamera.transform.position = new Vector3(w.center.x, w.center.y, gui.transform.position.z);
	}
}

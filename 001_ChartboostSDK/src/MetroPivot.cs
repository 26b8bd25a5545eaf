using UnityEngine;

/// <summary>
/// Holds its children moved by an offset (z towards the camera lifts them over their neighbours).
/// </summary>
public class MetroPivot : MetroWidget
{
	public static MetroPivot Create(Vector3 offset)
	{
		GameObject go = new GameObject(typeof(MetroPivot).ToString());
		MetroPivot pivot = go.AddComponent<MetroPivot>();
		pivot._container.localPosition = offset;
		return pivot;
	}

	internal override void Init()
	{
		_container = new GameObject("Pivot").transform;
		_container.gameObject.layer = gameObject.layer;
		_container.SetParent(transform, false);
	}
}

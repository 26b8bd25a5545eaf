using UnityEngine;

/// <summary>
/// World bounds of the renderers under a transform (a zero box at its position when it has none).
/// </summary>
public static class RendererBounds
{
	public static Bounds ComputeBounds(Transform root)
	{
		Bounds bounds = new Bounds(root.position, Vector3.zero);
		bool first = true;
		foreach (Renderer r in root.GetComponentsInChildren<Renderer>())
		{
			if (first)
			{
				bounds = r.bounds;
				first = false;
			}
			else
			{
				bounds.Encapsulate(r.bounds);
			}
		}
		return bounds;
	}
}

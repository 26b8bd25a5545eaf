using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One stretch of ground: points in world space, ordered by x.
/// </summary>
public class Curve : MonoBehaviour
{
	private List<Vector3> _points;

	public static Curve Create(Transform parent, List<Vector3> points)
	{
		GameObject go = new GameObject("Curve");
		go.transform.parent = parent;
		go.layer = GameSettings.GroundLayer;
		Curve curve = go.AddComponent<Curve>();
		curve._points = points;
		return curve;
	}

	public List<Vector3> GetPoints()
	{
		return _points;
	}

	/// <summary>
	/// The indices of the two neighbouring points whose x span holds x (the first or last pair
	/// when x lies outside).
	/// </summary>
	public void GetPointsAround(List<Vector3> points, float x, out int left, out int right)
	{
		int lo = 0, hi = points.Count - 1;
		while (hi - lo > 1)
		{
			int mid = (lo + hi) / 2;
			if (points[mid].x <= x)
			{
				lo = mid;
			}
			else
			{
				hi = mid;
			}
		}
		left = lo;
		right = hi;
	}

	/// <summary>
	/// Ground height at x, along the straight segments between the points.
	/// </summary>
	public float GetRealCurveHeight(float x)
	{
		int l, r;
		GetPointsAround(_points, x, out l, out r);
		return Mathf.Lerp(_points[l].y, _points[r].y, Mathf.InverseLerp(_points[l].x, _points[r].x, x));
	}
}

/*
 * Groups ground items under one prefab instance and lays them along a curve. Create loads each
 * prefab path once into a shared lookup and spawns a copy parked out of the world. Awake records
 * each item's local offset and sets it to the off layer. Setup then moves the group to a curve
 * point, fits every item to the ground and only afterwards enables the colliders.
 */
using UnityEngine;
using System.Collections.Generic;

public class GroundItemSequence : MonoBehaviour
{
	Transform _transform;
	List<GroundItem> _groundItems;
	List<Vector3> _localPositions;

	public static GroundItemSequence Create(GroundItemSequenceConfig gisc, Transform parent, Dictionary<string, GameObject> prefabsLookup)
	{
		string file = gisc.Prefab;
		
		GameObject prefab = null;
		if (prefabsLookup.ContainsKey(file))
			prefab = prefabsLookup[file];
		else
		{
			prefab = Resources.Load<GameObject>(file);
			// A failed load is cached as null too, so later calls for that path also return null.
			prefabsLookup.Add(file, prefab);
		}

		if (prefab != null)
		{
			GameObject go = Instantiate(prefab);
			if (go != null)
			{
				go.transform.parent = parent;
				go.transform.position = GameSettings.OutOfWorldVector;
				return go.AddComponent<GroundItemSequence>();
			}
		}

		return null;
	}

	void Awake()
	{
		_transform = transform;

		_groundItems = new List<GroundItem>(GetComponentsInChildren<GroundItem>());

		// _localPositions matches _groundItems by index, and Setup relies on that.
		_localPositions = new List<Vector3>();
		foreach (GroundItem gi in _groundItems)
		{
			_localPositions.Add(gi.transform.localPosition);
			gi.gameObject.layer = GameSettings.GroundItemOffLayer;
		}
	}

	public Bounds GetBounds()
	{
		return RendererBounds.ComputeBounds(_transform);
	}

	public float GetMaxGIDistance()
	{
		float d = 0f;
		// Returns the largest world x of any item; because it starts at 0, it is never negative.
		_groundItems.ForEach(gi => d = Mathf.Max(d, gi.Position.x));
		return d;
	}
	
	Vector3 ComputeNormal(List<Vector3> points, int a, int b)
	{
		Vector3 v = points[b] - points[a];
		return new Vector3(-v.y, v.x, 0).normalized;
	}

	public void Setup(Curve curve, int startPt)
	{
		foreach (GroundItem gi in _groundItems)
			if (gi.Collider != null)
				gi.Collider.enabled = false;

		// compute ground projection curve points

		List<Vector3> curvePoints = curve.GetPoints();

		_transform.position = curvePoints[startPt];

		for (int i = 0; i < _groundItems.Count; i++)
		{
			GroundItem gi = _groundItems[i];

			if (gi._alignWithGround)
			{
				int leftCurvePoint, rightCurvePoint;
				float worldX = _transform.position.x + _localPositions[i].x;
				curve.GetPointsAround(curvePoints, worldX, out leftCurvePoint, out rightCurvePoint);
				// Example: neighbours (0,0) and (10,5) with worldX 4 give t = 0.4 and worldY = 2.
				// The item sits its local y offset above that and is turned to the segment's
				// normal.
				float t = Mathf.InverseLerp(curvePoints[leftCurvePoint].x, curvePoints[rightCurvePoint].x, worldX);
				float worldY = Mathf.Lerp(curvePoints[leftCurvePoint].y, curvePoints[rightCurvePoint].y, t);
				Vector3 normal = ComputeNormal(curvePoints, leftCurvePoint, rightCurvePoint);
				
				gi.Position = new Vector3(worldX, worldY + _localPositions[i].y, _localPositions[i].z);
				gi.Rotation = Quaternion.LookRotation(Vector3.forward, normal);
			}
			else
			{
				Bounds bounds = gi.GetBounds();

				float minX = bounds.min.x;
				float maxX = bounds.max.x;
				float leftCurveHeight = curve.GetRealCurveHeight(minX);
				float rightCurveHeight = curve.GetRealCurveHeight(maxX);
				
				Vector3 p = gi.Position;
				// Unaligned items are only lowered, never raised: y becomes the lowest of the
				// item's own height and the curve heights under both edges of its bounds.
				p.y = Mathf.Min(p.y, leftCurveHeight, rightCurveHeight);
				gi.Position = p;
				gi.Rotation = Quaternion.identity;
			}
		}

		foreach (GroundItem gi in _groundItems)
		{
			if (gi.Collider != null)
			{
				gi.Collider.enabled = true;
				gi.gameObject.layer = GameSettings.GroundItemOnLayer;
			}
		}
	}
}

/*
 * Base for items placed along the ground. Awake caches the transform and uses the existing
 * collider, or adds a trigger box fitted to the renderers when there is none. The properties read
 * and write the cached transform.
 */
using UnityEngine;

public class GroundItem : MonoBehaviour
{
	Transform _transform;
	public bool _alignWithGround = true;
	public Collider Collider { get; private set; }

	void Awake()
	{
		_transform = transform;

		Collider = collider;

		if (collider == null)
		{
			BoxCollider bc = gameObject.AddComponent<BoxCollider>();
			bc.isTrigger = true;
			
			Bounds bounds = RendererBounds.ComputeBounds(_transform);
			bc.size = new Vector3(bounds.size.x, bounds.size.y, 1f);
			// The bounds center is in world space, so it is converted to local space at the item's
			// own z.
			bc.center = _transform.InverseTransformPoint(new Vector3(bounds.center.x, bounds.center.y, _transform.position.z));

			Collider = bc;
		}
	}

	public Bounds GetBounds()
	{
		return RendererBounds.ComputeBounds(_transform);
	}

	#region properties

	public Vector3 Position
	{
		get { return _transform.position; }
		set { _transform.position = value; }
	}

	public Quaternion Rotation
	{
		get { return _transform.rotation; }
		set { _transform.rotation = value; }
	}

	public Vector3 Scale
	{
		get { return _transform.localScale; }
		set { _transform.localScale = value; }
	}

	#endregion
}

/*
 * Makes scenery breakable. When a car that has not crashed enters its trigger, some sprites are
 * hidden and others are thrown as physics pieces. The pieces then fade out, and the item is parked
 * out of the world and restored for reuse. Start must run first, because it records the pose that
 * the reset step puts back.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class Breakable : GroundItem
{
	public List<SpriteRenderer> _removeOnBreak;
	public List<SpriteRenderer> _throwOnBreak;
	public bool _addCollidersOnBreak = true;
	float _waitBeforeFadeOut = 5f;
	float _fadeOutDuration = 0.1f;
	public Transform _onBreakFX;
	public BreakableSound _onBreakSound;

	public float _zOnBreak = 10f;
	public float _velocityFactor = 1f;
	public RandomRange _randomX = new RandomRange(2f, 4f);
	public RandomRange _randomY = new RandomRange(1f, 4f);
	public RandomRange _randomAngularVelocity = new RandomRange(-5f, 5f);
	public RandomRange _drag = new RandomRange(0f, 0.1f);

	/// <summary>
	/// These are filled once in Start and read back during reset, so each thrown piece returns to
	/// where it began.
	/// </summary>
	Dictionary<SpriteRenderer, Vector3> _localPositions = new Dictionary<SpriteRenderer, Vector3>();
	Dictionary<SpriteRenderer, Quaternion> _localRotations = new Dictionary<SpriteRenderer, Quaternion>();
	bool _broken = false;

	void Start()
	{
		// Null entries are dropped first, so neither the dictionaries nor the break loop touch a
		// missing renderer.
		_throwOnBreak.RemoveAll(sr => sr == null);

		foreach (SpriteRenderer sr in _throwOnBreak)
		{
			Transform t = sr.transform;
			_localPositions.Add(sr, t.localPosition);
			_localRotations.Add(sr, t.localRotation);

			if (_addCollidersOnBreak && sr.collider == null)
			{
				BoxCollider bc = sr.gameObject.AddComponent<BoxCollider>();
				
				Bounds bounds = sr.bounds;
				// Renderer bounds are in world units while BoxCollider size is local, so dividing
				// by the piece's local scale fits the box to the sprite. For example, a sprite 2
				// units wide at scale 0.5 gets size 4.
				bc.size = new Vector3(bounds.size.x / t.localScale.x, bounds.size.y / t.localScale.y, 1f);
				
				// The collider starts disabled and is only switched on while the piece is flying.
				bc.enabled = false;
			}
		}
	}

	IEnumerator OnTriggerEnter(Collider other)
	{
		// The flag blocks a second break while this coroutine is still running.
		if (_broken)
			yield break;

		CarController cc = other.transform.root.GetComponent<CarController>();
		if (cc == null || cc.IsCrashed())
			yield break;

		{
			_broken = true;
			
			foreach (SpriteRenderer sr in _removeOnBreak)
				sr.enabled = false;
			
			if (_onBreakFX != null)
				PrefabSingleton<GameSpecialFXManager>.Instance.PlayFX(_onBreakFX, Position);

			GameEvents.OnBreakableHit(this);

			Vector3 breakerVelocity = cc.Velocity;

			foreach (SpriteRenderer sr in _throwOnBreak)
			{
				Transform t = sr.transform;
				// Pieces move to _zOnBreak, and FreezePositionZ keeps them on that plane.
				t.position = new Vector3(t.position.x, t.position.y, _zOnBreak);

				Rigidbody rb = sr.gameObject.AddComponent<Rigidbody>();
				rb.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezePositionZ;
				rb.interpolation = RigidbodyInterpolation.Interpolate;
				rb.mass = 0.01f;
				rb.drag = _drag.Pick();
				// Example: with car velocity (20,0,0), factor 1 and picks of 3 and 2, the velocity
				// is (23,2,0).
				rb.velocity = breakerVelocity * _velocityFactor + new Vector3(_randomX.Pick(), _randomY.Pick(), 0);
				rb.angularVelocity = new Vector3(0, 0, _randomAngularVelocity.Pick());

				if (sr.collider != null)
					sr.collider.enabled = true;

				// One piece is released per frame.
				yield return null;
			}
			
			yield return new WaitForSeconds(_waitBeforeFadeOut);

			Duration delay = new Duration(_fadeOutDuration);
			while (!delay.IsDone())
			{
				// Alpha goes from 1 to 0 over _fadeOutDuration.
				Color c = Color.Lerp(Color.white, new Color(1, 1, 1, 0), delay.Value01());
				_throwOnBreak.ForEach(sr => {
					sr.color = c;
				});
				
				yield return null;
			}

			// reset

			Collider.gameObject.layer = GameSettings.GroundItemOffLayer;
			Position = GameSettings.OutOfWorldVector;

			foreach (SpriteRenderer sr in _removeOnBreak)
				sr.enabled = true;
			
			foreach (SpriteRenderer sr in _throwOnBreak)
			{
				Destroy(sr.rigidbody);

				if (sr.collider != null)
					sr.collider.enabled = false;

				sr.transform.localPosition = _localPositions[sr];
				sr.transform.localRotation = _localRotations[sr];

				sr.color = Color.white;
			}
			_broken = false;
		}
	}
}

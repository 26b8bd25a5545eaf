/*
 * On contact with a car that has not crashed, the mine signals the explosion, plays effects and
 * shakes the camera. For 0.1 seconds it then pushes the car upward at a random point left of its
 * center of mass, which also tips it. Afterwards it parks itself out of the world for reuse, or
 * does so at once if the car has no rigidbody.
 */
using UnityEngine;
using System.Collections;

public class Landmine : GroundItem
{
	bool _exploded;

	IEnumerator OnTriggerEnter(Collider other)
	{
		if (_exploded)
			yield break;

		CarController cc = other.transform.root.GetComponent<CarController>();
		if (cc == null || cc.IsCrashed())
			yield break;

		_exploded = true;

		Rigidbody r = cc.rigidbody;
		if (r != null)
		{
			GameEvents.OnEntityMessage(new EMCarMineExplosion(null, null, true));

			yield return new WaitForSeconds(0.05f);

			PrefabSingleton<GameSpecialFXManager>.Instance.PlayMineExplosionFX(Position);

			GameEvents.OnEntityMessage(new EMCarMineExplosion(null, null, false));
			
			PrefabSingleton<CameraGame>.Instance.Shake(1f, 2f);

			Duration delay = new Duration(0.1f);
			while (!delay.IsDone())
			{
				yield return new WaitForFixedUpdate();
				r.AddForceAtPosition(new Vector3(0, Random.Range(15000f, 30000f)), r.worldCenterOfMass + Vector3.left * Random.Range(0.1f, 0.3f));
			}
		}

		Collider.gameObject.layer = GameSettings.GroundItemOffLayer;
		Position = GameSettings.OutOfWorldVector;

		_exploded = false;
	}
}

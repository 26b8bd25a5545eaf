/*
 * When a car that has not crashed touches it, the pickup flies toward the car for 0.1 seconds
 * while shrinking. It then raises the pickup event with its loot ID and amount and parks out of
 * the world at full scale.
 */
using System.Collections;
using UnityEngine;

public class Pickup : GroundItem
{
	public string _lootItemID;
	public int _amount = 1;
	bool _picked = false;

	IEnumerator OnTriggerEnter(Collider other)
	{
		if (_picked)
			yield break;

		CarController carController = other.transform.root.GetComponent<CarController>();
		if (carController == null || carController.IsCrashed())
			yield break;
		
		_picked = true;

		Duration delay = new Duration(0.1f);
		Vector3 from = Position;
		// The flight ends early if the car is gone or crashes, but the pickup event still fires.
		while (!delay.IsDone() && carController != null && !carController.IsCrashed())
		{
			Vector3 to = carController.Position;
			float value01 = delay.Value01();
			
			Position = Vector3.Lerp(from, to, value01);
			Scale = Vector3.one * Mathfx.Hermite(1, 0.5f, value01);
			yield return null;
		}

		GameEvents.OnPickup(this, new LootItemAmount(_lootItemID, _amount));
		
		Collider.gameObject.layer = GameSettings.GroundItemOffLayer;
		Position = GameSettings.OutOfWorldVector;
		Scale = Vector3.one;
		
		_picked = false;
		yield return null;
	}
}

using UnityEngine;

/// <summary>
/// Turns a wheel's visual with the car's speed.
/// </summary>
public class CarWheel : MonoBehaviour
{
	private CarController _car;

	private void Start()
	{
		_car = GetComponentInParent<CarController>();
	}

	private void Update()
	{
		if (_car != null)
		{
			transform.Rotate(0f, 0f, -_car.Velocity.x * Time.deltaTime / _car._wheelRadius * Mathf.Rad2Deg);
		}
	}
}

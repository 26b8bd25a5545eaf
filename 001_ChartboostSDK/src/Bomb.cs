using UnityEngine;

/// <summary>
/// The time bomb riding on the car in timed modes: it counts down the seconds left of the run and
/// blinks for the last five; the run ends at zero.
/// </summary>
public class Bomb : MonoBehaviour
{
	public TextMesh _label;
	public SpriteRenderer _sprite;

	private int _seconds;
	private CarController _car;
	private RoadTripGameStats _stats;

	public void Setup(int seconds, CarController car, RoadTripGameStats stats)
	{
		_seconds = seconds;
		_car = car;
		_stats = stats;
	}

	private void Update()
	{
		if (_stats == null || _car == null || _stats.Loot == null)
		{
			return;
		}
		float left = Mathf.Max(0f, _seconds - _stats.TimeS);
		if (_label != null)
		{
			_label.text = Mathf.CeilToInt(left).ToString();
		}
		if (_sprite != null)
		{
			_sprite.color = left <= 5f && !_car.IsCrashed() && Mathf.Repeat(Time.unscaledTime, 0.5f) < 0.25f ? Color.red : Color.white;
		}
	}
}

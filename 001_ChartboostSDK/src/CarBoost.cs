using System.Collections.Generic;

/// <summary>
/// The boost meter. Landed stunts fill it (more with a better boost rating) and a slam landing
/// fills it and turns it to mega boost; while it holds anything the car boosts and it drains, a
/// full meter in 4 seconds.
/// </summary>
public class CarBoost
{
	private const float DrainPerSecond = 0.25f;

	private CarController _car;
	private CarSetup _setup;
	private float _amount;

	public CarBoost(CarController car, CarSetup setup)
	{
		_car = car;
		_setup = setup;
	}

	public BoostState BoostState { get; private set; }

	public float GetBoost01()
	{
		return _amount;
	}

	public float MaxSpeedFactor
	{
		get { return BoostState == BoostState.megaBoost ? _setup._megaBoostMaxSpeedFactor : BoostState == BoostState.boost ? _setup._boostMaxSpeedFactor : 1f; }
	}

	public float AccelerationFactor
	{
		get { return BoostState == BoostState.megaBoost ? _setup._megaBoostAccelerationFactor : BoostState == BoostState.boost ? _setup._boostAccelerationFactor : 1f; }
	}

	public void AddStunts(List<StuntEvent> stunts)
	{
		Fill(0.1f * _setup._boostExtraFactor * stunts.Count);
		if (BoostState == BoostState.none)
		{
			SetState(BoostState.boost);
		}
	}

	public void MegaBoost()
	{
		Fill(0.25f * _setup._boostExtraFactor);
		SetState(BoostState.megaBoost);
	}

	public void Update(float seconds)
	{
		if (BoostState != BoostState.none)
		{
			_amount -= DrainPerSecond * seconds;
			if (_amount <= 0f)
			{
				Stop();
			}
		}
	}

	public void Stop()
	{
		_amount = 0f;
		SetState(BoostState.none);
	}

	private void Fill(float amount)
	{
		_amount = UnityEngine.Mathf.Min(1f, _amount + amount);
	}

	private void SetState(BoostState state)
	{
		BoostState previous = BoostState;
		if (previous == state)
		{
			return;
		}
		BoostState = state;
		CarFX fx = _car.GetComponent<CarFX>();
		if (fx != null)
		{
			if (state == BoostState.none)
			{
				fx.RemoveBoostFX();
			}
			else
			{
				fx.AddBoostFX();
			}
		}
		EntityMessage.Send(new EMCarBoostStateChange(_car, null, previous, state));
	}
}

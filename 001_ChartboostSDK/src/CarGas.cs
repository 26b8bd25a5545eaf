/// <summary>
/// The car's tank: full at the start of a run, burnt while the car drives, filled up again by a gas
/// pickup.
/// </summary>
public class CarGas
{
	private float _full;
	private float _amount;

	public CarGas(float full)
	{
		_full = full;
		_amount = full;
	}

	public bool IsEmpty
	{
		get { return _amount <= 0f; }
	}

	public float GetGas01()
	{
		return _full > 0f ? _amount / _full : 0f;
	}

	public void Use(float amount)
	{
		_amount = UnityEngine.Mathf.Max(0f, _amount - amount);
	}

	public void Fill()
	{
		_amount = _full;
	}
}

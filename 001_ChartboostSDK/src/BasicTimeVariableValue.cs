using System;
using System.Collections;

/// <summary>
/// An amount set at a time that then moves by Slope units a second until it reaches MaxValue
/// (Slope above 0: the gas) or MinValue (below 0: a repair price). Read in whole steps of Step,
/// rounded down or up. A value already past its bound stays where it is.
/// </summary>
public class BasicTimeVariableValue : CustomDataNode<BasicTimeVariableValue>
{
	private readonly LongDataNode _time;
	private readonly IntDataNode _value;
	private readonly IntDataNode _minValue;
	private readonly IntDataNode _maxValue;
	private float _slope;
	private float _step;
	private bool _roundDown;

	public BasicTimeVariableValue() : this(0L, 0, 0, 0, 0f, 1f, true)
	{
	}

	public BasicTimeVariableValue(long timeMs, int value, int minValue, int maxValue, float slope, float step, bool roundDown)
		: base(false)
	{
		_time = AddChild("Time", new LongDataNode(timeMs, false));
		_value = AddChild("Value", new IntDataNode(value, false));
		_minValue = AddChild("MinValue", new IntDataNode(minValue, false));
		_maxValue = AddChild("MaxValue", new IntDataNode(maxValue, false));
		_slope = slope;
		_step = step;
		_roundDown = roundDown;
	}

	#region Properties

	public float Slope
	{
		get { return _slope; }
		set
		{
			if (value != _slope)
			{
				SetValue(Eval());
				_slope = value;
			}
		}
	}

	public int MaxValue
	{
		get { return _maxValue.Value; }
		set
		{
			if (value != _maxValue.Value)
			{
				SetValue(Eval());
				_maxValue.Value = value;
			}
		}
	}

	public int MinValue
	{
		get { return _minValue.Value; }
	}

	#endregion

	public int Eval()
	{
		return Eval(DateTimeExtensions.currentTimeMillis());
	}

	public int Eval(long nowMs)
	{
		double steps = Raw(nowMs) / _step;
		return (int)((_roundDown ? Math.Floor(steps + 1e-6) : Math.Ceiling(steps - 1e-6)) * _step);
	}

	/// <summary>
	/// Sets the amount now, keeping the time already run towards the next step.
	/// </summary>
	public void SetValue(int value)
	{
		long now = DateTimeExtensions.currentTimeMillis();
		double progressMs = _slope != 0f ? (Raw(now) - Eval(now)) / _slope * 1000.0 : 0.0;
		_value.Value = value;
		_time.Value = now - (long)progressMs;
	}

	private double Raw(long nowMs)
	{
		double v = _value.Value;
		double moved = _slope * Math.Max(0L, nowMs - _time.Value) / 1000.0;
		if (_slope > 0f && v < _maxValue.Value)
		{
			return Math.Min(_maxValue.Value, v + moved);
		}
		if (_slope < 0f && v > _minValue.Value)
		{
			return Math.Max(_minValue.Value, v + moved);
		}
		return v;
	}

	#region Serialization

	public override object ToJsonData()
	{
		Hashtable data = ToJsonHashtableData();
		data["Slope"] = (double)_slope;
		data["Step"] = (double)_step;
		data["RoundDown"] = _roundDown;
		return data;
	}

	public override void ApplyJsonData(object data)
	{
		base.ApplyJsonData(data);
		Hashtable table = data as Hashtable;
		_slope = table.ExtractFloat("Slope", _slope);
		_step = table.ExtractFloat("Step", _step);
		_roundDown = table.ExtractBool("RoundDown", _roundDown);
	}

	#endregion
}

using System.Collections.Generic;

/// <summary>
/// A leaf node holding one value; setting a different value is a change.
/// </summary>
public abstract class ValueDataNode<N, V> : DataNode<N> where N : ValueDataNode<N, V>
{
	private V _value;

	protected ValueDataNode(V value, bool logWarnings) : base(logWarnings)
	{
		_value = value;
		Adopt(value);
	}

	public V Value
	{
		get { return _value; }
		set
		{
			if (EqualityComparer<V>.Default.Equals(_value, value))
			{
				return;
			}
			_value = value;
			Adopt(value);
			PropagateChangeEvent();
		}
	}

	public override object ToJsonData()
	{
		return _value;
	}

	private void Adopt(V value)
	{
		IDataNode node = value as IDataNode;
		if (node != null)
		{
			node.Init(this);
		}
	}
}

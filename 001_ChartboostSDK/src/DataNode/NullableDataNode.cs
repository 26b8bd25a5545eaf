/// <summary>
/// Holds a node or null; data is applied to the held node, which is made first when there is none.
/// </summary>
public class NullableDataNode<T> : ValueDataNode<NullableDataNode<T>, T> where T : class, IDataNode, new()
{
	public NullableDataNode() : this(null)
	{
	}

	public NullableDataNode(T value, bool logWarnings = true) : base(value, logWarnings)
	{
	}

	public override object ToJsonData()
	{
		return Value == null ? null : Value.ToJsonData();
	}

	public override void ApplyJsonData(object data)
	{
		if (data == null)
		{
			Value = null;
			return;
		}
		T node = Value ?? new T();
		node.ApplyJsonData(data);
		Value = node;
	}
}

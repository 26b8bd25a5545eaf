/// <summary>
/// Holds a node that is never null; data is applied to it.
/// </summary>
public class NonNullableDataNode<T> : ValueDataNode<NonNullableDataNode<T>, T> where T : class, IDataNode
{
	public NonNullableDataNode(T value, bool logWarnings = true) : base(value, logWarnings)
	{
	}

	public override object ToJsonData()
	{
		return Value.ToJsonData();
	}

	public override void ApplyJsonData(object data)
	{
		Value.ApplyJsonData(data);
	}
}

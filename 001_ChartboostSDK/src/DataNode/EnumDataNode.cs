using System;
using System.Globalization;

/// <summary>
/// Saved as the value's name; a number is read too.
/// </summary>
public class EnumDataNode<T> : ValueDataNode<EnumDataNode<T>, T> where T : struct, Enum
{
	public EnumDataNode() : this(default(T))
	{
	}

	public EnumDataNode(T value, bool logWarnings = true) : base(value, logWarnings)
	{
	}

	public override object ToJsonData()
	{
		return Value.ToString();
	}

	public override void ApplyJsonData(object data)
	{
		string name = data as string;
		Value = name != null ? Enum.Parse<T>(name, true) : (T)Enum.ToObject(typeof(T), Convert.ToInt64(data, CultureInfo.InvariantCulture));
	}
}

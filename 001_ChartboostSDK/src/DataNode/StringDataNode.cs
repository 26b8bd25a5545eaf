/*
 * A string leaf node, empty by default; null data sets null, anything else becomes its
 * invariant-culture text, e.g. 1.5 gives "1.5".
 */
using System;
using System.Globalization;

public class StringDataNode : ValueDataNode<StringDataNode, string>
{
	public StringDataNode() : this(string.Empty)
	{
	}

	public StringDataNode(string value, bool logWarnings = true) : base(value, logWarnings)
	{
	}

	public override void ApplyJsonData(object data)
	{
		Value = data == null ? null : Convert.ToString(data, CultureInfo.InvariantCulture);
	}
}

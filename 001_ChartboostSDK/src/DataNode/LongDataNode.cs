/*
 * A long leaf node, 0 by default; data is converted with the invariant culture, so null gives 0
 * and numeric strings parse.
 */
using System;
using System.Globalization;

public class LongDataNode : ValueDataNode<LongDataNode, long>
{
	public LongDataNode() : this(0L)
	{
	}

	public LongDataNode(long value, bool logWarnings = true) : base(value, logWarnings)
	{
	}

	public override void ApplyJsonData(object data)
	{
		Value = Convert.ToInt64(data, CultureInfo.InvariantCulture);
	}
}

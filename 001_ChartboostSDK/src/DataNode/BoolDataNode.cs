/*
 * Holds one bool, false by default. Saved data goes through Convert.ToBoolean, so "true" text in
 * any case or a nonzero number loads as true.
 */
using System;
using System.Globalization;

public class BoolDataNode : ValueDataNode<BoolDataNode, bool>
{
	public BoolDataNode() : this(false)
	{
	}

	public BoolDataNode(bool value, bool logWarnings = true) : base(value, logWarnings)
	{
	}

	public override void ApplyJsonData(object data)
	{
		Value = Convert.ToBoolean(data, CultureInfo.InvariantCulture);
	}
}

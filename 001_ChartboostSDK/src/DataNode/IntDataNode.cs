/*
 * An int leaf node, 0 by default; data is converted with the invariant culture, so null gives 0
 * and 2.5 gives 2.
 */
using System;
using System.Globalization;

public class IntDataNode : ValueDataNode<IntDataNode, int>
{
	public IntDataNode() : this(0)
	{
	}

	public IntDataNode(int value, bool logWarnings = true) : base(value, logWarnings)
	{
	}

	public override void ApplyJsonData(object data)
	{
		Value = Convert.ToInt32(data, CultureInfo.InvariantCulture);
	}
}

/*
 * Holds one colour, white by default, saved as eight hex digits in red, green, blue, alpha order.
 */
using System;
using UnityEngine;

/// <summary>
/// Saved as the hex text "RRGGBBAA".
/// </summary>
public class ColorDataNode : ValueDataNode<ColorDataNode, Color>
{
	public ColorDataNode() : this(Color.white)
	{
	}

	public ColorDataNode(Color value, bool logWarnings = true) : base(value, logWarnings)
	{
	}

	public override object ToJsonData()
	{
		Color32 c = Value;
		return c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2") + c.a.ToString("X2");
	}

	public override void ApplyJsonData(object data)
	{
		// The digits are read as one 32-bit number and split by shifts: "FF800080" gives r 255, g
		// 128, b 0, a 128.
		uint rgba = Convert.ToUInt32((string)data, 16);
		Value = new Color32((byte)(rgba >> 24), (byte)(rgba >> 16), (byte)(rgba >> 8), (byte)rgba);
	}
}

/*
 * Menu button style that only changes the side margin: Padding returns the stored value, 0.5 by
 * default, instead of the base's.
 */
using UnityEngine;

/// <summary>
/// Menu button with wider side margins (0.5 unless given).
/// </summary>
public class MetroStyleMenuButtonPadded : MetroStyleMenuButton
{
	private readonly float _padding;

	public MetroStyleMenuButtonPadded(Color color, MetroFont font) : this(0.5f, color, font)
	{
	}

	public MetroStyleMenuButtonPadded(float padding, Color color, MetroFont font) : base(color, font)
	{
		_padding = padding;
	}

	protected override float Padding()
	{
		return _padding;
	}

	public override void Apply(MetroWidget widget)
	{
		base.Apply(widget);
	}
}

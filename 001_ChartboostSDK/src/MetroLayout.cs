using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays its children one after the other along a direction, from the top or from the left: a
/// child with a fixed size takes it, the others share what is left by mass.
/// </summary>
public class MetroLayout : MetroWidget
{
	protected Direction _direction;

	public static MetroLayout Create(Direction direction)
	{
		return Create(MetroStyle.Default, direction);
	}

	public static MetroLayout Create(MetroStyle style)
	{
		return Create(style, Direction.vertical);
	}

	public static MetroLayout Create(MetroStyle style, Direction direction)
	{
		GameObject go = new GameObject(typeof(MetroLayout).ToString());
		MetroLayout layout = go.AddComponent<MetroLayout>();
		layout._direction = direction;
		layout.ChangeStyle(style);
		return layout;
	}

	protected override void LayoutChilds(Rect inner)
	{
		Stack(_childs, inner, _direction, 0f);
	}

	/// <summary>
	/// Lays the widgets out along the axis from the start of inner; a widget without a fixed size
	/// takes unit times its mass, or (unit 0) its share by mass of the length left. Returns the
	/// length used.
	/// </summary>
	internal static float Stack(List<MetroWidget> widgets, Rect inner, Direction direction, float unit)
	{
		bool horizontal = direction == Direction.horizontal;
		float fixedTotal = 0f;
		float massTotal = 0f;
		foreach (MetroWidget w in widgets)
		{
			if (w.FixedSize > 0f)
			{
				fixedTotal += w.FixedSize;
			}
			else
			{
				massTotal += w.Mass;
			}
		}
		if (unit <= 0f && massTotal > 0f)
		{
			unit = Mathf.Max(0f, (horizontal ? inner.width : inner.height) - fixedTotal) / massTotal;
		}
		float pos = 0f;
		foreach (MetroWidget w in widgets.ToArray())
		{
			float size = w.FixedSize > 0f ? w.FixedSize : w.Mass * unit;
			w.Layout(horizontal
				? new Rect(inner.xMin + pos, inner.yMin, size, inner.height)
				: new Rect(inner.xMin, inner.yMax - pos - size, inner.width, size));
			pos += size;
		}
		return pos;
	}

	internal override float NaturalSize(Direction axis, float cross)
	{
		if (_fixedSize > 0f || axis != _direction)
		{
			return base.NaturalSize(axis, cross);
		}
		float size = 0f;
		foreach (MetroWidget child in _childs)
		{
			size += child.NaturalSize(axis, cross);
		}
		return size > 0f ? size + 2f * (axis == Direction.horizontal ? _paddingX : _paddingY) : 0f;
	}
}

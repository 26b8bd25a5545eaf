/*
 * Layout runs in two passes: the first sums the natural lengths and the masses of children without
 * one, and the second places each child from pos along the axis.
 */
using UnityEngine;

/// <summary>
/// Layout that gives each child its natural size (text width, icon size, fixed size) and places
/// the group by the alignment; children without one share what is left by mass.
/// </summary>
public class MetroGlue : MetroLayout
{
	public static new MetroGlue Create(Direction direction)
	{
		GameObject go = new GameObject(typeof(MetroGlue).ToString());
		MetroGlue glue = go.AddComponent<MetroGlue>();
		glue._direction = direction;
		return glue;
	}

	protected override void LayoutChilds(Rect inner)
	{
		bool horizontal = _direction == Direction.horizontal;
		float length = horizontal ? inner.width : inner.height;
		float cross = horizontal ? inner.height : inner.width;
		float[] sizes = new float[_childs.Count];
		float natural = 0f;
		float massTotal = 0f;
		for (int i = 0; i < sizes.Length; i++)
		{
			sizes[i] = _childs[i].NaturalSize(_direction, cross);
			natural += sizes[i];
			massTotal += sizes[i] > 0f ? 0f : _childs[i].Mass;
		}
		// With length 10 and naturals 4 and 8, k is 10/12, so the children get 3.33 and 6.67 and
		// rest is 0. With naturals 2 and 3 and one massed child, k is 1 and the massed child gets
		// rest 5.
		float k = natural > length ? length / natural : 1f;
		float rest = Mathf.Max(0f, length - natural * k);
		// When any child has mass the group fills the whole length, so pos starts at 0 whatever
		// the alignment.
		float used = massTotal > 0f ? length : natural * k;
		bool atStart = horizontal
			? _alignment == MetroAlign.Left || _alignment == MetroAlign.TopLeft || _alignment == MetroAlign.BottomLeft
			: _alignment == MetroAlign.Top || _alignment == MetroAlign.TopLeft || _alignment == MetroAlign.TopRight;
		bool atEnd = horizontal
			? _alignment == MetroAlign.Right || _alignment == MetroAlign.TopRight || _alignment == MetroAlign.BottomRight
			: _alignment == MetroAlign.Bottom || _alignment == MetroAlign.BottomLeft || _alignment == MetroAlign.BottomRight;
		float pos = atStart ? 0f : atEnd ? length - used : (length - used) / 2f;
		for (int i = 0; i < sizes.Length; i++)
		{
			float size = sizes[i] > 0f ? sizes[i] * k : _childs[i].Mass * rest / massTotal;
			// Vertical placement runs down from yMax, so the first child sits at the top.
			_childs[i].Layout(horizontal
				? new Rect(inner.xMin + pos, inner.yMin, size, inner.height)
				: new Rect(inner.xMin, inner.yMax - pos - size, inner.width, size));
			pos += size;
		}
	}
}

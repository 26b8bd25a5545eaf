using UnityEngine;

/// <summary>
/// Slider whose first items (a header such as a sorting bar) may be scrolled out of view by
/// moving its Pivot.
/// </summary>
public class MetroHeaderSlider : MetroSlider
{
	public static new MetroHeaderSlider Create(Direction direction, float visibleItems, bool snap)
	{
		return Create<MetroHeaderSlider>(direction, visibleItems, snap);
	}
}

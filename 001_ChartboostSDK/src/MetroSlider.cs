using UnityEngine;

/// <summary>
/// Scrolling list: children follow one another along the direction on a pivot, each (without a
/// fixed size) as long as the slider divided by the number of visible items; dragging a finger
/// over it moves the pivot within the content. With snap, a drag ends on a whole item.
/// </summary>
public class MetroSlider : MetroWidget
{
	protected Direction _direction;
	private float _visibleItems;
	private bool _snap;
	private bool _scrollingEnabled = true;
	private float _contentLength;
	private float _itemLength;
	private MetroWidget _focus;

	public Transform Pivot { get { return _container; } }

	public static MetroSlider Create(Direction direction, float visibleItems)
	{
		return Create(direction, visibleItems, false);
	}

	public static MetroSlider Create(Direction direction, float visibleItems, bool snap)
	{
		return Create<MetroSlider>(direction, visibleItems, snap);
	}

	protected static T Create<T>(Direction direction, float visibleItems, bool snap) where T : MetroSlider
	{
		GameObject go = new GameObject(typeof(T).ToString());
		T slider = go.AddComponent<T>();
		slider._direction = direction;
		slider._visibleItems = visibleItems;
		slider._snap = snap;
		return slider;
	}

	internal override void Init()
	{
		_container = new GameObject("Pivot").transform;
		_container.gameObject.layer = gameObject.layer;
		_container.SetParent(transform, false);
	}

	public void SetScrollingEnabled(bool enabled)
	{
		_scrollingEnabled = enabled;
	}

	internal bool ScrollingEnabled { get { return _scrollingEnabled; } }

	protected override void LayoutChilds(Rect inner)
	{
		float length = _direction == Direction.horizontal ? inner.width : inner.height;
		_itemLength = _visibleItems > 0f ? length / _visibleItems : length;
		_contentLength = MetroLayout.Stack(_childs, inner, _direction, _itemLength);
		if (_focus != null)
		{
			Vector3 d = transform.position - _focus.transform.position;
			Scroll(_direction == Direction.horizontal ? new Vector2(d.x, 0f) : new Vector2(0f, d.y));
			_focus = null;
		}
	}

	private float MaxScroll
	{
		get { return Mathf.Max(0f, _contentLength - (_direction == Direction.horizontal ? _rect.width : _rect.height)); }
	}

	/// <summary>
	/// Moves the content with a finger's movement (world units), within the content.
	/// </summary>
	internal void Scroll(Vector2 delta)
	{
		Vector3 p = _container.localPosition;
		if (_direction == Direction.horizontal)
		{
			p.x = Mathf.Clamp(p.x + delta.x, -MaxScroll, 0f);
		}
		else
		{
			p.y = Mathf.Clamp(p.y + delta.y, 0f, MaxScroll);
		}
		_container.localPosition = p;
	}

	internal void EndDrag()
	{
		if (_snap && _itemLength > 0f)
		{
			Vector3 p = _container.localPosition;
			p.x = Mathf.Round(p.x / _itemLength) * _itemLength;
			p.y = Mathf.Round(p.y / _itemLength) * _itemLength;
			_container.localPosition = p;
			Scroll(Vector2.zero);
		}
	}

	/// <summary>
	/// Scrolls so the widget (a descendant) is as near the middle as the content allows, once laid out.
	/// </summary>
	public void Focus(MetroWidget widget)
	{
		_focus = widget;
		SetDirty();
	}
}

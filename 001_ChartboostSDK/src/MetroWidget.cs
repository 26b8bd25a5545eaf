using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Node of the Metro widget tree. A parent gives each child a zone (GUI units, in the parent's
/// container space, y up); the child pads it, applies its constraint, places its transform at the
/// centre and lays out its own visuals and children there. Children overlap unless a subclass
/// (MetroLayout, MetroGrid...) shares the zone out.
/// </summary>
public class MetroWidget : MonoBehaviour
{
	public const int GuiLayer = 5;
	protected const float ZStep = 0.05f;

	protected MetroWidget _parent;
	protected List<MetroWidget> _childs = new List<MetroWidget>();
	protected List<MetroBackground> _backgrounds = new List<MetroBackground>();
	protected Transform _container;
	protected Rect _zone;
	protected Rect _rect;
	protected float _mass = 1f;
	protected float _fixedSize;
	protected float _paddingX;
	protected float _paddingY;
	protected MetroAlign _alignment = MetroAlign.Center;
	protected Vector3 _offset;
	protected MetroConstraint _constraint;
	protected MetroStretch _stretch;
	protected MetroFont _font;
	protected Color _color = Color.white;
	protected float _scale = 1f;
	protected MetroStyle _style;
	protected bool _visible = true;
	private bool _dirty;

	public float AlignmentOffset { get; set; }
	public MetroWidget Parent { get { return _parent; } }
	public float FixedSize { get { return _fixedSize; } }
	public float Mass { get { return _mass; } }
	public Transform Transform { get { return transform; } }
	internal bool IsDirty { get { return _dirty; } }
	internal Rect Zone { get { return _rect; } }

	protected CameraGUI Camera { get { return PrefabSingleton<CameraGUI>.Instance; } }

	#region Lifecycle

	private void Awake()
	{
		if (gameObject.layer == 0)
		{
			gameObject.layer = GuiLayer;
		}
		if (_container == null)
		{
			_container = transform;
		}
		Init();
		OnAwake();
	}

	private void Start()
	{
		OnStart();
	}

	private void OnDestroy()
	{
		Cleanup();
	}

	internal virtual void Init()
	{
	}

	protected virtual void OnAwake()
	{
	}

	protected virtual void OnStart()
	{
	}

	protected virtual void Cleanup()
	{
	}

	#endregion

	#region Tree

	public virtual MetroWidget Add(MetroWidget child)
	{
		return Insert(_childs.Count, child);
	}

	public MetroWidget Insert(int index, MetroWidget widget)
	{
		if (widget._parent != null)
		{
			widget.Remove();
		}
		widget._parent = this;
		_childs.Insert(Mathf.Clamp(index, 0, _childs.Count), widget);
		widget.transform.SetParent(_container, false);
		if (widget.GetLayer() == GuiLayer)
		{
			widget.SetLayer(ChildLayer());
		}
		if (!_visible)
		{
			widget.SetVisible(false);
		}
		SetDirty();
		return widget;
	}

	/// <summary>
	/// Detaches this widget from its parent and returns it; it stays where it is until added again.
	/// </summary>
	public MetroWidget Remove()
	{
		if (_parent != null)
		{
			_parent._childs.Remove(this);
			_parent.SetDirty();
			_parent = null;
			transform.SetParent(null, true);
		}
		return this;
	}

	/// <summary>
	/// Detaches the widget if it is a child of this one; returns it.
	/// </summary>
	public MetroWidget Remove(MetroWidget child)
	{
		if (child._parent == this)
		{
			child.Remove();
		}
		return child;
	}

	/// <summary>
	/// Puts newWidget where this one was and returns this one, detached.
	/// </summary>
	public MetroWidget Replace(MetroWidget newWidget)
	{
		return _parent == null ? this : _parent.Replace(this, newWidget);
	}

	public MetroWidget Replace(MetroWidget oldWidget, MetroWidget newWidget)
	{
		int index = _childs.IndexOf(oldWidget);
		oldWidget.Remove();
		Insert(index < 0 ? _childs.Count : index, newWidget);
		if (oldWidget._zone.width > 0f || oldWidget._zone.height > 0f)
		{
			newWidget.Layout(oldWidget._zone);
		}
		return oldWidget;
	}

	public void Destroy()
	{
		Remove();
		Destroy(gameObject);
	}

	/// <summary>
	/// Destroys every child.
	/// </summary>
	public void Clear()
	{
		foreach (MetroWidget child in _childs.ToArray())
		{
			child.Destroy();
		}
	}

	public List<MetroWidget> GetChilds()
	{
		return _childs;
	}

	protected void SetDirty()
	{
		MetroWidget root = this;
		while (root._parent != null)
		{
			root = root._parent;
		}
		root._dirty = true;
	}

	#endregion

	#region Layout

	public virtual MetroWidget SetMass(float mass)
	{
		_mass = mass;
		SetDirty();
		return this;
	}

	/// <summary>
	/// Absolute size along the parent layout's axis; 0 shares the space by mass.
	/// </summary>
	public virtual MetroWidget SetFixedSize(float size)
	{
		_fixedSize = size;
		SetDirty();
		return this;
	}

	public MetroWidget SetPadding(float padding)
	{
		return SetPadding(padding, padding);
	}

	public virtual MetroWidget SetPadding(float x, float y)
	{
		_paddingX = x;
		_paddingY = y;
		SetDirty();
		return this;
	}

	public virtual MetroWidget SetAlignment(MetroAlign alignment)
	{
		_alignment = alignment;
		SetDirty();
		return this;
	}

	public MetroWidget SetOffset(Vector2 offset)
	{
		return SetOffset((Vector3)offset);
	}

	public MetroWidget SetOffset(Vector3 offset)
	{
		transform.localPosition += offset - _offset;
		_offset = offset;
		return this;
	}

	public MetroWidget SetConstraint(MetroConstraint constraint)
	{
		_constraint = constraint;
		SetDirty();
		return this;
	}

	public MetroWidget SetStretched(MetroStretch stretch)
	{
		_stretch = stretch;
		SetDirty();
		return this;
	}

	public virtual MetroWidget SetScale(float scale)
	{
		_scale = scale;
		LayoutContent();
		return this;
	}

	/// <summary>
	/// Lays the subtree out again in the zone it was last given.
	/// </summary>
	public void Reflow()
	{
		Layout(_zone);
	}

	public virtual void Refresh()
	{
		Reflow();
	}

	public virtual void Layout(Rect zone)
	{
		_zone = zone;
		Rect r = new Rect(zone.x + _paddingX, zone.y + _paddingY, Mathf.Max(0f, zone.width - 2f * _paddingX), Mathf.Max(0f, zone.height - 2f * _paddingY));
		if (_constraint == MetroConstraint.Square)
		{
			float side = Mathf.Min(r.width, r.height);
			r = Align(r, new Vector2(side, side), _alignment, 0f);
		}
		_rect = r;
		if (_parent != null)
		{
			transform.localPosition = new Vector3(r.center.x, r.center.y, -ZStep) + _offset;
		}
		for (int i = 0; i < _backgrounds.Count; i++)
		{
			_backgrounds[i].Layout(r.size, 0.001f * (_backgrounds.Count - i));
		}
		LayoutContent();
		LayoutChilds(new Rect(-r.width / 2f, -r.height / 2f, r.width, r.height));
		_dirty = false;
	}

	/// <summary>
	/// Places the widget's own visual (text, sprite) in _rect; nothing for a plain widget.
	/// </summary>
	protected virtual void LayoutContent()
	{
	}

	/// <summary>
	/// Gives each child the whole inner zone.
	/// </summary>
	protected virtual void LayoutChilds(Rect inner)
	{
		foreach (MetroWidget child in _childs)
		{
			child.Layout(inner);
		}
	}

	/// <summary>
	/// Size the widget would like along the axis (0 when it has none), given the cross size.
	/// </summary>
	internal virtual float NaturalSize(Direction axis, float cross)
	{
		if (_fixedSize > 0f)
		{
			return _fixedSize;
		}
		float size = 0f;
		foreach (MetroWidget child in _childs)
		{
			size = Mathf.Max(size, child.NaturalSize(axis, cross));
		}
		return size > 0f ? size + 2f * (axis == Direction.horizontal ? _paddingX : _paddingY) : 0f;
	}

	/// <summary>
	/// Box of the given size placed in r by the alignment, moved inwards by offset.
	/// </summary>
	protected static Rect Align(Rect r, Vector2 size, MetroAlign alignment, float offset)
	{
		bool left = alignment == MetroAlign.Left || alignment == MetroAlign.TopLeft || alignment == MetroAlign.BottomLeft;
		bool right = alignment == MetroAlign.Right || alignment == MetroAlign.TopRight || alignment == MetroAlign.BottomRight;
		bool top = alignment == MetroAlign.Top || alignment == MetroAlign.TopLeft || alignment == MetroAlign.TopRight;
		bool bottom = alignment == MetroAlign.Bottom || alignment == MetroAlign.BottomLeft || alignment == MetroAlign.BottomRight;
		float x = left ? r.xMin + offset : right ? r.xMax - size.x - offset : r.center.x - size.x / 2f;
		float y = top ? r.yMax - size.y : bottom ? r.yMin : r.center.y - size.y / 2f;
		if (alignment == MetroAlign.Center)
		{
			x += offset;
		}
		else if (!left && !right)
		{
			y += top ? -offset : offset;
		}
		return new Rect(x, y, size.x, size.y);
	}

	/// <summary>
	/// The widget's laid-out rectangle in world space.
	/// </summary>
	internal Rect WorldRect()
	{
		Vector3 c = transform.position;
		Vector3 s = transform.lossyScale;
		return new Rect(c.x - _rect.width * s.x / 2f, c.y - _rect.height * s.y / 2f, _rect.width * s.x, _rect.height * s.y);
	}

	/// <summary>
	/// The rectangle that takes touches: the laid-out one with its padding around it, in world space.
	/// </summary>
	internal Rect TouchRect()
	{
		Rect r = WorldRect();
		Vector3 s = transform.lossyScale;
		float px = Mathf.Max(0f, _paddingX) * s.x;
		float py = Mathf.Max(0f, _paddingY) * s.y;
		return new Rect(r.x - px, r.y - py, r.width + 2f * px, r.height + 2f * py);
	}

	#endregion

	#region Appearance

	public MetroWidget SetLayer(int layer)
	{
		SetLayerOf(transform, layer);
		int childLayer = ChildLayer();
		foreach (MetroWidget child in _childs)
		{
			child.SetLayer(childLayer);
		}
		return this;
	}

	private static void SetLayerOf(Transform t, int layer)
	{
		t.gameObject.layer = layer;
		foreach (Transform c in t)
		{
			if (c.GetComponent<MetroWidget>() == null)
			{
				SetLayerOf(c, layer);
			}
		}
	}

	public int GetLayer()
	{
		return gameObject.layer;
	}

	internal virtual int ChildLayer()
	{
		return gameObject.layer;
	}

	public MetroWidget SetActive(bool active)
	{
		gameObject.SetActive(active);
		return this;
	}

	public bool IsActive()
	{
		return gameObject.activeSelf;
	}

	public virtual MetroWidget SetFont(MetroFont font)
	{
		_font = font;
		return this;
	}

	public virtual MetroWidget SetColor(Color color)
	{
		_color = color;
		foreach (MetroBackground bg in _backgrounds)
		{
			bg.SetColor(color);
		}
		return this;
	}

	public MetroWidget AddBackground(MetroBackground background)
	{
		AttachBackground(background, _backgrounds);
		return this;
	}

	public MetroBackgroundSolid AddBackground(MetroBackgroundSolid background)
	{
		AttachBackground(background, _backgrounds);
		return background;
	}

	protected void AttachBackground(MetroBackground background, List<MetroBackground> list)
	{
		background.Attach(transform, gameObject.layer);
		background.SetVisible(_visible);
		list.Add(background);
		SetDirty();
	}

	public virtual MetroWidget ClearBackground()
	{
		foreach (MetroBackground bg in _backgrounds)
		{
			bg.Destroy();
		}
		_backgrounds.Clear();
		return this;
	}

	/// <summary>
	/// Clears the backgrounds and applies the style; styles keep no per-widget state.
	/// </summary>
	public virtual MetroWidget ChangeStyle(MetroStyle style)
	{
		_style = style;
		ClearBackground();
		style.Apply(this);
		SetDirty();
		return this;
	}

	public MetroWidget SetStyle(MetroStyle style)
	{
		return ChangeStyle(style);
	}

	/// <summary>
	/// Shows or hides the widget's renderers and its children's.
	/// </summary>
	protected virtual void SetVisible(bool visible)
	{
		_visible = visible;
		foreach (MetroBackground bg in _backgrounds)
		{
			bg.SetVisible(visible);
		}
		foreach (MetroWidget child in _childs)
		{
			child.SetVisible(visible);
		}
	}

	internal void ChangeVisibility(bool visible)
	{
		SetVisible(visible);
	}

	/// <summary>
	/// Applies the current visibility again to the whole subtree (after children were added).
	/// </summary>
	public void RefreshVisibility()
	{
		SetVisible(_visible);
	}

	#endregion
}

/*
 * Create loads a sprite or takes a GameObject, parents it under a new widget and keeps its first
 * renderer. LayoutContent measures the content at scale one, picks a factor for each axis with
 * FitScale, aligns the scaled box in the widget's rect, and writes that position and scale to the
 * pivot. NaturalSize runs the same measure for layouts that ask for the icon's length.
 */
using UnityEngine;

/// <summary>
/// Shows a sprite from Resources, or any GameObject with renderers, scaled into the zone by the
/// stretch mode and placed by the alignment. The shown object hangs under _pivot.
/// </summary>
public class MetroIcon : MetroWidget
{
	protected Transform _pivot;
	protected Renderer _renderer;
	/// <summary>
	/// The content's own localScale, captured at the first layout so that later layouts multiply
	/// the original scale instead of compounding it. A zero vector means it is not captured yet.
	/// </summary>
	private Vector3 _pivotScale = Vector3.zero;

	public Renderer Renderer { get { return _renderer; } }

	public static MetroIcon Create(string spriteId)
	{
		return Create(spriteId, 1f);
	}

	/// <summary>
	/// Null when there is no such sprite.
	/// </summary>
	public static MetroIcon Create(string spriteId, float scale)
	{
		Sprite sprite = Resources.Load<Sprite>(spriteId);
		if (sprite == null)
		{
			return null;
		}
		GameObject content = new GameObject(spriteId);
		content.AddComponent<SpriteRenderer>().sprite = sprite;
		return Create(content, scale);
	}

	public static MetroIcon Create(GameObject content)
	{
		return Create(content, 1f);
	}

	public static MetroIcon Create(GameObject content, float scale)
	{
		GameObject go = new GameObject(typeof(MetroIcon).ToString());
		return go.AddComponent<MetroIcon>().Setup(content, scale);
	}

	protected MetroIcon Setup(GameObject content, float scale)
	{
		_pivot = content.transform;
		_pivot.SetParent(transform, false);
		_renderer = content.GetComponentInChildren<Renderer>();
		_scale = scale;
		SetLayer(gameObject.layer);
		return this;
	}

	/// <summary>
	/// World bounds of the shown renderers.
	/// </summary>
	public virtual Bounds GetBounds()
	{
		Renderer[] renderers = _pivot.GetComponentsInChildren<Renderer>(true);
		if (renderers.Length == 0)
		{
			return new Bounds(_pivot.position, Vector3.zero);
		}
		Bounds b = renderers[0].bounds;
		foreach (Renderer r in renderers)
		{
			b.Encapsulate(r.bounds);
		}
		return b;
	}

	/// <summary>
	/// Size of the shown object at scale one, in GUI units.
	/// </summary>
	public virtual Vector2 GetTextureSize()
	{
		SpriteRenderer sr = _renderer as SpriteRenderer;
		if (sr != null && sr.sprite != null)
		{
			return sr.sprite.bounds.size;
		}
		// For content that is not a sprite, the world bounds are divided by the pivot's lossy
		// scale to get back to scale one; an axis with zero scale gives zero.
		Vector3 size = GetBounds().size;
		Vector3 s = _pivot.lossyScale;
		return new Vector2(s.x != 0f ? size.x / Mathf.Abs(s.x) : 0f, s.y != 0f ? size.y / Mathf.Abs(s.y) : 0f);
	}

	private Vector2 ContentSize()
	{
		Vector2 size = _pivot == null ? Vector2.zero : GetTextureSize();
		// A zero or missing size falls back to 1×1, so FitScale never divides by zero.
		return size.x > 0f && size.y > 0f ? size : Vector2.one;
	}

	/// <summary>
	/// Scale on each axis that fits the content into a box of the given size.
	/// </summary>
	private Vector2 FitScale(Vector2 box, Vector2 size)
	{
		float fx = box.x / size.x;
		float fy = box.y / size.y;
		switch (_stretch)
		{
			case MetroStretch.height:
				return Vector2.one * fy * _scale;
			case MetroStretch.width:
				return Vector2.one * fx * _scale;
			case MetroStretch.full:
				return new Vector2(fx, fy) * _scale;
			case MetroStretch.fullRatio:
				return Vector2.one * Mathf.Min(fx, fy) * _scale;
		}
		// Other modes only shrink the content. A box of 2×1 with a size of 4×1 gives k = min(1,
		// 0.5, 1) = 0.5, while a box larger than the content keeps k at 1.
		float k = box.x > 0f && box.y > 0f ? Mathf.Min(1f, fx, fy) : 1f;
		return Vector2.one * k * _scale;
	}

	protected override void LayoutContent()
	{
		if (_pivot == null)
		{
			return;
		}
		if (_pivotScale == Vector3.zero)
		{
			_pivotScale = _pivot.localScale;
		}
		Vector2 size = ContentSize();
		Vector2 k = FitScale(_rect.size, size);
		Rect local = new Rect(-_rect.width / 2f, -_rect.height / 2f, _rect.width, _rect.height);
		Rect box = Align(local, new Vector2(size.x * k.x, size.y * k.y), _alignment, AlignmentOffset);
		_pivot.localPosition = new Vector3(box.center.x, box.center.y, _pivot.localPosition.z);
		_pivot.localScale = new Vector3(_pivotScale.x * k.x, _pivotScale.y * k.y, _pivotScale.z);
	}

	internal override float NaturalSize(Direction axis, float cross)
	{
		if (_fixedSize > 0f)
		{
			return _fixedSize;
		}
		Vector2 size = ContentSize();
		bool horizontal = axis == Direction.horizontal;
		// The length axis is unbounded (float.MaxValue), so only the cross size limits the fit.
		// With stretch none, the content shrinks to the cross size but never grows.
		Vector2 box = horizontal ? new Vector2(float.MaxValue, cross) : new Vector2(cross, float.MaxValue);
		Vector2 k = _stretch == MetroStretch.none ? Vector2.one * Mathf.Min(1f, cross / (horizontal ? size.y : size.x)) * _scale : FitScale(box, size);
		return (horizontal ? size.x * k.x : size.y * k.y) + 2f * (horizontal ? _paddingX : _paddingY);
	}

	public override MetroWidget SetColor(Color color)
	{
		base.SetColor(color);
		SpriteRenderer sr = _renderer as SpriteRenderer;
		if (sr != null)
		{
			sr.color = color;
		}
		return this;
	}

	protected override void SetVisible(bool visible)
	{
		base.SetVisible(visible);
		if (_pivot != null)
		{
			// Every renderer under the pivot, inactive ones included, is switched, not only the
			// one kept in _renderer.
			foreach (Renderer r in _pivot.GetComponentsInChildren<Renderer>(true))
			{
				r.enabled = visible;
			}
		}
	}
}

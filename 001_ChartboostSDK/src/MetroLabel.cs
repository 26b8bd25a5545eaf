/*
 * Setup creates a child "Text" object with a centred TextMesh, takes the default font and applies
 * style and text. Each change of text, font or alignment reruns LayoutContent, which estimates the
 * text size, shrinks it to the rect and places the mesh. NaturalSize gives layouts the same
 * estimate.
 */
using UnityEngine;

/// <summary>
/// Text (a TextMesh) placed in the zone by the alignment and shrunk to fit it. Captions given to
/// Create and SetText are localization keys; any other text shows as itself.
/// </summary>
public class MetroLabel : MetroWidget
{
	/// <summary>
	/// Estimated glyph width and line pitch, as fractions of the line height; TextSize uses them
	/// instead of measuring the mesh.
	/// </summary>
	private const float CharWidth = 0.55f;
	private const float LineSpacing = 1.2f;

	private TextMesh _textMesh;
	private MeshRenderer _renderer;
	private string _text = string.Empty;

	public static MetroLabel Create(string text)
	{
		return Create(MetroStyle.Default, text);
	}

	/// <summary>
	/// Default look in the given font (the default font when null).
	/// </summary>
	public static MetroLabel Create(string text, MetroFont font)
	{
		MetroLabel label = Create(MetroStyle.Default, text);
		if (font != null)
		{
			label.SetFont(font);
		}
		return label;
	}

	public static MetroLabel Create(MetroStyle style, string text)
	{
		GameObject go = new GameObject(typeof(MetroLabel).ToString());
		return go.AddComponent<MetroLabel>().Setup(style, text);
	}

	protected MetroLabel Setup(MetroStyle style, string text)
	{
		GameObject textGO = new GameObject("Text");
		textGO.layer = gameObject.layer;
		textGO.transform.SetParent(transform, false);
		_textMesh = textGO.AddComponent<TextMesh>();
		_renderer = textGO.GetComponent<MeshRenderer>() ?? textGO.AddComponent<MeshRenderer>();
		_textMesh.anchor = TextAnchor.MiddleCenter;
		_font = MenuSkin.FontDefault;
		_textMesh.fontSize = _font.Size;
		ChangeStyle(style);
		SetText(text);
		return this;
	}

	public MetroWidget SetText(string text)
	{
		// Null and empty text skip Localize and show nothing.
		_text = string.IsNullOrEmpty(text) ? string.Empty : text.Localize();
		_textMesh.text = _text;
		LayoutContent();
		return this;
	}

	public MetroWidget SetText(string format, params object[] args)
	{
		return SetText(format.Localize(args));
	}

	public override MetroWidget SetFont(MetroFont font)
	{
		base.SetFont(font);
		_textMesh.font = font.Font;
		_textMesh.fontSize = font.Size;
		LayoutContent();
		return this;
	}

	public override MetroWidget SetColor(Color color)
	{
		_color = color;
		_textMesh.color = color;
		return this;
	}

	public override MetroWidget SetAlignment(MetroAlign alignment)
	{
		base.SetAlignment(alignment);
		LayoutContent();
		return this;
	}

	protected override void SetVisible(bool visible)
	{
		base.SetVisible(visible);
		_renderer.enabled = visible;
	}

	protected override void LayoutContent()
	{
		Vector2 size = TextSize();
		Rect local = new Rect(-_rect.width / 2f, -_rect.height / 2f, _rect.width, _rect.height);
		float fit = 1f;
		if (size.x > 0f && local.width > 0f && local.height > 0f)
		{
			// Text of 4×0.5 in a 2×1 rect gives fit = min(1, 0.5, 2) = 0.5; the text never grows
			// past its estimated size.
			fit = Mathf.Min(1f, local.width / size.x, local.height / size.y);
		}
		Rect box = Align(local, size * fit, _alignment, AlignmentOffset);
		_textMesh.transform.localPosition = new Vector3(box.center.x, box.center.y, -ZStep / 2f);
		// The fit factor scales characterSize, so the mesh shrinks by the same ratio as the box it
		// was aligned in.
		_textMesh.characterSize = 10f * _font.LineHeight * _scale * fit / _font.Size;
		_textMesh.alignment = _alignment == MetroAlign.Left ? TextAlignment.Left : _alignment == MetroAlign.Right ? TextAlignment.Right : TextAlignment.Center;
	}

	internal override float NaturalSize(Direction axis, float cross)
	{
		if (_fixedSize > 0f)
		{
			return _fixedSize;
		}
		Vector2 size = TextSize();
		float along = axis == Direction.horizontal ? size.x : size.y;
		float across = axis == Direction.horizontal ? size.y : size.x;
		float fit = cross > 0f && across > cross ? cross / across : 1f;
		return along * fit + 2f * (axis == Direction.horizontal ? _paddingX : _paddingY);
	}

	/// <summary>
	/// Size of the text at its font and scale, before fitting.
	/// </summary>
	private Vector2 TextSize()
	{
		string[] lines = _text.Split('\n');
		int longest = 0;
		foreach (string line in lines)
		{
			longest = Mathf.Max(longest, line.Length);
		}
		float h = _font.LineHeight * _scale;
		// Font size 24 gives a line height of 0.25. Two lines with a longest line of 10
		// characters, at scale 1, measure 10 × 0.25 × 0.55 = 1.375 wide and 2 × 0.25 × 1.2 = 0.6
		// tall.
		return new Vector2(longest * h * CharWidth, lines.Length * h * LineSpacing);
	}
}

using UnityEngine;

/// <summary>
/// A font from Resources with its outline width; the digits of the name give its size in pixels.
/// </summary>
public class MetroFont
{
	private const float PixelsPerUnit = 96f;

	private Font _font;

	public string Name { get; private set; }
	public float Outline { get; private set; }
	public int Size { get; private set; }

	public MetroFont(string name, float outline)
	{
		Name = name;
		Outline = outline;
		string digits = System.Text.RegularExpressions.Regex.Match(name, "[0-9]+").Value;
		Size = digits.Length > 0 ? int.Parse(digits) : 24;
	}

	/// <summary>
	/// Height of a line in GUI units.
	/// </summary>
	public float LineHeight { get { return Size / PixelsPerUnit; } }

	public Font Font
	{
		get
		{
			if (_font == null)
			{
				_font = Resources.Load<Font>(Name);
			}
			return _font;
		}
	}
}

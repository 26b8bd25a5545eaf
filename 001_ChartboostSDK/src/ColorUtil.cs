/*
 * Converts colours between hex text and Unity Color, and between RGB and HSV. FromHex and ToHex
 * are not exact inverses: ToHex writes no alpha and rounds each channel to a byte.
 */
using System;
using System.Globalization;
using UnityEngine;

public static class ColorUtil
{
	/// <summary>
	/// "#RRGGBB" or "#RRGGBBAA" (the # is optional).
	/// </summary>
	public static Color FromHex(string hex)
	{
		hex = hex.TrimStart('#');
		// Each channel is two hex digits at offsets 0, 2, 4 and 6; "FF8000" gives 1, about 0.502,
		// 0 and alpha 1.
		Func<int, float> channel = i => int.Parse(hex.Substring(i, 2), NumberStyles.HexNumber) / 255f;
		return new Color(channel(0), channel(2), channel(4), hex.Length >= 8 ? channel(6) : 1f);
	}

	public static string ToHex(Color c)
	{
		Func<float, int> toByte = f => Mathf.RoundToInt(Mathf.Clamp01(f) * 255f);
		return string.Format("#{0:X2}{1:X2}{2:X2}", toByte(c.r), toByte(c.g), toByte(c.b));
	}

	/// <summary>
	/// Hue in degrees [0, 360), saturation and value in [0, 1].
	/// </summary>
	public static void ColorToHSV(Color c, out float h, out float s, out float v)
	{
		float max = Mathf.Max(c.r, Mathf.Max(c.g, c.b));
		float min = Mathf.Min(c.r, Mathf.Min(c.g, c.b));
		float delta = max - min;
		v = max;
		s = max > 0f ? delta / max : 0f;
		if (delta <= 0f)
		{
			h = 0f;
		}
		else if (max == c.r)
		{
			// Adding 6 before the modulo keeps red-led hues with g below b positive: g-b = -delta
			// gives (-1+6)%6 = 5, so 300 degrees.
			h = 60f * (((c.g - c.b) / delta + 6f) % 6f);
		}
		else if (max == c.g)
		{
			h = 60f * ((c.b - c.r) / delta + 2f);
		}
		else
		{
			h = 60f * ((c.r - c.g) / delta + 4f);
		}
	}

	public static Color ColorFromHSV(float h, float s, float v)
	{
		// Wraps any hue, negative ones too, into six 60-degree sectors: -60 becomes 300, which is
		// sector 5.
		h = ((h % 360f) + 360f) % 360f / 60f;
		float chroma = v * s;
		float x = chroma * (1f - Math.Abs(h % 2f - 1f));
		float m = v - chroma;
		float r = 0f, g = 0f, b = 0f;
		switch ((int)h)
		{
			case 0: r = chroma; g = x; break;
			case 1: r = x; g = chroma; break;
			case 2: g = chroma; b = x; break;
			case 3: g = x; b = chroma; break;
			case 4: r = x; b = chroma; break;
			// Sector 5, magenta to red, falls here.
			default: r = chroma; b = x; break;
		}
		return new Color(r + m, g + m, b + m);
	}
}

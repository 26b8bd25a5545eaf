/*
 * Builds an icon whose picture is replaced once an image arrives. A cached response is shown at
 * once; otherwise a download shows it later. Each Show destroys the previous content under the
 * pivot and lays out a new quad sized from the texture.
 */
using UnityEngine;
using Valnevex;

/// <summary>
/// Icon showing a texture, given or downloaded from a URL and kept in the HTTP cache; a fallback
/// sprite shows until the download is in.
/// </summary>
public class MetroPng : MetroIcon
{
	/// <summary>
	/// A 256×128 texture gives a 2.56 × 1.28 quad.
	/// </summary>
	private const float PixelsPerUnit = 100f;

	private Vector2 _textureSize = Vector2.one;

	public static MetroPng CreateFromTexture(Texture2D texture)
	{
		MetroPng png = new GameObject(typeof(MetroPng).ToString()).AddComponent<MetroPng>();
		png.Show(texture);
		return png;
	}

	public static MetroPng CreateFromUrl(string url, long cacheSeconds)
	{
		return CreateFromUrl(url, cacheSeconds, null);
	}

	public static MetroPng CreateFromUrl(string url, long cacheSeconds, string fallbackSpriteId)
	{
		MetroPng png = new GameObject(typeof(MetroPng).ToString()).AddComponent<MetroPng>();
		Sprite fallback = string.IsNullOrEmpty(fallbackSpriteId) ? null : Resources.Load<Sprite>(fallbackSpriteId);
		if (fallback != null)
		{
			GameObject content = new GameObject(fallbackSpriteId);
			content.AddComponent<SpriteRenderer>().sprite = fallback;
			png.Setup(content, 1f);
			png._textureSize = fallback.bounds.size;
		}
		if (!string.IsNullOrEmpty(url))
		{
			HttpResponse cached = HttpClient.Instance.GetCached(url);
			if (cached != null)
			{
				png.Show(cached.Body);
			}
			else
			{
				// The icon may be destroyed before the reply comes; Unity's null check then skips
				// it.
				HttpClient.Instance.Get(url, response => { if (png != null) png.Show(response.Body); }, null, null, new HttpCachingOptions(cacheSeconds));
			}
		}
		return png;
	}

	private void Show(byte[] data)
	{
		Texture2D texture = new Texture2D(2, 2);
		// If the bytes do not decode, nothing changes and the fallback sprite, if any, stays.
		if (texture.LoadImage(data))
		{
			Show(texture);
		}
	}

	private void Show(Texture2D texture)
	{
		if (_pivot != null)
		{
			Destroy(_pivot.gameObject);
		}
		Material material = new Material(Shader.Find("Sprites/Default"));
		material.mainTexture = texture;
		MetroQuad quad = MetroQuad.Create(material);
		_textureSize = texture != null && texture.width > 0 ? new Vector2(texture.width, texture.height) / PixelsPerUnit : Vector2.one;
		quad.SetSize(_textureSize.x, _textureSize.y);
		Setup(quad.gameObject, _scale);
		// The new content would show even on a hidden icon, so it is hidden again.
		if (!_visible)
		{
			SetVisible(false);
		}
		LayoutContent();
	}

	public override Vector2 GetTextureSize()
	{
		return _textureSize;
	}
}

using UnityEngine;

/// <summary>
/// A texture from Resources with its slice border in pixels (one for both axes, or x then y).
/// </summary>
public class MetroSlice9Texture
{
	private Material _material;

	public string Name { get; private set; }
	public int BorderX { get; private set; }
	public int BorderY { get; private set; }

	public MetroSlice9Texture(string name, int border) : this(name, border, border)
	{
	}

	public MetroSlice9Texture(string name, int borderX, int borderY)
	{
		Name = name;
		BorderX = borderX;
		BorderY = borderY;
	}

	public Material Material
	{
		get
		{
			if (_material == null)
			{
				_material = new Material(Shader.Find("Sprites/Default"));
				_material.mainTexture = Resources.Load<Texture2D>(Name);
			}
			return _material;
		}
	}
}

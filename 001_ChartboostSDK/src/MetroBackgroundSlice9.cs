using UnityEngine;

/// <summary>
/// Background drawn from a nine-sliced texture.
/// </summary>
public class MetroBackgroundSlice9 : MetroBackground
{
	private MetroSlice9Texture _texture;

	public MetroBackgroundSlice9(MetroSlice9Texture texture)
	{
		_texture = texture;
	}

	protected override MetroQuad CreateQuad()
	{
		return MetroQuad.Create(_texture.Material, new Vector2(_texture.BorderX, _texture.BorderY));
	}
}

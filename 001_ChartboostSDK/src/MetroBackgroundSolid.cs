using UnityEngine;

/// <summary>
/// Background of one colour, or of a material tinted by it.
/// </summary>
public class MetroBackgroundSolid : MetroBackground
{
	public MetroBackgroundSolid(Color color)
	{
		_color = color;
	}

	protected override MetroQuad CreateQuad()
	{
		return MetroQuad.Create(null);
	}

	public void SetMaterial(Material material)
	{
		_quad.Renderer.material = material;
		_quad.SetColor(_color);
	}
}

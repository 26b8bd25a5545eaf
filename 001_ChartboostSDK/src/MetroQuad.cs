/*
 * Builds a 4×4 grid of 16 vertices over which nine cells are triangulated. With no border the
 * inner lines fall on the edges, so every cell but the middle one has zero area. SetSize rebuilds
 * the whole mesh in place.
 */
using UnityEngine;

/// <summary>
/// Flat rectangle drawn with a material, centred on its transform; with a border it is sliced in
/// nine so the corners keep their size when it is stretched.
/// </summary>
public class MetroQuad : MonoBehaviour
{
	private const float PixelsPerUnit = 100f;

	private MeshRenderer _renderer;
	private Mesh _mesh;
	private Vector2 _border;

	public MeshRenderer Renderer { get { return _renderer; } }

	public static MetroQuad Create(Material material)
	{
		return Create(material, Vector2.zero);
	}

	internal static MetroQuad Create(Material material, Vector2 borderPixels)
	{
		GameObject go = new GameObject(typeof(MetroQuad).ToString());
		return go.AddComponent<MetroQuad>().Setup(material, borderPixels);
	}

	private MetroQuad Setup(Material material, Vector2 borderPixels)
	{
		_border = borderPixels;
		_mesh = new Mesh();
		gameObject.AddComponent<MeshFilter>().mesh = _mesh;
		_renderer = gameObject.AddComponent<MeshRenderer>();
		_renderer.material = material != null ? material : new Material(Shader.Find("Sprites/Default"));
		SetSize(1f, 1f);
		return this;
	}

	public void SetSize(float width, float height)
	{
		Texture tex = _renderer.sharedMaterial.mainTexture;
		// The border in units is capped at half the size so the corners never cross: a 20-pixel
		// border is 0.2 units, but on a 0.3-wide quad it becomes 0.15.
		float bx = Mathf.Min(_border.x / PixelsPerUnit, width / 2f);
		float by = Mathf.Min(_border.y / PixelsPerUnit, height / 2f);
		// UVs keep the full pixel border even when bx is capped; 20 of 64 texture pixels gives ux
		// = 0.3125.
		float ux = tex != null && tex.width > 0 ? _border.x / tex.width : 0f;
		float uy = tex != null && tex.height > 0 ? _border.y / tex.height : 0f;
		float[] xs = { -width / 2f, -width / 2f + bx, width / 2f - bx, width / 2f };
		float[] ys = { -height / 2f, -height / 2f + by, height / 2f - by, height / 2f };
		float[] us = { 0f, ux, 1f - ux, 1f };
		float[] vs = { 0f, uy, 1f - uy, 1f };
		Vector3[] vertices = new Vector3[16];
		Vector2[] uv = new Vector2[16];
		int[] triangles = new int[54];
		for (int j = 0; j < 4; j++)
		{
			for (int i = 0; i < 4; i++)
			{
				vertices[j * 4 + i] = new Vector3(xs[i], ys[j], 0f);
				uv[j * 4 + i] = new Vector2(us[i], vs[j]);
			}
		}
		int t = 0;
		for (int j = 0; j < 3; j++)
		{
			for (int i = 0; i < 3; i++)
			{
				// Vertex v is at row j, column i; each cell makes two triangles from v, the vertex
				// above it (v + 4) and their right neighbours.
				int v = j * 4 + i;
				int[] quad = { v, v + 4, v + 5, v, v + 5, v + 1 };
				quad.CopyTo(triangles, t);
				t += 6;
			}
		}
		_mesh.Clear();
		_mesh.vertices = vertices;
		_mesh.uv = uv;
		_mesh.triangles = triangles;
	}

	public void SetColor(Color color)
	{
		// Reading material gives this renderer its own copy, so the colour does not spread to
		// other objects using the same material.
		_renderer.material.color = color;
	}
}

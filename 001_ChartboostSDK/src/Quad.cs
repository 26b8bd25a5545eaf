/*
 * Builds a one-unit quad mesh on a new GameObject with a MeshFilter and MeshRenderer, uses
 * Sprites/Default when no material is given, and colours the quad through vertex colours.
 */
using UnityEngine;

/// <summary>
/// A unit square centred on its transform, drawn with a material and tinted by vertex colours.
/// </summary>
public class Quad : MonoBehaviour
{
	private Mesh _mesh;

	public MeshRenderer Renderer { get; private set; }

	public static Quad Create(Material material, Color color)
	{
		Quad quad = new GameObject(typeof(Quad).ToString()).AddComponent<Quad>();
		quad._mesh = new Mesh();
		quad._mesh.vertices = new Vector3[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f), new Vector3(0.5f, 0.5f, 0f) };
		quad._mesh.uv = new Vector2[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };
		// Corners are 0 bottom-left, 1 bottom-right, 2 top-left and 3 top-right. The triangles
		// 0-2-3 and 0-3-1 run clockwise when seen from -z, so the face shows that way.
		quad._mesh.triangles = new int[] { 0, 2, 3, 0, 3, 1 };
		quad.gameObject.AddComponent<MeshFilter>().mesh = quad._mesh;
		quad.Renderer = quad.gameObject.AddComponent<MeshRenderer>();
		quad.Renderer.material = material != null ? material : new Material(Shader.Find("Sprites/Default"));
		quad.SetLeftRightGradient(color, color);
		return quad;
	}

	public void SetLeftRightGradient(Color left, Color right)
	{
		// Colours follow the vertex order: corners 0 and 2 take left and corners 1 and 3 take
		// right, giving a horizontal blend.
		_mesh.colors = new Color[] { left, right, left, right };
	}
}

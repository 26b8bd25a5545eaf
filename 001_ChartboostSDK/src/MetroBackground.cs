/*
 * Holds the quad behind a widget: Attach must run first to create it, parent it and apply the
 * stored colour, before Layout, SetVisible or Destroy use it.
 */
using UnityEngine;

/// <summary>
/// A rectangle drawn behind a widget's content over its whole laid-out zone.
/// </summary>
public abstract class MetroBackground
{
	protected MetroQuad _quad;
	protected Color _color = Color.white;

	protected abstract MetroQuad CreateQuad();

	internal void Attach(Transform parent, int layer)
	{
		_quad = CreateQuad();
		_quad.gameObject.layer = layer;
		_quad.transform.SetParent(parent, false);
		_quad.SetColor(_color);
	}

	internal void Layout(Vector2 size, float z)
	{
		_quad.transform.localPosition = new Vector3(0f, 0f, z);
		_quad.SetSize(size.x, size.y);
	}

	internal void SetColor(Color color)
	{
		// The colour is kept so that a quad created later by Attach picks it up.
		_color = color;
		if (_quad != null)
		{
			_quad.SetColor(color);
		}
	}

	internal void SetVisible(bool visible)
	{
		_quad.Renderer.enabled = visible;
	}

	internal void Destroy()
	{
		_quad.transform.SetParent(null, false);
		Object.Destroy(_quad.gameObject);
	}
}

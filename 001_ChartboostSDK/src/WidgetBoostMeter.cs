/*
 * Draws a horizontal gauge from two sprites: a frame and a fill bar in front of it. Three
 * delegates give the boost state, gas level and boost level. Update reads them every frame. Setup
 * must run before any layout or update, because both read the sprites and the delegates it stores.
 * The bar shows gas while no boost is active and the boost level otherwise.
 */
using UnityEngine;
using System;

/// <summary>
/// A bar across its zone: the gas left, or while boosting the boost left (yellow, red for a mega
/// boost).
/// </summary>
public class WidgetBoostMeter : MetroWidget
{
	private Func<BoostState> _getBoostState;
	private Func<float> _getGas01;
	private Func<float> _getBoost01;
	private SpriteRenderer _frame;
	private SpriteRenderer _fill;

	public static WidgetBoostMeter Create(Func<BoostState> getBoostState, Func<float> getGas01, Func<float> getBoost01)
	{
		GameObject go = new GameObject(typeof(WidgetBoostMeter).ToString());
		return go.AddComponent<WidgetBoostMeter>().Setup(getBoostState, getGas01, getBoost01);
	}

	protected WidgetBoostMeter Setup(Func<BoostState> getBoostState, Func<float> getGas01, Func<float> getBoost01)
	{
		_getBoostState = getBoostState;
		_getGas01 = getGas01;
		_getBoost01 = getBoost01;
		_frame = AddSprite("gaugeFrame", 0f);
		// A z of −0.01 puts the fill in front of the frame.
		_fill = AddSprite("gaugeFill", -0.01f);
		return this;
	}

	private SpriteRenderer AddSprite(string spriteId, float z)
	{
		GameObject go = new GameObject(spriteId);
		go.layer = gameObject.layer;
		go.transform.parent = transform;
		go.transform.localPosition = new Vector3(0f, 0f, z);
		SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
		sr.sprite = Resources.Load<Sprite>(spriteId);
		return sr;
	}

	protected override void LayoutContent()
	{
		// The frame is given half the zone's height, and UpdateFill gives the fill 0.4, so a thin
		// border of frame shows above and below the fill.
		_frame.transform.localScale = new Vector3(_rect.width, _rect.height * 0.5f, 1f);
		UpdateFill();
	}

	private void Update()
	{
		UpdateFill();
	}

	private void UpdateFill()
	{
		BoostState state = _getBoostState();
		// Clamp01 keeps the bar inside the frame even if a delegate returns less than 0 or more
		// than 1.
		float v = Mathf.Clamp01(state == BoostState.none ? _getGas01() : _getBoost01());
		float width = _rect.width * v;
		_fill.transform.localScale = new Vector3(width, _rect.height * 0.4f, 1f);
		// The fill is centred on its position, so moving it by half the missing width keeps its
		// left edge on the frame's. With a width of 100 and a level of 0.3, the fill is 30 wide at
		// x = −35 and covers −50 to −20.
		_fill.transform.localPosition = new Vector3((width - _rect.width) * 0.5f, 0f, -0.01f);
		// Mega boost is red, boost is yellow, and gas (no boost) is white.
		_fill.color = state == BoostState.megaBoost ? Color.red : state == BoostState.boost ? Color.yellow : Color.white;
	}

	protected override void SetVisible(bool visible)
	{
		base.SetVisible(visible);
		// The sprites are plain SpriteRenderers, not Metro children, so they must be hidden and
		// shown by hand here.
		_frame.enabled = _fill.enabled = visible;
	}
}

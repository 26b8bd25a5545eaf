using System;
using UnityEngine;

/// <summary>
/// Button holding an on/off state; its content comes from a factory called with (isSetup, state)
/// when built and again, with isSetup false, after each click flips the state.
/// </summary>
public class MetroButtonToggle : MetroButton
{
	private bool _state;
	private Func<bool, bool, MetroWidget> _factory;
	private MetroWidget _content;

	public event Action<bool> ToggleEvent;

	public static MetroButtonToggle Create(bool state, Func<bool, bool, MetroWidget> factory)
	{
		return Create(MetroStyle.Default, state, factory);
	}

	public static MetroButtonToggle Create(MetroStyle style, bool state, Func<bool, bool, MetroWidget> factory)
	{
		GameObject go = new GameObject(typeof(MetroButtonToggle).ToString());
		MetroButtonToggle toggle = go.AddComponent<MetroButtonToggle>();
		toggle.ChangeStyle(style);
		toggle._state = state;
		toggle._factory = factory;
		toggle._content = toggle.Add(factory(true, state));
		toggle.OnButtonClicked += toggle.Toggle;
		return toggle;
	}

	private void Toggle()
	{
		_state = !_state;
		MetroWidget content = _factory(false, _state);
		_content.Replace(content).Destroy();
		_content = content;
		if (ToggleEvent != null)
		{
			ToggleEvent(_state);
		}
	}
}

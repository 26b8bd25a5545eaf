using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Widget that raises OnButtonClicked when a finger is lifted inside it on the top page (see
/// MetroMenuStack), or when one of its special keys is pressed. A disabled button (enabled =
/// false) takes no clicks. While pressed, the pressed backgrounds replace the others.
/// </summary>
public class MetroButton : MetroWidget
{
	private List<MetroBackground> _pressedBackgrounds = new List<MetroBackground>();
	private List<KeyCode> _specialKeys = new List<KeyCode>();
	private bool _pressed;

	public event Action OnButtonClicked;

	public MetroLabel Label { get; set; }
	public ButtonPressedSound ButtonPressedSound { get; set; } = ButtonPressedSound.def;
	public ButtonReleasedSound ButtonReleasedSound { get; set; } = ButtonReleasedSound.def;

	public static MetroButton Create()
	{
		return Create(MetroStyle.Default);
	}

	public static MetroButton Create(string caption)
	{
		return Create(MetroStyle.Default, caption);
	}

	public static MetroButton Create(MetroStyle style)
	{
		GameObject go = new GameObject(typeof(MetroButton).ToString());
		MetroButton button = go.AddComponent<MetroButton>();
		button.ChangeStyle(style);
		return button;
	}

	public static MetroButton Create(MetroStyle style, string caption)
	{
		MetroButton button = Create(style);
		button.Label = MetroLabel.Create(style, caption);
		button.Add(button.Label);
		return button;
	}

	/// <summary>
	/// Sets the caption's text, making a caption when there is none.
	/// </summary>
	public MetroWidget SetText(string text)
	{
		if (Label == null)
		{
			Label = MetroLabel.Create(_style ?? MetroStyle.Default, string.Empty);
			Add(Label);
		}
		Label.SetText(text);
		return this;
	}

	public void AddPressedBackground(MetroBackground background)
	{
		AttachBackground(background, _pressedBackgrounds);
		background.SetColor(_color);
		ShowPressed(_pressed);
	}

	public void AddSpecialKey(KeyCode key)
	{
		_specialKeys.Add(key);
	}

	public override MetroWidget ClearBackground()
	{
		foreach (MetroBackground bg in _pressedBackgrounds)
		{
			bg.Destroy();
		}
		_pressedBackgrounds.Clear();
		return base.ClearBackground();
	}

	public override MetroWidget ChangeStyle(MetroStyle style)
	{
		base.ChangeStyle(style);
		if (Label != null)
		{
			style.Apply(Label);
		}
		return this;
	}

	public override MetroWidget SetColor(Color color)
	{
		base.SetColor(color);
		foreach (MetroBackground bg in _pressedBackgrounds)
		{
			bg.SetColor(color);
		}
		return this;
	}

	public override void Layout(Rect zone)
	{
		base.Layout(zone);
		for (int i = 0; i < _pressedBackgrounds.Count; i++)
		{
			_pressedBackgrounds[i].Layout(_rect.size, 0.001f * (_pressedBackgrounds.Count - i));
		}
	}

	protected override void SetVisible(bool visible)
	{
		base.SetVisible(visible);
		ShowPressed(_pressed);
	}

	private void ShowPressed(bool pressed)
	{
		bool swap = pressed && _pressedBackgrounds.Count > 0;
		foreach (MetroBackground bg in _backgrounds)
		{
			bg.SetVisible(_visible && !swap);
		}
		foreach (MetroBackground bg in _pressedBackgrounds)
		{
			bg.SetVisible(_visible && swap);
		}
	}

	#region Input (called by MetroMenuStack)

	internal bool CanClick()
	{
		return enabled && gameObject.activeInHierarchy && _visible;
	}

	/// <summary>
	/// A button nobody listens to (one inside another for its looks) leaves a tap to the button under it.
	/// </summary>
	internal bool IsListened()
	{
		return OnButtonClicked != null;
	}

	internal bool SpecialKeyDown()
	{
		return _specialKeys.Exists(Input.GetKeyDown);
	}

	internal void Press()
	{
		_pressed = true;
		ShowPressed(true);
		GameEvents.OnButtonPressed(this);
	}

	/// <summary>
	/// Ends a press; clicks when asked and the button still takes clicks.
	/// </summary>
	internal void Release(bool click)
	{
		_pressed = false;
		ShowPressed(false);
		if (click && CanClick())
		{
			Click();
		}
	}

	internal void Click()
	{
		GameEvents.OnButtonReleased(this);
		if (OnButtonClicked != null)
		{
			OnButtonClicked();
		}
	}

	#endregion
}

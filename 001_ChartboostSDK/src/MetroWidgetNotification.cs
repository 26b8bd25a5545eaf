using System.Collections;
using UnityEngine;

/// <summary>
/// Toast over every page: an icon and a text in a frame that slides down from the top of the
/// screen, stays a while and slides back up (Animate).
/// </summary>
public class MetroWidgetNotification : MetroWidget
{
	private const float SlideTime = 0.4f;
	private const float ShowTime = 2.5f;
	private const float Depth = -40f;

	public static MetroWidgetNotification Create(string text, string icon, float scale)
	{
		GameObject go = new GameObject(typeof(MetroWidgetNotification).ToString());
		MetroWidgetNotification notification = go.AddComponent<MetroWidgetNotification>();
		notification.Setup(0.9f, 0.1f, text, icon, scale, MetroAlign.Center);
		return notification;
	}

	/// <summary>
	/// Width and height are fractions of the screen's; the text is scaled and aligned as given.
	/// </summary>
	protected void Setup(float width, float height, string text, string icon, float textScale, MetroAlign alignment)
	{
		AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9PopupFrame));
		MetroLayout row = MetroLayout.Create(Direction.horizontal);
		row.SetPadding(0.15f, 0.05f);
		Add(row);
		MetroIcon iconWidget = string.IsNullOrEmpty(icon) ? null : MetroIcon.Create(icon);
		if (iconWidget != null)
		{
			iconWidget.SetConstraint(MetroConstraint.Square);
			row.Add(iconWidget);
		}
		MetroLabel label = MetroLabel.Create(text);
		label.SetScale(textScale);
		label.SetAlignment(alignment);
		label.SetMass(5f);
		row.Add(label);
		AddCustomComponent();

		CameraGUI gui = Camera;
		Layout(new Rect(-width * gui.HalfScreenWidth, -height * gui.HalfScreenHeight, width * gui.ScreenWidth, height * gui.ScreenHeight));
		transform.position = new Vector3(0f, HiddenY(), Depth);
	}

	protected virtual void AddCustomComponent()
	{
	}

	private float HiddenY()
	{
		return Camera.HalfScreenHeight + _rect.height;
	}

	public IEnumerator Animate()
	{
		float shown = Camera.HalfScreenHeight - _rect.height * 0.75f;
		yield return StartCoroutine(Slide(HiddenY(), shown));
		for (float t = 0f; t < ShowTime; t += Time.unscaledDeltaTime)
		{
			yield return null;
		}
		yield return StartCoroutine(Slide(shown, HiddenY()));
	}

	private IEnumerator Slide(float from, float to)
	{
		for (float t = 0f; t < SlideTime; t += Time.unscaledDeltaTime)
		{
			transform.position = new Vector3(0f, Mathf.Lerp(from, to, t / SlideTime), Depth);
			yield return null;
		}
		transform.position = new Vector3(0f, to, Depth);
	}
}

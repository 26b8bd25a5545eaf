using UnityEngine;

/// <summary>
/// Root widget covering the whole screen, shown through MetroMenuStack. Only the top page is
/// updated (OnMenuUpdate each frame) and gets the input; a page that does not UseMask lets
/// touches its buttons miss go on to the page below.
/// </summary>
public class MetroMenuPage : MetroWidget
{
	public bool UseMask { get; set; } = true;
	public PagePushedSound PagePushedSound { get; set; }
	public PagePoppedSound PagePoppedSound { get; set; }

	public static T Create<T>() where T : MetroMenuPage
	{
		GameObject go = new GameObject(typeof(T).ToString());
		return go.AddComponent<T>();
	}

	internal override void Init()
	{
		FitScreen();
		ChangeStyle(MetroStyle.Default);
	}

	protected void FitScreen()
	{
		CameraGUI gui = Camera;
		_zone = new Rect(-gui.HalfScreenWidth, -gui.HalfScreenHeight, gui.ScreenWidth, gui.ScreenHeight);
	}

	protected override void OnStart()
	{
		base.OnStart();
		Reflow();
	}

	/// <summary>
	/// Called when the page becomes the top of the stack.
	/// </summary>
	public virtual void OnFocus()
	{
	}

	/// <summary>
	/// Called every frame while the page is the top of the stack.
	/// </summary>
	protected virtual void OnMenuUpdate()
	{
	}

	internal void MenuUpdate()
	{
		OnMenuUpdate();
	}
}

// Stand-in for the device's native alert dialog: records the open alert; Press/Cancel answer it.
using System;
using System.Linq;
using System.Reflection;

public static class NativeAlert
{
	public class Alert
	{
		public string Title;
		public string Message;
		public string[] Buttons;
	}

	public static event Action<string> AlertButtonClickedEvent;
	public static event Action AlertCancelledEvent;

	public static Alert Current { get; private set; }

	static Func<string, string> _localize;

	public static void Show(string title, string message, params string[] buttons)
	{
		Current = new Alert { Title = Localize(title), Message = Localize(message), Buttons = buttons.Select(Localize).ToArray() };
	}

	public static void Press(string caption)
	{
		Current = null;
		if (AlertButtonClickedEvent != null)
		{
			AlertButtonClickedEvent(caption);
		}
	}

	public static void Cancel()
	{
		Current = null;
		if (AlertCancelledEvent != null)
		{
			AlertCancelledEvent();
		}
	}

	// The device dialog shows the game's localized text: the game's own StringLocalizationExtension.Localize.
	static string Localize(string key)
	{
		if (_localize == null)
		{
			MethodInfo m = AppDomain.CurrentDomain.GetAssemblies()
				.Select(a => a.GetType("StringLocalizationExtension"))
				.Where(t => t != null)
				.Select(t => t.GetMethod("Localize", new[] { typeof(string) }))
				.FirstOrDefault(x => x != null);
			if (m == null)
			{
				return key;
			}
			_localize = (Func<string, string>)Delegate.CreateDelegate(typeof(Func<string, string>), m);
		}
		return _localize(key);
	}
}

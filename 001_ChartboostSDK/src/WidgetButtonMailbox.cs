using UnityEngine;

/// <summary>
/// The mailbox button: the mail icon and the count of unread messages (none shown at zero),
/// asked again every second.
/// </summary>
public class WidgetButtonMailbox : MetroButton
{
	public static WidgetButtonMailbox Create(float scale)
	{
		WidgetButtonMailbox button = new GameObject(typeof(WidgetButtonMailbox).ToString()).AddComponent<WidgetButtonMailbox>();
		button.ChangeStyle(MetroStyle.Transparent);
		button.Add(MetroIcon.Create(MenuSpriteID.ICONMAIL, scale));
		MetroLabel count = MetroLabelTimer.Create(MetroStyle.Badge, UnreadCount);
		count.SetAlignment(MetroAlign.TopRight);
		button.Add(count);
		return button;
	}

	private static string UnreadCount()
	{
		int unread = AutoSingleton<GameStateRemoteSyncManager>.Instance.State.Mailbox.GetMessages().FindAll(m => !m.IsRead.Value).Count;
		return unread > 0 ? unread.ToString() : string.Empty;
	}
}

using UnityEngine;

/// <summary>
/// A row of the mailbox page: the message's title beside its mail icon (opens the message) and a
/// delete button. Rows alternate their colour by index.
/// </summary>
public class WidgetMailMessageRow : MetroWidget
{
	public static WidgetMailMessageRow Create(MailMessage message, int index)
	{
		GameObject go = new GameObject(typeof(WidgetMailMessageRow).ToString());
		return go.AddComponent<WidgetMailMessageRow>().Setup(message, index);
	}

	private WidgetMailMessageRow Setup(MailMessage message, int index)
	{
		MetroLayout layout = MetroLayout.Create(Direction.horizontal);
		Add(layout);

		string icon = message.IsRead.Value ? MenuSpriteID.ICONMAILEMPTY : MenuSpriteID.ICONMAIL;
		MetroButton open = WidgetIconButton.Create(MetroStyle.Transparent, message.Title, icon, 0.6f);
		open.SetMass(6f);
		open.OnButtonClicked += () => Mailbox.ShowMessage(message);
		layout.Add(open);

		MetroButton delete = MetroButton.Create(MetroStyle.Transparent);
		delete.SetConstraint(MetroConstraint.Square);
		delete.Add(MetroIcon.Create(MenuSpriteID.ICONREMOVE, 0.6f));
		delete.OnButtonClicked += () =>
		{
			delete.enabled = false;
			GameStateSyncOpExecutor.DeleteOp(message.UID);
		};
		layout.Add(delete);

		UpdateLayoutStyle(index);
		return this;
	}

	public void UpdateLayoutStyle(int index)
	{
		ClearBackground();
		AddBackground(new MetroBackgroundSolid(index % 2 == 0 ? MenuSkin.ColorRowEven : MenuSkin.ColorRowOdd));
	}
}

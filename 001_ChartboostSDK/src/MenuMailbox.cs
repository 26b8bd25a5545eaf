/*
 * Lists mailbox messages as rows in a vertical slider inside a viewport, and rebuilds or patches
 * the list when the shared mailbox state changes. Setup creates the UID-to-row map and calls
 * SetupContent, which clears the page, builds the layout and fills it. While enabled, the page
 * listens for inserted, deleted, expired and newly ready messages. Inserts, deletions and expiries
 * refill the slider from the mailbox, while a newly ready message is inserted at the top without a
 * refill. Only messages that report ready get rows, and a mailbox with no messages shows a wrapped
 * empty label instead.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuMailbox : MenuContent
{
	private const float ITEM_FIXED_HEIGHT = 1f;
	
	/// <summary>
	/// Viewport layer, which is also applied to every row.
	/// </summary>
	private int _viewportLayer;
	
	private MetroSlider _slider;
	/// <summary>
	/// Maps message UID to its row, which lets OnNewMessageReady skip messages already listed. The
	/// empty label has no entry, so the map is empty when only that label is shown.
	/// </summary>
	private Dictionary<string, MetroWidget> _widgets;

    public override MetroWidget Navigation()
    {
        return TitleWithBackButton("txt_menuMailboxHeader");
    }

    public override void OnBackButton()
    {
        MenuContainer.Instance.ChangeTab(WidgetTabsBar.Tabs.garage);
    }

	public static MenuMailbox Create()
	{
		GameObject go = new GameObject ("MenuMailbox");
		return go.AddComponent<MenuMailbox>().Setup ();
	}
	
	private MenuMailbox Setup ()
	{
		//Widget names list
		_widgets = new Dictionary<string, MetroWidget>();
		
		//Viewport
		_viewportLayer = 12;
		
		//init UI
		SetupContent();
		
		return this;
	}
	
	private void SetupContent ()
	{
		Clear ();
		
		//Layout
		MetroLayout root = MetroLayout.Create(Direction.vertical);
		Add (root);
		
		MetroLayout bg = MetroLayout.Create(MetroStyle.FramedLayout, Direction.vertical);
		root.Add (bg);
		root.Add (MetroSpacer.Create().SetFixedSize(0.1f));

		bg.Add (MetroSpacer.Create().SetFixedSize(0.02f));

		MetroViewport viewport = MetroViewport.Create(_viewportLayer);
		viewport.SetPadding(0.1f, 0.08f);
		bg.Add(viewport);
		
		_slider = MetroSlider.Create(Direction.vertical, 8.5f, false);
		viewport.Add(_slider);
		
		FillMailbox();
	}
	
	#region Hooks
	
	private void OnEnable()
	{
		AutoSingleton<GameStateRemoteSyncManager>.Instance.State.Mailbox.Messages.AddInsertListener(OnMessagesAdded);
		AutoSingleton<GameStateRemoteSyncManager>.Instance.State.Mailbox.Messages.AddDeleteListener(OnMessagesDeleted);
		AutoSingleton<GameStateRemoteSyncManager>.Instance.State.Mailbox.AddExpirationListener(OnMessageExpired);
		AutoSingleton<GameStateRemoteSyncManager>.Instance.State.Mailbox.AddMessageReadyListener(OnNewMessageReady);
	}
	
	private void OnDisable()
	{
		// Listeners are removed only when IsCreated reports the manager exists.
		if(AutoSingleton<GameStateRemoteSyncManager>.IsCreated())
		{
			AutoSingleton<GameStateRemoteSyncManager>.Instance.State.Mailbox.Messages.RemoveInsertListener(OnMessagesAdded);
			AutoSingleton<GameStateRemoteSyncManager>.Instance.State.Mailbox.Messages.RemoveDeleteListener(OnMessagesDeleted);
			AutoSingleton<GameStateRemoteSyncManager>.Instance.State.Mailbox.RemoveExpirationListener(OnMessageExpired);
			AutoSingleton<GameStateRemoteSyncManager>.Instance.State.Mailbox.RemoveMessageReadyListener(OnNewMessageReady);
		}
	}
	
	private void OnNewMessageReady(MailMessage message)
	{
		if(_widgets.Count == 0)
		{
			// only the empty label is listed: the list is filled afresh, this message with it
			OnMailboxUpdate();
		}
		//make sure it's not there
		if(!_widgets.ContainsKey(message.UID))
		{
			//fresh messages first
			MetroWidget widget = WidgetMailMessageRow.Create(message, 0).SetLayer(_viewportLayer);
			widget.SetFixedSize(ITEM_FIXED_HEIGHT);
			// Inserting at index 0 shifts every row down by one, so the row styles below are
			// recomputed from their new positions.
			_slider.Insert(0, widget);
			_widgets[message.UID] = widget;
			
			UpdateLayoutStyles();
			
			_slider.Reflow();
		}
		
		RefreshVisibility();
	}
	
	private void OnMessagesAdded(string messageId, MailMessage message)
	{
		// Going from none to one message rebuilds the whole page in place of the empty-label
		// layout. Any larger count just refills the slider.
		if(AutoSingleton<GameStateRemoteSyncManager>.Instance.State.Mailbox.GetMessages().Count == 1)
		{
			SetupContent();
			Reflow ();
		}
		else
		{
			OnMailboxUpdate();
		}
		
		RefreshVisibility();
	}
	
	private void OnMessagesDeleted(Dictionary<string, MailMessage> removedMessages)
	{
		// When the last message goes, the page is rebuilt so the empty label is shown. Otherwise
		// the slider is refilled.
		if(AutoSingleton<GameStateRemoteSyncManager>.Instance.State.Mailbox.IsEmpty())
		{
			SetupContent();
			Reflow ();
		}
		else
		{
			OnMailboxUpdate();
		}
		
		RefreshVisibility();
	}
	
	private void OnMessageExpired(MailMessage message)
	{
		// Expiry is handled as a deletion of that single message.
		Dictionary<string, MailMessage> removedMessages = new Dictionary<string, MailMessage>();
		removedMessages.Add(message.UID, message);
		
		this.OnMessagesDeleted(removedMessages);
		
		RefreshVisibility();
	}
	
	#endregion
	
	private void OnMailboxUpdate()
	{
		FillMailbox();
		_slider.Reflow ();
	}
	
	/// <summary>
	/// Each row gets its index among the slider's children. Non-row children are skipped but still
	/// advance the count.
	/// </summary>
	private void UpdateLayoutStyles()
	{
		int count = 0;
		
		List<MetroWidget> childs = _slider.GetChilds ();
		
		foreach(MetroWidget widget in childs)
		{
			WidgetMailMessageRow row = widget as WidgetMailMessageRow;
			
			if(row != null)
				row.UpdateLayoutStyle(count);
			
			++count;
		}
	}
	
	private void FillMailbox()
	{
		_widgets.Clear ();
		_slider.Clear ();
		
		List<MailMessage> messages = AutoSingleton<GameStateRemoteSyncManager>.Instance.State.Mailbox.GetMessages();
		int count = 0;
		
		
		if(messages.Count == 0)
		{
			_slider.Add(MetroLabel.Create("txt_mailboxEmpty".Localize().Wrap(30)).SetMass(5));
		}
		else
		{
			foreach(MailMessage message in messages)
			{
				// Messages that are not yet ready get no row; OnNewMessageReady can add them
				// later. The count advances only for added rows, so row indices stay contiguous.
				if(message.IsReady())
				{
					MetroWidget widget = WidgetMailMessageRow.Create(message, count).SetLayer(_viewportLayer);
					widget.SetFixedSize(ITEM_FIXED_HEIGHT);
					_slider.Add(widget);
					_widgets[message.UID] = widget;
					
					++count;
				}
			}
		}
	}
	
}

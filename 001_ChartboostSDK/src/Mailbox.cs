/*
 * Keeps mail messages in a saved dictionary by UID and watches their dates. On insertion, a
 * listener is hooked on the expiration date, and on the ready date if the message isn't ready yet;
 * deletion removes both. When a watched date passes, the date node's parent message goes to the
 * ready or expiration listeners. GetMessages builds a filtered, sorted list on each call.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The synced mailbox: messages by UID. It lists the ready, unexpired messages newest first, and
/// tells its listeners when a message gets ready or expires.
/// </summary>
public class Mailbox : CustomDataNode<Mailbox>
{
	private readonly DictDataNode<MailMessage> _messages;
	private Action<MailMessage> _expirationListeners;
	private Action<MailMessage> _messageReadyListeners;

	public Mailbox() : base(false)
	{
		_messages = AddChild("Messages", new DictDataNode<MailMessage>(false));
		_messages.AddInsertListener(OnMessageInserted);
		_messages.AddDeleteListener(OnMessagesDeleted);
	}

	public DictDataNode<MailMessage> Messages
	{
		get { return _messages; }
	}

	public List<MailMessage> GetMessages()
	{
		// A new list on every call, so callers may change it freely.
		List<MailMessage> messages = new List<MailMessage>(_messages.Values).FindAll(m => m.IsReady() && !m.IsExpired());
		// Comparing y to x puts the latest ReadyDate first.
		messages.Sort((x, y) => y.ReadyDate.Value.CompareTo(x.ReadyDate.Value));
		return messages;
	}

	public bool IsEmpty()
	{
		// Empty means there is no ready, unexpired message, even when the dictionary holds future
		// or expired ones.
		return GetMessages().Count == 0;
	}

	/// <summary>
	/// Reads the message on the server (which redeems its rewards), then shows it.
	/// </summary>
	public static void ShowMessage(MailMessage message)
	{
		// The popup is created only in the ReadOp callback, after the read completes.
		GameStateSyncOpExecutor.ReadOp(message, () =>
		{
			PopupMailMessage popup = MetroMenuPage.Create<PopupMailMessage>().Setup(message);
			AutoSingleton<MetroMenuStack>.Instance.Push(popup, MetroAnimation.popup);
		});
	}

	#region Listeners

	public void AddExpirationListener(Action<MailMessage> listener)
	{
		_expirationListeners += listener;
	}

	public void RemoveExpirationListener(Action<MailMessage> listener)
	{
		_expirationListeners -= listener;
	}

	public void AddMessageReadyListener(Action<MailMessage> listener)
	{
		_messageReadyListeners += listener;
	}

	public void RemoveMessageReadyListener(Action<MailMessage> listener)
	{
		_messageReadyListeners -= listener;
	}

	private void OnMessageInserted(string uid, MailMessage message)
	{
		if (!message.IsReady())
		{
			// A message that is already ready gets no ready listener, so it never reaches the
			// message-ready listeners.
			message.ReadyDate.AddExpirationListener(OnReadyDatePassed);
		}
		message.ExpirationDate.AddExpirationListener(OnExpirationDatePassed);
	}

	private void OnMessagesDeleted(Dictionary<string, MailMessage> messages)
	{
		foreach (MailMessage message in messages.Values)
		{
			message.ReadyDate.RemoveExpirationListener(OnReadyDatePassed);
			message.ExpirationDate.RemoveExpirationListener(OnExpirationDatePassed);
		}
	}

	private void OnReadyDatePassed(DateTimeDataNode date)
	{
		if (_messageReadyListeners != null)
		{
			// The ready date's parent node is the MailMessage that holds it, hence the cast.
			_messageReadyListeners((MailMessage)date.GetParent());
		}
	}

	private void OnExpirationDatePassed(DateTimeDataNode date)
	{
		if (_expirationListeners != null)
		{
			_expirationListeners((MailMessage)date.GetParent());
		}
	}

	#endregion
}

/*
 * Holds one mailbox message as a data node whose fields are child nodes registered in the
 * constructor under their keys. The base ApplyJsonData fills the nodes, and the override also
 * reads OpenGameData, which has no node of its own. Readiness and expiry compare the current UTC
 * time with the two date nodes. Rewards are parsed lazily from the Rewards text and cached until
 * that text changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A message of the synced mailbox: texts, an action (a URL, a product or another app to open),
/// rewards given when it is read, and the window from its ready date to its expiration date.
/// </summary>
public class MailMessage : CustomDataNode<MailMessage>
{
	private readonly StringDataNode _uid;
	private readonly StringDataNode _contextId;
	private readonly StringDataNode _title;
	private readonly StringDataNode _content;
	private readonly StringDataNode _imageUrl;
	private readonly StringDataNode _messageUrl;
	private readonly StringDataNode _buttonText;
	private readonly StringDataNode _productId;
	private readonly StringDataNode _rewards;
	private readonly BoolDataNode _showCloseButton;
	private readonly BoolDataNode _showExpirationDate;
	private readonly BoolDataNode _showOnReceived;
	private readonly BoolDataNode _isRead;
	private readonly BoolDataNode _isRedeemed;
	private readonly DateTimeDataNode _readyDate;
	private readonly DateTimeDataNode _expirationDate;
	/// <summary>
	/// Not a child node: only ApplyJsonData sets it, and each call replaces it.
	/// </summary>
	private Hashtable _openGameData;
	/// <summary>
	/// Starts null, so the first GetRewards call always parses; after that, parsing happens again
	/// only when the Rewards text differs from this copy.
	/// </summary>
	private string _parsedRecipe;
	private List<Reward> _parsedRewards;

	public MailMessage() : base(false)
	{
		_uid = Text("UID");
		_contextId = Text("ContextId");
		_title = Text("Title");
		_content = Text("Content");
		_imageUrl = Text("ImageURL");
		_messageUrl = Text("MessageURL");
		_buttonText = Text("ButtonText");
		_productId = Text("ProductId");
		_rewards = Text("Rewards");
		_showCloseButton = Flag("ShowCloseButton");
		_showExpirationDate = Flag("ShowExpirationDate");
		_showOnReceived = Flag("ShowOnReceived");
		_isRead = Flag("IsRead");
		_isRedeemed = Flag("IsRedeemed");
		// A message with no ready date is ready at once, because UtcNow is always at or after
		// MinValue.
		_readyDate = AddChild("ReadyDate", new DateTimeDataNode(DateTime.MinValue, false));
		// Without an expiration date, IsExpired stays false, since UtcNow never reaches MaxValue.
		_expirationDate = AddChild("ExpirationDate", new DateTimeDataNode(DateTime.MaxValue, false));
	}

	#region Properties

	public string UID { get { return _uid.Value; } }
	public string ContextId { get { return _contextId.Value; } }
	public string Title { get { return _title.Value; } }
	public string Content { get { return _content.Value; } }
	public string ImageURL { get { return _imageUrl.Value; } }
	public string MessageURL { get { return _messageUrl.Value; } }
	public string ButtonText { get { return _buttonText.Value; } }
	public string ProductId { get { return _productId.Value; } }
	public bool ShowCloseButton { get { return _showCloseButton.Value; } }
	public bool ShowExpirationDate { get { return _showExpirationDate.Value; } }
	public bool ShowOnReceived { get { return _showOnReceived.Value; } }
	/// <summary>
	/// Returns the node itself rather than its value, unlike the flags above it.
	/// </summary>
	public BoolDataNode IsRead { get { return _isRead; } }
	public bool IsRedeemed { get { return _isRedeemed.Value; } }
	public DateTimeDataNode ReadyDate { get { return _readyDate; } }
	public DateTimeDataNode ExpirationDate { get { return _expirationDate; } }

	#endregion

	public bool IsReady()
	{
		// The comparison is inclusive, so a message is ready at the exact ready instant; both
		// sides are in UTC.
		return DateTime.UtcNow >= _readyDate.Value;
	}

	public bool IsExpired()
	{
		// A message counts as expired from the exact expiration instant onwards.
		return DateTime.UtcNow >= _expirationDate.Value;
	}

	/// <summary>
	/// Null when the message gives nothing. The recipe (see Reward.ParseReward) is parsed once, so
	/// what the popup shows is what reading redeems.
	/// </summary>
	public List<Reward> GetRewards()
	{
		// Compares string contents: if Rewards changes from "a" to "b", the next call parses
		// again; a repeat of "b" reuses the cached list.
		if (_parsedRecipe != _rewards.Value)
		{
			_parsedRecipe = _rewards.Value;
			_parsedRewards = string.IsNullOrEmpty(_parsedRecipe) ? null : Reward.ParseReward(_parsedRecipe);
		}
		return _parsedRewards;
	}

	/// <summary>
	/// The app the action opens, {Scheme, StoreURL}, or null.
	/// </summary>
	public Hashtable GetOpenGameData()
	{
		return _openGameData;
	}

	public override void ApplyJsonData(object data)
	{
		base.ApplyJsonData(data);
		IDictionary table = data as IDictionary;
		// Data that is not a dictionary, a missing OpenGameData entry, or one that is not a
		// Hashtable all leave this null.
		_openGameData = table == null ? null : table["OpenGameData"] as Hashtable;
	}

	private StringDataNode Text(string key)
	{
		// Text fields default to empty strings.
		return AddChild(key, new StringDataNode(string.Empty, false));
	}

	private BoolDataNode Flag(string key)
	{
		return AddChild(key, new BoolDataNode(false, false));
	}
}

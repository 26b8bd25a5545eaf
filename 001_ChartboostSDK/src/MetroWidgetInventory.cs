/*
 * Shows one loot item as an icon, a spacer and a right-aligned amount label laid out in one
 * direction, and can keep the amount in step with the player's loot inventory. Either Create
 * overload builds a GameObject, and Setup builds the inner layout that every later child goes
 * into. Live updates only start once EnableRefreshOnInventoryChange registers a change listener
 * for the stored loot id. UpdateInventory moves that listener when the item changes, and Cleanup
 * removes it.
 */
using UnityEngine;

public class MetroWidgetInventory : MetroWidget
{
	private string _lootId;

	private LootItemVisual _liv;
	private MetroLabel _label;
	private MetroWidget _layout;

	/// <summary>
	/// When true, amounts of 10000 or more are shortened to whole thousands with a "k" suffix.
	/// </summary>
	private bool _trunc;
	/// <summary>
	/// Set by EnableRefreshOnInventoryChange; UpdateInventory re-registers the listener only when
	/// this is set.
	/// </summary>
	private bool _refresh;

	public static MetroWidgetInventory Create( LootItemAmount loot, float scale, Direction dir, bool useGlue, bool trunc=false)
	{
		var go = new GameObject(typeof(MetroWidgetInventory).ToString());
		return go.AddComponent<MetroWidgetInventory>().Setup(loot, scale, dir, MenuSkin.FontDefault, useGlue, trunc);
	}
	
	public static MetroWidgetInventory Create(LootItemAmount loot, float scale, Direction dir, MetroFont font, bool useGlue, bool trunc=false)
	{
		var go = new GameObject(typeof(MetroWidgetInventory).ToString());
		return go.AddComponent<MetroWidgetInventory>().Setup(loot, scale, dir, font, useGlue, trunc);
	}
	
	private MetroWidgetInventory Setup( LootItemAmount loot, float scale, Direction dir, MetroFont font, bool useGlue, bool trunc)
	{	
		_lootId = loot.LootItem.Id;
		_trunc = trunc;
		_layout = useGlue ? MetroGlue.Create(dir) : (MetroWidget)MetroLayout.Create(dir);
		// base.Add is needed here because the Add override forwards children into _layout, which
		// would add the layout into itself.
		base.Add(_layout);
		
		_liv = LootItemVisual.Create(loot.LootItem, scale);
		var icon = MetroIcon.Create(_liv.gameObject);
		_layout.Add( icon);
		
		_layout.Add(MetroSpacer.Create().SetFixedSize(0.1f));
		
		_label = MetroLabel.Create(new MetroStyleWidgetInventory(loot.LootItem.Id, font), string.Empty);
		_label.SetMass(3f);
		_label.SetAlignment(MetroAlign.Right);
		
		// Run before the label is added to the layout, so it is first laid out with its real text.
		UpdateAmount(loot.Amount);
		
		_layout.Add(_label);
		
		return this;
	}
	
	public void EnableRefreshOnInventoryChange()
	{
		_refresh = true;
		AddListener(_lootId);
	}
	
	private void OnInventoryChanged( int amount, object context)
	{
		UpdateAmount(amount);
	}
	
	protected override void Cleanup ()
	{
		RemoveListener(_lootId);
		base.Cleanup ();
	}
	
	private void AddListener(string lootId)
	{
		// Removing first keeps a repeat call from registering the same handler twice for one id.
		AutoSingleton<GameStateLocalManager>.Instance.State.Profile.LootInventory.RemoveChangeListener( lootId, OnInventoryChanged);
		AutoSingleton<GameStateLocalManager>.Instance.State.Profile.LootInventory.AddChangeListener( lootId, OnInventoryChanged);
	}
	
	private void RemoveListener(string lootId)
	{
		// The manager is touched only if it already exists, so cleanup during teardown does
		// nothing once it is gone.
		if( AutoSingleton<GameStateLocalManager>.IsCreated())
			AutoSingleton<GameStateLocalManager>.Instance.State.Profile.LootInventory.RemoveChangeListener( lootId, OnInventoryChanged);
	}
	
	public override MetroWidget SetAlignment (MetroAlign alignment)
	{
		// The null check covers alignment being set before Setup has built the layout.
		if(_layout != null)
		{
			_layout.SetAlignment(alignment);
		}
		return base.SetAlignment(alignment);
	}
	
	/// <summary>
	/// A listener that is already registered moves to the new id.
	/// </summary>
	public void UpdateInventory( LootItemAmount loot)
	{
		if (_refresh)
		{
			RemoveListener(_lootId);
			AddListener(loot.LootItem.Id);
		}
		_lootId = loot.LootItem.Id;
		UpdateAmount(loot.Amount);
	}

	public void UpdateAmount(int amount)
	{
		if(_label != null)
		{
			// With truncation on, 12345 gives FloorToInt(12.345) = 12 and shows "12k", while 9999
			// shows "9999".
			_label.SetText(_trunc && amount >= 10000 ? Mathf.FloorToInt(amount/1000.0f) + "k" : amount.ToString());
			_layout.Refresh();
		}
	}

	public MetroLabel GetLabel()
	{
		return _label;
	}

	public override MetroWidget Add(MetroWidget child)
	{
		return _layout.Add(child);
	}
}

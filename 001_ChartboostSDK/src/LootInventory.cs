/*
 * Keeps loot amounts in two saved dictionaries: plain integers for fixed loot and time-varying
 * values for the rest. Reads check the fixed dictionary first, then the variable one, and give 0
 * for an unknown id. Add and Apply change these children, and the change listener registered in
 * the constructor then calls every per-id listener with its id's current amount. An id unknown to
 * both dictionaries that reaches Add is created as fixed loot.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The player's loot: fixed amounts (gold, bucks, garage slots...) and time-varying ones (gas) by
/// loot id. Listeners per loot id get the new amount and the transaction context on every change.
/// </summary>
public class LootInventory : CustomDataNode<LootInventory>
{
	private readonly DictDataNode<IntDataNode> _fixedInventory;
	private readonly DictDataNode<BasicTimeVariableValue> _variableInventory;
	private readonly Dictionary<string, Action<int, object>> _listeners = new Dictionary<string, Action<int, object>>();

	public LootInventory() : base(true)
	{
		_fixedInventory = AddChild("FixedInventory", new DictDataNode<IntDataNode>(true));
		_variableInventory = AddChild("VariableInventory", new DictDataNode<BasicTimeVariableValue>(true));
		// Changes anywhere under this node reach OnInventoryChanged, which fans them out to the
		// per-id listeners.
		AddChangeListener(OnInventoryChanged);
	}

	public DictDataNode<IntDataNode> FixedInventory { get { return _fixedInventory; } }

	public DictDataNode<BasicTimeVariableValue> VariableInventory { get { return _variableInventory; } }

	public int GetAmount(string lootItemId)
	{
		if (_fixedInventory.ContainsKey(lootItemId))
		{
			return _fixedInventory[lootItemId].Value;
		}
		// Eval gives the variable value's current amount; an id found in neither dictionary counts
		// as 0.
		return _variableInventory.ContainsKey(lootItemId) ? _variableInventory[lootItemId].Eval() : 0;
	}

	public LootItemAmount Get(string lootItemId)
	{
		return new LootItemAmount(lootItemId, GetAmount(lootItemId));
	}

	public bool CanAfford(LootItemAmount price)
	{
		return GetAmount(price.LootItemId) >= price.Amount;
	}

	/// <summary>
	/// Adds the amount (a negative one spends); a time-varying amount may go past its maximum.
	/// </summary>
	public void Add(LootItemAmount loot)
	{
		string id = loot.LootItemId;
		if (_variableInventory.ContainsKey(id))
		{
			// Writes the current evaluated amount plus the change; e.g. 9 gas with a maximum of 10
			// plus 3 becomes 12.
			_variableInventory[id].SetValue(GetAmount(id) + loot.Amount);
		}
		else if (_fixedInventory.ContainsKey(id))
		{
			_fixedInventory[id].Value += loot.Amount;
		}
		else
		{
			// A negative amount for a new id is stored as it is.
			_fixedInventory.Add(id, new IntDataNode(loot.Amount));
		}
	}

	public void Apply(VariableLootItem loot)
	{
		if (!_variableInventory.ContainsKey(loot.LootItemId))
		{
			SilentDebug.LogWarning("No variable loot " + loot.LootItemId);
			return;
		}

		BasicTimeVariableValue value = _variableInventory[loot.LootItemId];
		// The float amount is rounded to an int first; e.g. 1.6 becomes 2.
		int amount = UnityEngine.Mathf.RoundToInt(loot.Amount);
		switch (loot.Param)
		{
		case VariableLootItem.LootParam.refill:
			// Fills up to the maximum but keeps an amount already above it; e.g. 12 with a maximum
			// of 10 stays 12.
			value.SetValue(Math.Max(value.Eval(), value.MaxValue));
			break;
		case VariableLootItem.LootParam.max:
			// Raises only the cap; the current amount is left unchanged.
			value.MaxValue += amount;
			break;
		case VariableLootItem.LootParam.upgrade:
			value.SetValue(value.Eval() + amount);
			break;
		}
	}

	/// <summary>
	/// Room left below the maximum: the gas cap, INVENTORY_CAR_MAX_CAPACITY for garage slots, else none.
	/// </summary>
	public int AmountMissing(string lootItemId)
	{
		if (_variableInventory.ContainsKey(lootItemId))
		{
			return _variableInventory[lootItemId].MaxValue - GetAmount(lootItemId);
		}
		if (lootItemId == LootItemFactory.LOOT_GARAGE_SLOT)
		{
			// 100 is the fallback passed to the lookup for the capacity key.
			return Databases.KeyValueDB.Get(KeyValues.INVENTORY_CAR_MAX_CAPACITY, 100) - GetAmount(lootItemId);
		}
		return int.MaxValue;
	}

	#region Listeners

	public void AddChangeListener(string lootItemId, Action<int, object> listener)
	{
		Action<int, object> listeners;
		_listeners.TryGetValue(lootItemId, out listeners);
		// With no entry, TryGetValue leaves listeners null, and null plus the delegate is just the
		// new listener.
		_listeners[lootItemId] = listeners + listener;
	}

	public void RemoveChangeListener(string lootItemId, Action<int, object> listener)
	{
		Action<int, object> listeners;
		if (_listeners.TryGetValue(lootItemId, out listeners))
		{
			// Removing the last listener leaves a null entry in the dictionary, which
			// OnInventoryChanged skips.
			_listeners[lootItemId] = listeners - listener;
		}
	}

	private void OnInventoryChanged(LootInventory inventory, object context)
	{
		// Iterates over a copy, so a listener may add or remove listeners while being called.
		foreach (KeyValuePair<string, Action<int, object>> entry in new List<KeyValuePair<string, Action<int, object>>>(_listeners))
		{
			if (entry.Value != null)
			{
				// Each listener gets its own id's amount on any change, even when that id did not
				// change.
				entry.Value(GetAmount(entry.Key), context);
			}
		}
	}

	#endregion
}

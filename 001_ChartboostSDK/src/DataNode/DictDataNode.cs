/*
 * A keyed collection of child nodes that records what each change inserted or removed. The next
 * InvokeChangeListener hands these records to the listeners and then clears them. A change made
 * outside a transaction commits at once, so its listeners run straight away. RemoveAll groups its
 * removals into one transaction.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Nodes by key, saved as a JSON object. Insert and delete listeners are called when the transaction
/// ends, before the change listeners. Applying data updates the kept keys in place.
/// </summary>
public class DictDataNode<T> : DataNode<DictDataNode<T>> where T : IDataNode, new()
{
	private readonly Dictionary<string, T> _items = new Dictionary<string, T>();
	/// <summary>
	/// One pair is recorded for each attach, in order, null nodes included.
	/// </summary>
	private readonly List<KeyValuePair<string, T>> _inserted = new List<KeyValuePair<string, T>>();
	/// <summary>
	/// Keyed by id, so only the last node detached under a key is reported.
	/// </summary>
	private readonly Dictionary<string, T> _deleted = new Dictionary<string, T>();
	private Action<string, T> _insertListeners;
	private Action<Dictionary<string, T>> _deleteListeners;

	public DictDataNode() : this(true)
	{
	}

	public DictDataNode(bool logWarnings) : base(logWarnings)
	{
	}

	public int Count
	{
		get { return _items.Count; }
	}

	public Dictionary<string, T>.KeyCollection Keys
	{
		get { return _items.Keys; }
	}

	public Dictionary<string, T>.ValueCollection Values
	{
		get { return _items.Values; }
	}

	public T this[string key]
	{
		get { return _items[key]; }
		set
		{
			T old;
			if (_items.TryGetValue(key, out old))
			{
				// Assigning the node already stored does nothing and raises no event.
				if (ReferenceEquals(old, value))
				{
					return;
				}
				// A replaced key is reported twice: the old node to the delete listeners and the
				// new one to the insert listeners.
				Detach(key, old);
			}
			_items[key] = value;
			Attach(key, value);
		}
	}

	public bool ContainsKey(string key)
	{
		return _items.ContainsKey(key);
	}

	/// <summary>
	/// Throws when the key is there already.
	/// </summary>
	public void Add(string key, T node)
	{
		_items.Add(key, node);
		Attach(key, node);
	}

	public bool Remove(string key)
	{
		T old;
		if (!_items.Remove(key, out old))
		{
			return false;
		}
		Detach(key, old);
		// Detach raises no event itself, so removal propagates here. Replacement gets its event
		// from Attach.
		PropagateChangeEvent();
		return true;
	}

	public void RemoveAll(IEnumerable<string> keys)
	{
		// One transaction lets the delete listeners run once, with all removed keys together.
		ExecuteTxn(() =>
		{
			foreach (string key in keys)
			{
				Remove(key);
			}
		});
	}

	#region Listeners

	public void AddInsertListener(Action<string, T> listener)
	{
		_insertListeners += listener;
	}

	public void RemoveInsertListener(Action<string, T> listener)
	{
		_insertListeners -= listener;
	}

	public void AddDeleteListener(Action<Dictionary<string, T>> listener)
	{
		_deleteListeners += listener;
	}

	public void RemoveDeleteListener(Action<Dictionary<string, T>> listener)
	{
		_deleteListeners -= listener;
	}

	public override void InvokeChangeListener(object txnContext)
	{
		if (_deleted.Count > 0)
		{
			// Copied and cleared before the listeners run, so a change a listener makes is
			// recorded for a later call and not wiped.
			Dictionary<string, T> deleted = new Dictionary<string, T>(_deleted);
			_deleted.Clear();
			if (_deleteListeners != null)
			{
				_deleteListeners(deleted);
			}
		}
		if (_inserted.Count > 0)
		{
			KeyValuePair<string, T>[] inserted = _inserted.ToArray();
			_inserted.Clear();
			foreach (KeyValuePair<string, T> entry in inserted)
			{
				if (_insertListeners != null)
				{
					_insertListeners(entry.Key, entry.Value);
				}
			}
		}
		base.InvokeChangeListener(txnContext);
	}

	#endregion

	public override object ToJsonData()
	{
		Hashtable data = new Hashtable();
		foreach (KeyValuePair<string, T> entry in _items)
		{
			// A null entry is saved as JSON null.
			data[entry.Key] = entry.Value == null ? null : entry.Value.ToJsonData();
		}
		return data;
	}

	/// <summary>
	/// Keys missing from the data are removed; a null entry is kept as null.
	/// </summary>
	public override void ApplyJsonData(object data)
	{
		// Data that is not a dictionary acts as an empty one and removes every key.
		IDictionary table = data as IDictionary ?? new Hashtable();
		// The keys are copied first because Remove changes the dictionary while it is being
		// walked.
		foreach (string key in new List<string>(_items.Keys))
		{
			if (!table.Contains(key))
			{
				Remove(key);
			}
		}
		foreach (DictionaryEntry entry in table)
		{
			string key = (string)entry.Key;
			T node;
			// An existing non-null node is updated in place, so it raises no insert event.
			if (entry.Value != null && _items.TryGetValue(key, out node) && node != null)
			{
				node.ApplyJsonData(entry.Value);
			}
			else if (entry.Value != null)
			{
				// The node is loaded before it is attached, so insert listeners that run at once
				// see its data.
				node = new T();
				node.ApplyJsonData(entry.Value);
				this[key] = node;
			}
			else
			{
				// When the key already holds null, the setter sees the same reference and raises
				// nothing.
				this[key] = default(T);
			}
		}
	}

	private void Attach(string key, T node)
	{
		if (node != null)
		{
			node.Init(this);
		}
		_inserted.Add(new KeyValuePair<string, T>(key, node));
		PropagateChangeEvent();
	}

	private void Detach(string key, T node)
	{
		if (node != null)
		{
			node.Init(null);
		}
		// The node is stored even when null, so delete listeners get every removed key.
		_deleted[key] = node;
	}
}

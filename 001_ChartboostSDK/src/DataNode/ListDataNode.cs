/*
 * Keeps an ordered run of child nodes that saves as an ArrayList of each child's JSON and reloads
 * by index, reusing the children it already holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// An ordered list of nodes, saved as a JSON array. Applying data updates the nodes in place by index.
/// </summary>
public class ListDataNode<T> : DataNode<ListDataNode<T>>, IEnumerable<T> where T : IDataNode, new()
{
	private readonly List<T> _items = new List<T>();

	public ListDataNode() : this(true)
	{
	}

	public ListDataNode(bool logWarnings) : base(logWarnings)
	{
	}

	public int Count
	{
		get { return _items.Count; }
	}

	public T this[int index]
	{
		get { return _items[index]; }
	}

	public void Add(T node)
	{
		// The node is initialised with this list before it is stored, and then one change event is
		// raised for the list.
		node.Init(this);
		_items.Add(node);
		PropagateChangeEvent();
	}

	public int RemoveAll(Predicate<T> match)
	{
		// A predicate that matches nothing returns 0 and raises no event.
		int count = _items.RemoveAll(match);
		if (count > 0)
		{
			PropagateChangeEvent();
		}
		return count;
	}

	public IEnumerator<T> GetEnumerator()
	{
		return _items.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	public override object ToJsonData()
	{
		ArrayList data = new ArrayList();
		foreach (T node in _items)
		{
			data.Add(node.ToJsonData());
		}
		return data;
	}

	public override void ApplyJsonData(object data)
	{
		// Data that is not a list, null included, counts as empty, so it clears every item.
		IList list = data as IList ?? new ArrayList();
		// Only a length change raises the list's own event, e.g. 3 items and 3 entries raise none
		// here; changes inside kept items are left to those items.
		bool resized = list.Count != _items.Count;
		for (int i = 0; i < list.Count; i++)
		{
			// Grows one node at a time: with 2 items and 4 entries, indexes 2 and 3 get nodes made
			// with new T().
			if (i == _items.Count)
			{
				T node = new T();
				node.Init(this);
				_items.Add(node);
			}
			_items[i].ApplyJsonData(list[i]);
		}
		// Trailing nodes beyond the data are dropped, e.g. 5 items and 3 entries remove indexes 3
		// and 4.
		if (_items.Count > list.Count)
		{
			_items.RemoveRange(list.Count, _items.Count - list.Count);
		}
		if (resized)
		{
			PropagateChangeEvent();
		}
	}
}

using System;
using System.Collections.Generic;

/// <summary>
/// Up to max items made by the factory; Get hands out a free one (null when all are in use),
/// Free returns the used ones that match.
/// </summary>
public class ManagedPool<T> where T : class
{
	private int _max;
	private Func<T> _factory;
	private List<T> _free = new List<T>();
	private List<T> _used = new List<T>();

	public ManagedPool(int max, Func<T> factory)
	{
		_max = max;
		_factory = factory;
	}

	public T Get()
	{
		T item = null;
		if (_free.Count > 0)
		{
			item = _free[_free.Count - 1];
			_free.RemoveAt(_free.Count - 1);
		}
		else if (_used.Count < _max)
		{
			item = _factory();
		}
		if (item != null)
		{
			_used.Add(item);
		}
		return item;
	}

	public void Free(Predicate<T> match)
	{
		_free.AddRange(_used.FindAll(match));
		_used.RemoveAll(match);
	}
}

/*
 * Picks items at random, in proportion to integer weights. Only positive weights count toward
 * _total and can be picked. With no positive weight, both Pick overloads return default(T).
 */
using System.Collections.Generic;

/// <summary>
/// Items picked at random in proportion to their integer weights.
/// </summary>
public class WeightedList<T>
{
	private List<KeyValuePair<T, int>> _items = new List<KeyValuePair<T, int>>();
	private int _total;

	public void Add(T item, int weight)
	{
		_items.Add(new KeyValuePair<T, int>(item, weight));
		_total += weight > 0 ? weight : 0;
	}

	public List<KeyValuePair<T, int>> GetList()
	{
		return _items;
	}

	public T Pick()
	{
		return PickAt(UnityEngine.Random.Range(0, _total));
	}

	public T Pick(System.Random random)
	{
		return PickAt(random.Next(_total));
	}

	private T PickAt(int roll)
	{
		foreach (var item in _items)
		{
			// Weights 3, 0 and 5 give a total of 8. A roll of 4 becomes 1 after the first item,
			// skips the zero weight, and goes below zero at the third item, which is returned.
			if (item.Value > 0 && (roll -= item.Value) < 0)
			{
				return item.Key;
			}
		}
		return default(T);
	}
}

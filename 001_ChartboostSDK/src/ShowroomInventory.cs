using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The museum: one shown-off car per body id, and the body ids the player has come across.
/// </summary>
public class ShowroomInventory : CustomDataNode<ShowroomInventory>, IEnumerable<CarProfile>
{
	private readonly DictDataNode<CarProfile> _cars;
	private readonly DictDataNode<BoolDataNode> _encountered;

	public ShowroomInventory() : base(true)
	{
		_cars = AddChild("Cars", new DictDataNode<CarProfile>(true));
		_encountered = AddChild("Encountered", new DictDataNode<BoolDataNode>(true));
	}

	public int Count { get { return _cars.Count; } }

	/// <summary>
	/// A copy of the shown-off cars by body id.
	/// </summary>
	public Dictionary<string, CarProfile> Inventory
	{
		get
		{
			Dictionary<string, CarProfile> cars = new Dictionary<string, CarProfile>();
			foreach (string bodyId in _cars.Keys)
			{
				cars[bodyId] = _cars[bodyId];
			}
			return cars;
		}
	}

	public CarProfile Get(BodyConfig bc)
	{
		return _cars.ContainsKey(bc.BodyID) ? _cars[bc.BodyID] : null;
	}

	public bool HasEncountered(BodyConfig bc)
	{
		return _encountered.ContainsKey(bc.BodyID) || _cars.ContainsKey(bc.BodyID);
	}

	public void Encounter(BodyConfig bc)
	{
		if (!_encountered.ContainsKey(bc.BodyID))
		{
			_encountered.Add(bc.BodyID, new BoolDataNode(true));
		}
	}

	/// <summary>
	/// Shows the car off in its body's slot, replacing the one there; raises OnCarShownInShowroom.
	/// </summary>
	public bool Add(CarProfile car)
	{
		if (car == null)
		{
			return false;
		}
		BodyConfig bc = car.GetBodyConfig();
		ExecuteTxn(() =>
		{
			_cars[bc.BodyID] = car;
			Encounter(bc);
		});
		GameEvents.OnCarShownInShowroom(car, Count);
		return true;
	}

	public IEnumerator<CarProfile> GetEnumerator()
	{
		return _cars.Values.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}

/*
 * Spawns pooled sequences of props and pickups along each new curve, and frees them once they pass
 * the camera. Setup must be called first: it seeds the generator, builds one pool per usable
 * config, reads the spacing ranges and optionally starts road signs and a light beam at the
 * distance limit. SpawnItems runs one coroutine per category.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GroundItemsHelper : MonoBehaviour
{
	Dictionary<string, GameObject> _prefabsLookup;

	Dictionary<GroundItemSequenceConfig, ManagedPool<GroundItemSequence>> _props;
	Dictionary<GroundItemSequenceConfig, ManagedPool<GroundItemSequence>> _pickups;

	RandomRange _propsRR;
	RandomRange _pickupsRR;
	/// <summary>
	/// Seeded in Setup and passed to every spacing and sequence pick, so the same seed repeats the
	/// same choices.
	/// </summary>
	System.Random _rnd;

	Transform _transform;
	
	bool _useRoadSigns;

	public GroundItemsHelper Setup(List<string> propIDs, List<string> pickupIDs, int distanceLimit, bool useRoadSigns, int seed)
	{
		_rnd = new System.Random(seed);

		_transform = transform;

		_useRoadSigns = useRoadSigns;
		
		_prefabsLookup = new Dictionary<string, GameObject>();

		_props = new Dictionary<GroundItemSequenceConfig, ManagedPool<GroundItemSequence>>();
		_pickups = new Dictionary<GroundItemSequenceConfig, ManagedPool<GroundItemSequence>>();

		InitializeDict(propIDs, _props);
		InitializeDict(pickupIDs, _pickups);
		
		KeyValueDatabase kvdb = Databases.KeyValueDB;
		
		// Sets the x spacing between sequences, with 30 and 50 as defaults.
		int minDistance = kvdb.Get<int>(KeyValues.PROPS_MIN_DISTANCE, 30);
		int maxDistance = kvdb.Get<int>(KeyValues.PROPS_MAX_DISTANCE, 50);
		_propsRR = new RandomRange(minDistance, maxDistance);
		
		minDistance = kvdb.Get<int>(KeyValues.PICKUPS_MIN_DISTANCE, 30);
		maxDistance = kvdb.Get<int>(KeyValues.PICKUPS_MAX_DISTANCE, 50);
		_pickupsRR = new RandomRange(minDistance, maxDistance);
		
		if (_useRoadSigns)
			AutoSingleton<FriendsRoadSignManager>.Instance.Create();
		
		if (distanceLimit > 0)
			LightBeam.Create(new Vector3(distanceLimit, 0, 0));
		return this;
	}
	
	void InitializeDict(List<string> ids, Dictionary<GroundItemSequenceConfig, ManagedPool<GroundItemSequence>> dict)
	{
		GroundItemSequenceDatabase db = Databases.GroundItemSequenceDB;

		List<GroundItemSequenceConfig> validGISC = new List<GroundItemSequenceConfig>();
		int maxWeight = 0;
		foreach (string gisID in ids)
		{
			if (gisID != GroundItemSequenceConfig.Invalid.GroundItemSequenceID)
			{
				GroundItemSequenceConfig gisc = db.GetConfig(gisID);
				if (gisc.GroundItemSequenceID == GroundItemSequenceConfig.Invalid.GroundItemSequenceID)
					Debug.LogWarning("Invalid ground item sequence");
				// Zero-weight configs are dropped. An unknown ID yields the Invalid config, which
				// has weight 0, so it is logged and then skipped.
				if (gisc.Weight > 0)
				{
					validGISC.Add(gisc);
					maxWeight = Mathf.Max(maxWeight, gisc.Weight);
				}
			}
		}
		
		if (maxWeight > 0)
		{
			foreach (GroundItemSequenceConfig gisc in validGISC)
			{
				GroundItemSequenceConfig copy = gisc;
				// Pool size scales with weight relative to the heaviest config, with a minimum of
				// 1. For example, weight 5 against a top weight of 10 gets half of
				// GroundItemSequenceMaxPoolSize, rounded.
				int maxPoolSize = Mathf.Max(Mathf.RoundToInt((float) copy.Weight / maxWeight * GameSettings.GroundItemSequenceMaxPoolSize), 1);
				// The delegate captures copy, so each pool creates sequences for its own config.
				ManagedPool<GroundItemSequence> mp = new ManagedPool<GroundItemSequence>(maxPoolSize, delegate {
					return GroundItemSequence.Create(copy, _transform, _prefabsLookup);
				});
				dict.Add(copy, mp);
			}
		}
	}
	
	public void SpawnItems(Curve curve)
	{
		StartCoroutine(SpawnCR(curve, _props, _propsRR));
		StartCoroutine(SpawnCR(curve, _pickups, _pickupsRR));

		if (_useRoadSigns)
			AutoSingleton<FriendsRoadSignManager>.Instance.SpawnRoadSign(curve);
	}

	IEnumerator SpawnCR(Curve curve, Dictionary<GroundItemSequenceConfig, ManagedPool<GroundItemSequence>> dict, RandomRange rr)
	{
		List<Vector3> points = curve.GetPoints();
		if (points != null && points.Count > 0)
		{
			WeightedList<GroundItemSequenceConfig> wl = new WeightedList<GroundItemSequenceConfig>();
			foreach (GroundItemSequenceConfig gisc in dict.Keys)
			{
				if (gisc.MinDistance > points[points.Count - 1].x) continue;
				// A config is kept only if its distance window overlaps the curve's x span; a
				// negative MaxDistance means no upper limit.
				if (gisc.MaxDistance >= 0 && gisc.MaxDistance < points[0].x) continue;
				wl.Add(gisc, gisc.Weight);
			}
			
			if (wl.GetList().Count > 0)
			{
				int numSequences = Mathf.RoundToInt((points[points.Count - 1].x - points[0].x) / rr.Pick(_rnd));
				// Example: a curve from x 0 to 400 with 100 points and a pick of 40 gives 10
				// sequences spaced 10 points apart. Integer division keeps every start index below
				// the point count.
				int spacing = numSequences > 0 ? Mathf.RoundToInt(points.Count / numSequences) : 0;
				int currentPt = 0;

				for (int i = 0; i < numSequences; ++i)
				{
					GroundItemSequenceConfig gisc = wl.Pick(_rnd);
					
					GroundItemSequence gis = dict[gisc].Get();
					if (gis != null)
					{
						gis.Setup(curve, currentPt);
						// The start point only advances when the pool returned a sequence.
						currentPt += spacing;
					}
					
					// One sequence is placed per frame.
					yield return null;
				}
			}
		}
	}

	public void FreeItems()
	{
		foreach (ManagedPool<GroundItemSequence> mp in _props.Values)
			mp.Free(gis => CanBeFreed(gis));

		foreach (ManagedPool<GroundItemSequence> mp in _pickups.Values)
			mp.Free(gis => CanBeFreed(gis));

		if (_useRoadSigns)
			AutoSingleton<FriendsRoadSignManager>.Instance.FreeItems();
	}
	
	bool CanBeFreed(GroundItemSequence gis)
	{
		return PrefabSingleton<CameraGame>.Instance.IsLeftOfScreen(gis.GetMaxGIDistance());
	}
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds the run's ground: hills from the seed alone (their own System.Random), flat for the first
/// FlatSectionWidth metres, laid in curves ahead of the game camera with ground colliders and item
/// sequences, and removed once behind it.
/// </summary>
public class WorldManager : AutoSingleton<WorldManager>
{
	private const float CurveLength = 100f;
	private const float PointSpacing = 1f;
	private const float StartX = -50f;

	private System.Random _rnd;
	private GameModeConditions _conditions;
	private List<Vector2> _keys;
	private int _keyIndex;
	private List<Curve> _curves = new List<Curve>();
	private GroundItemsHelper _items;
	private float _nextX;

	public void Create(Location location, GameModeConditions conditions, int seed)
	{
		_rnd = new System.Random(seed);
		_conditions = conditions;
		_keys = new List<Vector2> { new Vector2(StartX, 0f), new Vector2(Mathf.Max(conditions.FlatSectionWidth, 1f), 0f) };
		_keyIndex = 0;
		_nextX = StartX;
		_items = gameObject.AddComponent<GroundItemsHelper>().Setup(location.PropSequences, conditions.PickupSequences, conditions.Distance, conditions.UseRoadSigns, seed);
		UpdateCurves();
	}

	#region Terrain

	/// <summary>
	/// Hills alternate up and down between key points; they grow over the first 3000 m up to 20 m
	/// times HillsAmplitudeFactor, and are spaced so no slope is steeper than 0.5 times SlopeFactor.
	/// </summary>
	private void AddKey()
	{
		Vector2 last = _keys[_keys.Count - 1];
		float growth = Mathf.Clamp01((last.x - _conditions.FlatSectionWidth) / 3000f);
		float amplitude = Mathf.Lerp(4f, 20f, growth) * _conditions.HillsAmplitudeFactor;
		float sign = _keys.Count % 2 == 0 ? 1f : -1f;
		float y = sign * amplitude * (0.3f + 0.7f * (float)_rnd.NextDouble());
		float maxSlope = 0.5f * Mathf.Max(_conditions.SlopeFactor, 0.01f);
		float width = Mathf.Max(30f + 50f * (float)_rnd.NextDouble(), Mathf.Abs(y - last.y) * Mathf.PI * 0.5f / maxSlope);
		_keys.Add(new Vector2(last.x + width, y));
	}

	private int KeyAt(float x)
	{
		while (_keys[_keys.Count - 1].x <= x)
		{
			AddKey();
		}
		_keyIndex = Mathf.Clamp(_keyIndex, 0, _keys.Count - 2);
		while (_keyIndex > 0 && _keys[_keyIndex].x > x)
		{
			_keyIndex--;
		}
		while (_keys[_keyIndex + 1].x <= x)
		{
			_keyIndex++;
		}
		return _keyIndex;
	}

	/// <summary>
	/// Ground height at x: a cosine ease between the key points around it.
	/// </summary>
	public float GetHeight(float x)
	{
		if (x <= StartX)
		{
			return 0f;
		}
		int i = KeyAt(x);
		Vector2 a = _keys[i], b = _keys[i + 1];
		float t = (x - a.x) / (b.x - a.x);
		return a.y + (b.y - a.y) * (1f - Mathf.Cos(Mathf.PI * t)) * 0.5f;
	}

	/// <summary>
	/// The ground's unit normal at x.
	/// </summary>
	public Vector3 GetNormal(float x)
	{
		if (x <= StartX)
		{
			return Vector3.up;
		}
		int i = KeyAt(x);
		Vector2 a = _keys[i], b = _keys[i + 1];
		float slope = (b.y - a.y) * Mathf.PI * 0.5f * Mathf.Sin(Mathf.PI * (x - a.x) / (b.x - a.x)) / (b.x - a.x);
		return new Vector3(-slope, 1f, 0f).normalized;
	}

	#endregion

	private void Update()
	{
		if (_keys != null)
		{
			UpdateCurves();
		}
	}

	private void UpdateCurves()
	{
		CameraGame cameraGame = PrefabSingleton<CameraGame>.Instance;
		float ahead = cameraGame.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(1f, 0.5f, 0f)).x + CurveLength;
		while (_nextX < ahead)
		{
			List<Vector3> points = new List<Vector3>();
			for (float x = _nextX; x <= _nextX + CurveLength + 0.001f; x += PointSpacing)
			{
				points.Add(new Vector3(x, GetHeight(x), 0f));
			}
			Curve curve = Curve.Create(transform, points);
			CurveBoxCollider.Create(curve);
			_curves.Add(curve);
			_items.SpawnItems(curve);
			_nextX += CurveLength;
		}
		while (_curves.Count > 1 && cameraGame.IsLeftOfScreen(_curves[0].GetPoints()[_curves[0].GetPoints().Count - 1].x))
		{
			Destroy(_curves[0].gameObject);
			_curves.RemoveAt(0);
		}
		_items.FreeItems();
	}
}

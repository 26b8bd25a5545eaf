using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A ghost: a visual car (no physics) that replays a recorded run in game time, at the given depth
/// behind the player's car, with an indicator showing its driver. It leads while ahead of the car.
/// </summary>
public class ReplayPuppet : MonoBehaviour
{
	private Replay _replay;
	private List<KeyValuePair<Transform, List<ReplayFrame>>> _tracks = new List<KeyValuePair<Transform, List<ReplayFrame>>>();
	private float _depth;
	private float _startTime = -1f;
	private WidgetGhostIndicator _indicator;

	public bool WasInLead { get; private set; }
	public bool IsInLead { get; private set; }
	public float Lead { get; private set; }

	public static ReplayPuppet Create(Replay replay, CarProfile car, float depth, string displayName, string pictureUrl, bool showIndicator, int score, float indicatorOffsetZ)
	{
		GameObject go = CarGOFactory.CreateVisualGO(car);
		if (go == null)
		{
			return null;
		}
		go.name = "Ghost " + displayName;
		ReplayPuppet puppet = go.AddComponent<ReplayPuppet>();
		puppet._replay = replay;
		puppet._depth = depth;
		foreach (string path in replay.Paths())
		{
			int slash = path.IndexOf('/');
			Transform t = slash < 0 ? go.transform : go.transform.Find(path.Substring(slash + 1));
			if (t != null)
			{
				puppet._tracks.Add(new KeyValuePair<Transform, List<ReplayFrame>>(t, replay.GetSamples(path)));
			}
		}
		puppet.Apply(0f);
		if (showIndicator)
		{
			puppet._indicator = WidgetGhostIndicator.Create(go.transform, displayName, pictureUrl, score, indicatorOffsetZ);
		}
		return puppet;
	}

	public void Play()
	{
		_startTime = Time.time;
	}

	public void SetVisible(bool visible)
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
		{
			r.enabled = visible;
		}
		if (_indicator != null)
		{
			_indicator.SetActive(visible);
		}
	}

	public void UpdateLead(CarController car)
	{
		WasInLead = IsInLead;
		Lead = transform.position.x - car.Position.x;
		IsInLead = Lead > 0f;
	}

	public void RemoveGhostIndicator()
	{
		if (_indicator != null)
		{
			_indicator.Destroy();
			_indicator = null;
		}
	}

	private void Update()
	{
		if (_startTime >= 0f)
		{
			Apply((Time.time - _startTime) * _replay.Rate());
		}
	}

	/// <summary>
	/// Places every tracked transform between the two samples around the given sample time; past the
	/// end it stays on the last one.
	/// </summary>
	private void Apply(float sample)
	{
		foreach (KeyValuePair<Transform, List<ReplayFrame>> track in _tracks)
		{
			List<ReplayFrame> frames = track.Value;
			if (frames.Count == 0)
			{
				continue;
			}
			int i = Mathf.Min(Mathf.FloorToInt(sample), frames.Count - 1);
			int j = Mathf.Min(i + 1, frames.Count - 1);
			float t = sample - i;
			Vector2 p = Vector2.Lerp(frames[i].Position(), frames[j].Position(), t);
			track.Key.position = new Vector3(p.x, p.y, _depth);
			track.Key.rotation = Quaternion.Slerp(frames[i].Rotation(), frames[j].Rotation(), t);
		}
	}
}

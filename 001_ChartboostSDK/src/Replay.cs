using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// A recorded run: per transform path, one ReplayFrame a sample at Rate() samples a second, and the
/// events logged with the sample they happened at. ToJsonData/FromJsonData carry it to the replay
/// store: {"version", "rate", "samples": {path: base64 frames}, "events": base64}.
/// </summary>
public class Replay
{
	private const int DefaultRate = 10;

	private int _version;
	private int _rate;
	private Dictionary<string, List<ReplayFrame>> _samples = new Dictionary<string, List<ReplayFrame>>();
	private List<ReplayEvent> _events = new List<ReplayEvent>();

	public Replay()
	{
		_version = Databases.KeyValueDB.Get<int>(KeyValues.REPLAY_VERSION, 1);
		_rate = DefaultRate;
	}

	public int Version()
	{
		return _version;
	}

	public int Rate()
	{
		return _rate;
	}

	/// <summary>
	/// The number of samples of the longest track.
	/// </summary>
	public int GetLength()
	{
		int length = 0;
		foreach (List<ReplayFrame> frames in _samples.Values)
		{
			length = Math.Max(length, frames.Count);
		}
		return length;
	}

	public IEnumerable<string> Paths()
	{
		return _samples.Keys;
	}

	public List<ReplayFrame> GetSamples(string path)
	{
		return _samples[path];
	}

	public void AddSample(string path, ReplayFrame frame)
	{
		if (!_samples.ContainsKey(path))
		{
			_samples.Add(path, new List<ReplayFrame>());
		}
		_samples[path].Add(frame);
	}

	public void AddEvent(ReplayEvent.Type type)
	{
		_events.Add(new ReplayEvent(GetLength(), type));
	}

	public string ToJsonData()
	{
		Hashtable samples = new Hashtable();
		foreach (KeyValuePair<string, List<ReplayFrame>> track in _samples)
		{
			MemoryStream stream = new MemoryStream();
			track.Value.ForEach(f => stream.Write(f.ToByteArray(), 0, ReplayFrame.Size));
			samples[track.Key] = Convert.ToBase64String(stream.ToArray());
		}
		MemoryStream events = new MemoryStream();
		_events.ForEach(e => events.Write(e.ToByteArray(), 0, ReplayEvent.Size));
		Hashtable data = new Hashtable();
		data["version"] = _version;
		data["rate"] = _rate;
		data["samples"] = samples;
		data["events"] = Convert.ToBase64String(events.ToArray());
		return data.toJson();
	}

	/// <summary>
	/// Null when the text is not a replay.
	/// </summary>
	public static Replay FromJsonData(string json)
	{
		Hashtable data = json.hashtableFromJson();
		if (data == null)
		{
			return null;
		}
		Replay replay = new Replay();
		replay._version = data.ExtractInt("version", 0);
		replay._rate = data.ExtractInt("rate", DefaultRate);
		Hashtable samples = data.ExtractHashtable("samples", new Hashtable());
		foreach (DictionaryEntry track in samples)
		{
			byte[] bytes = Convert.FromBase64String(track.Value as string ?? string.Empty);
			for (int i = 0; i + ReplayFrame.Size <= bytes.Length; i += ReplayFrame.Size)
			{
				replay.AddSample((string)track.Key, new ReplayFrame(Slice(bytes, i, ReplayFrame.Size)));
			}
		}
		byte[] events = Convert.FromBase64String(data.ExtractString("events", string.Empty));
		for (int i = 0; i + ReplayEvent.Size <= events.Length; i += ReplayEvent.Size)
		{
			replay._events.Add(new ReplayEvent(Slice(events, i, ReplayEvent.Size)));
		}
		return replay;
	}

	private static byte[] Slice(byte[] bytes, int start, int length)
	{
		byte[] slice = new byte[length];
		Buffer.BlockCopy(bytes, start, slice, 0, length);
		return slice;
	}
}

using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Keeps a data node in step with the server at a path: ForceSync replaces it with the server's copy
/// (GET path), SyncOp runs a named op there (POST path/ops/op) whose answer is the updated data.
/// Every answer is applied to the node and kept in Preference, which fills the node at the next start.
/// </summary>
public abstract class DataSyncManager<T, N> : DontDestroyAutoSingleton<T>
	where T : MonoBehaviour
	where N : DataNode<N>, new()
{
	private readonly string _preferenceName;
	private readonly string _dataPath;
	private N _data;

	/// <summary>
	/// (error, op name, retry): raised when an op fails.
	/// </summary>
	public event Action<string, string, Action> OnSyncError;

	protected DataSyncManager(string preferenceName, string dataPath)
	{
		_preferenceName = preferenceName;
		_dataPath = dataPath;
	}

	/// <summary>
	/// Made on first use from the copy kept in Preference, or filled with defaults when there is none.
	/// </summary>
	public N Data
	{
		get
		{
			if (_data == null)
			{
				_data = new N();
				_data.Init();
				string json = Preference.GetString(_preferenceName, null);
				if (json == null)
				{
					FillDefault();
				}
				else
				{
					Apply(json.hashtableFromJson(), false);
				}
			}
			return _data;
		}
	}

	protected virtual void FillDefault()
	{
	}

	protected virtual bool SkipPreOp(string opType)
	{
		return false;
	}

	/// <summary>
	/// Applies an op's expected outcome locally before the server answers, unless SkipPreOp says no.
	/// </summary>
	public void PreSyncOp(string opType, Hashtable opParam, Action<Hashtable> preOp)
	{
		if (preOp != null && !SkipPreOp(opType))
		{
			Data.ExecuteTxn(() => preOp(opParam));
		}
	}

	public void SyncOp(string opType, Hashtable opParam, Action<Hashtable> onResponse, Action onError, bool blocking)
	{
		Send("POST", _dataPath + "/ops/" + opType, opParam.toJson(), blocking, response =>
		{
			if (onResponse != null) onResponse(response);
		}, error =>
		{
			if (onError != null) onError();
			if (OnSyncError != null)
			{
				OnSyncError(error, opType, () => SyncOp(opType, opParam, onResponse, onError, blocking));
			}
		});
	}

	public void ForceSync(Action onSuccess = null, Action onError = null, bool blocking = false)
	{
		Send("GET", _dataPath, null, blocking, response =>
		{
			if (onSuccess != null) onSuccess();
		}, error =>
		{
			if (onError != null) onError();
		});
	}

	private void Send(string method, string path, string body, bool blocking, Action<Hashtable> onSuccess, Action<string> onError)
	{
		if (blocking)
		{
			SystemEvents.OnBlockingSyncOpStarted();
		}
		BackendApiClient.Instance.Request(method, path, body, response =>
		{
			if (blocking) SystemEvents.OnBlockingSyncOpEnded();
			Apply(response, true);
			onSuccess(response);
		}, error =>
		{
			if (blocking) SystemEvents.OnBlockingSyncOpEnded();
			onError(error);
		});
	}

	private void Apply(Hashtable data, bool save)
	{
		N node = Data;
		node.ExecuteTxn(() => node.ApplyJsonData(data));
		if (save)
		{
			Preference.SetString(_preferenceName, data.toJson());
			Preference.Save();
		}
	}
}

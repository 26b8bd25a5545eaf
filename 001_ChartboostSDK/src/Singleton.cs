using UnityEngine;

/// <summary>
/// A component that exists once; the instance is the one made by AddComponent.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	protected static T _instance;

	public static T Instance
	{
		get { return _instance; }
	}

	public static bool IsCreated()
	{
		return _instance != null;
	}

	protected void Awake()
	{
		_instance = this as T;
		OnAwake();
	}

	protected void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	protected virtual void OnAwake()
	{
	}
}

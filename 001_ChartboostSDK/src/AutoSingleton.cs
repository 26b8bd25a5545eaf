using UnityEngine;

/// <summary>
/// A component that exists once: Instance creates a GameObject named after the type on first use.
/// </summary>
public class AutoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				new GameObject(typeof(T).Name).AddComponent<T>();
			}
			return _instance;
		}
	}

	public static bool IsCreated()
	{
		return _instance != null;
	}

	internal virtual bool KeepOnLoad
	{
		get { return false; }
	}

	protected void Awake()
	{
		_instance = this as T;
		if (KeepOnLoad)
		{
			DontDestroyOnLoad(gameObject);
		}
		OnAwake();
	}

	protected void Start()
	{
		OnStart();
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

	protected virtual void OnStart()
	{
	}

	protected virtual void OnEnable()
	{
	}

	protected virtual void OnDisable()
	{
	}
}

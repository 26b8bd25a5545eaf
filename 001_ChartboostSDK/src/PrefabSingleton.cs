using UnityEngine;

/// <summary>
/// A component that exists once: Instance instantiates the Resources prefab named after the type,
/// or makes a new object with the component when there is none.
/// </summary>
public class PrefabSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject prefab = Resources.Load(typeof(T).Name) as GameObject;
				if (prefab != null)
				{
					GameObject go = (GameObject)Instantiate(prefab);
					_instance = go.GetComponent<T>();
				}
				else
				{
					new GameObject(typeof(T).Name).AddComponent<T>();
				}
			}
			return _instance;
		}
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

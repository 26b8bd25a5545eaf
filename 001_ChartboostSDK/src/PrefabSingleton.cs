using UnityEngine;

/// <summary>
/// A component that exists once: Instance instantiates the Resources prefab named after the type,
/// or makes a new object with the component when there is none.
/// </summary>
public class PrefabSingleton<T> : Singleton<T> where T : MonoBehaviour
{
	public static new T Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject prefab = Resources.Load(typeof(T).Name) as GameObject;
				if (prefab != null)
				{
					GameObject go = Instantiate(prefab);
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
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A game object that receives entity messages. Every live entity is listed, so a message sent to
/// nobody in particular reaches them all.
/// </summary>
public class Entity : MonoBehaviour
{
	internal static readonly List<Entity> All = new List<Entity>();

	public Vector3 Position
	{
		get { return transform.position; }
	}

	private void Awake()
	{
		All.Add(this);
		OnAwake();
	}

	private void Start()
	{
		OnStart();
	}

	private void OnDestroy()
	{
		All.Remove(this);
	}

	protected virtual void OnAwake()
	{
	}

	protected virtual void OnStart()
	{
	}

	public virtual void OnMessage(EntityMessage message)
	{
	}
}

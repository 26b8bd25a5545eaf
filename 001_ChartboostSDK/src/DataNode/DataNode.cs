using System;

/// <summary>
/// A node whose change listeners receive it as its own type N.
/// </summary>
public abstract class DataNode<N> : DataNode.DataNodeBase where N : DataNode<N>
{
	private Action<N, object> _changeListeners;

	protected DataNode(bool logWarnings) : base(logWarnings)
	{
	}

	public void AddChangeListener(Action<N, object> listener)
	{
		_changeListeners += listener;
	}

	public void RemoveChangeListener(Action<N, object> listener)
	{
		_changeListeners -= listener;
	}

	public override void InvokeChangeListener(object txnContext)
	{
		if (_changeListeners != null)
		{
			_changeListeners((N)this, txnContext);
		}
	}
}

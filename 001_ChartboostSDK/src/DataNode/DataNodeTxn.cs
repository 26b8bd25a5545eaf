using System;
using System.Collections.Generic;

/// <summary>
/// The outermost running transaction: its context and the nodes it changed, each notified once when it ends.
/// </summary>
public class DataNodeTxn
{
	[ThreadStatic]
	internal static DataNodeTxn Current;

	private readonly List<IDataNode> _changed = new List<IDataNode>();
	private readonly HashSet<IDataNode> _seen = new HashSet<IDataNode>(ReferenceEqualityComparer.Instance);

	public DataNodeTxn(object context)
	{
		Context = context;
	}

	public object Context { get; private set; }

	/// <summary>
	/// False when the node was already recorded, so were its ancestors.
	/// </summary>
	public bool AddChanged(IDataNode node)
	{
		if (!_seen.Add(node))
		{
			return false;
		}
		_changed.Add(node);
		return true;
	}

	internal void Commit()
	{
		foreach (IDataNode node in _changed)
		{
			node.InvokeChangeListener(Context);
		}
	}
}

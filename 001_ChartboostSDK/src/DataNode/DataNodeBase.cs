using System;

namespace DataNode
{
	/// <summary>
	/// The part of every node that does not depend on its type: the parent link and the transactions.
	/// A change joins the running transaction, or else runs as a transaction of its own.
	/// </summary>
	public abstract class DataNodeBase : IDataNode
	{
		private IDataNode _parent;

		protected DataNodeBase(bool logWarnings)
		{
			LogWarnings = logWarnings;
		}

		/// <summary>
		/// Whether a parent warns when the data it applies has no entry for this node.
		/// </summary>
		public bool LogWarnings { get; private set; }

		public void Init()
		{
			Init(_parent);
		}

		public void Init(IDataNode parent)
		{
			_parent = parent;
		}

		public IDataNode GetParent()
		{
			return _parent;
		}

		public DataNodeTxn GetCurrentTxn()
		{
			return DataNodeTxn.Current;
		}

		/// <summary>
		/// A transaction started inside another one joins the outermost, whose context the listeners get.
		/// </summary>
		public void ExecuteTxn(Action action, object txnContext = null)
		{
			if (DataNodeTxn.Current != null)
			{
				action();
				return;
			}

			DataNodeTxn txn = DataNodeTxn.Current = new DataNodeTxn(txnContext);
			try
			{
				action();
			}
			finally
			{
				DataNodeTxn.Current = null;
			}
			txn.Commit();
		}

		public void PropagateChangeEvent()
		{
			if (DataNodeTxn.Current != null)
			{
				PropagateChangeEvent(DataNodeTxn.Current);
			}
			else
			{
				ExecuteTxn(PropagateChangeEvent);
			}
		}

		public void PropagateChangeEvent(DataNodeTxn parentTxn)
		{
			if (parentTxn.AddChanged(this) && _parent != null)
			{
				_parent.PropagateChangeEvent(parentTxn);
			}
		}

		public abstract void InvokeChangeListener(object txnContext);

		public abstract void ApplyJsonData(object data);

		public abstract object ToJsonData();
	}
}

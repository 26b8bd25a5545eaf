/*
 * Base for nodes made of named children added with AddChild. Saving collects each child's
 * ToJsonData into a Hashtable, which becomes JSON text after SetSerializeAsJsonString(true).
 * Loading accepts either form and hands each child its own entry. Copy makes a new instance of the
 * runtime type and loads this node's saved data into it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A node made of named children, saved as a JSON object (or as that object's JSON text).
/// </summary>
public abstract class CustomDataNode<T> : DataNode<T> where T : CustomDataNode<T>
{
	private readonly Dictionary<string, IDataNode> _children = new Dictionary<string, IDataNode>();
	private bool _serializeAsJsonString;

	protected CustomDataNode(bool logWarnings) : base(logWarnings)
	{
	}

	public C AddChild<C>(string name, C node) where C : IDataNode
	{
		// Dictionary.Add throws on a repeated name. Init makes this node the child's parent, so
		// the child's changes propagate up to it.
		_children.Add(name, node);
		node.Init(this);
		return node;
	}

	public void SetSerializeAsJsonString(bool serializeAsJsonString)
	{
		_serializeAsJsonString = serializeAsJsonString;
	}

	public T Copy()
	{
		// The concrete type needs a public parameterless constructor, or Activator throws.
		T copy = (T)Activator.CreateInstance(GetType());
		copy.ApplyJsonData(ToJsonHashtableData());
		return copy;
	}

	public Hashtable ToJsonHashtableData()
	{
		Hashtable data = new Hashtable();
		foreach (KeyValuePair<string, IDataNode> child in _children)
		{
			data[child.Key] = child.Value.ToJsonData();
		}
		return data;
	}

	public override object ToJsonData()
	{
		Hashtable data = ToJsonHashtableData();
		return _serializeAsJsonString ? (object)data.toJson() : data;
	}

	/// <summary>
	/// Children with no entry in the data keep their values.
	/// </summary>
	public override void ApplyJsonData(object data)
	{
		string json = data as string;
		// Text is parsed as JSON first. Data that is neither text nor a dictionary changes
		// nothing.
		IDictionary table = json != null ? json.hashtableFromJson() : data as IDictionary;
		if (table == null)
		{
			return;
		}

		foreach (KeyValuePair<string, IDataNode> child in _children)
		{
			if (table.Contains(child.Key))
			{
				child.Value.ApplyJsonData(table[child.Key]);
			}
			else if (child.Value is DataNode.DataNodeBase node && node.LogWarnings)
			{
				SilentDebug.LogWarning(GetType().Name + " data has no " + child.Key);
			}
		}
	}
}

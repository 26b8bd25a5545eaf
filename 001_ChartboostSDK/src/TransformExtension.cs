using UnityEngine;

public static class TransformExtension
{
	/// <summary>
	/// The names from the root down to the transform, joined by '/'.
	/// </summary>
	public static string GetPath(this Transform t)
	{
		return t.parent == null ? t.name : t.parent.GetPath() + "/" + t.name;
	}
}

/*
 * Drops z from a Vector3 to get a 2D point.
 */
using UnityEngine;

public static class Vector3Extension
{
	public static Vector2 XY(this Vector3 v)
	{
		return new Vector2(v.x, v.y);
	}
}

using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Writes a texture to a PNG file, then hands the path on.
/// </summary>
public static class Texture2DExtension
{
	public static void SaveToPNG(this Texture2D texture, string path, Action<string> onSaved)
	{
		File.WriteAllBytes(path, texture.EncodeToPNG());
		if (onSaved != null)
		{
			onSaved(path);
		}
	}
}

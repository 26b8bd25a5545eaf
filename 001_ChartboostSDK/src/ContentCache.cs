using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Byte contents kept on the device under a key for a time to live: a file per key and a ".meta"
/// JSON file beside it (its "Expires" in ms since 1970), under Application.persistentDataPath.
/// </summary>
public static class ContentCache
{
	private static string GetPath(string key)
	{
		string name = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(key)));
		return Path.Combine(Application.persistentDataPath, "ContentCache", name);
	}

	public static void Put(string key, byte[] data, Hashtable metadata, long timeToLiveSeconds, bool overwrite = true)
	{
		if (!overwrite && GetMetadata(key) != null)
		{
			return;
		}
		string path = GetPath(key);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		Hashtable meta = metadata == null ? new Hashtable() : new Hashtable(metadata);
		meta["Key"] = key;
		meta["Expires"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + timeToLiveSeconds * 1000;
		File.WriteAllBytes(path, data);
		File.WriteAllText(path + ".meta", meta.toJson());
	}

	/// <summary>
	/// Null when nothing is cached under the key or it has expired (it is then deleted).
	/// </summary>
	public static Hashtable GetMetadata(string key)
	{
		string path = GetPath(key);
		if (!File.Exists(path + ".meta") || !File.Exists(path))
		{
			return null;
		}
		Hashtable meta = File.ReadAllText(path + ".meta").hashtableFromJson();
		if (meta == null || Convert.ToInt64(meta["Expires"]) < DateTimeOffset.UtcNow.ToUnixTimeMilliseconds())
		{
			Delete(key);
			return null;
		}
		return meta;
	}

	public static CachedContent GetUnsafe(string key)
	{
		return GetMetadata(key) == null ? null : new CachedContent(File.ReadAllBytes(GetPath(key)));
	}

	public static void Delete(string key)
	{
		string path = GetPath(key);
		if (!Directory.Exists(Path.GetDirectoryName(path)))
		{
			return;
		}
		File.Delete(path);
		File.Delete(path + ".meta");
	}
}

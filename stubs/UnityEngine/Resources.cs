// Stand-in for the Unity engine: Resources and TextAsset. Files under Resources.Root (set by the host):
// "A/B.prefab" -> GameObject (see PrefabLoader), "A/B.txt" (or .json/.bytes/.csv/.xml) -> TextAsset; any other
// asset type (art: Texture2D, Sprite, Material, Font, AudioClip...) with no file -> a blank placeholder named B.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] _bytes;

        public TextAsset() { _bytes = new byte[0]; }
        public TextAsset(string text) { _bytes = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { _bytes = bytes; }

        public string text { get { return Encoding.UTF8.GetString(_bytes).TrimStart('\uFEFF'); } }
        public byte[] bytes { get { return _bytes; } }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml" };
        static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();

        public static string Root { get; internal set; } = "Resources";

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type type)
        {
            string file = Path.Combine(Root, path);
            bool any = type == typeof(Object);
            if (any || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                Object prefab = Cached(path + ".prefab", () => File.Exists(file + ".prefab") ? PrefabLoader.Load(file + ".prefab", path) : null);
                if (prefab != null)
                {
                    return type == typeof(GameObject) || any ? prefab : ((GameObject)prefab).GetComponent(type);
                }
                if (!any)
                {
                    return null;
                }
            }
            if (any || type == typeof(TextAsset))
            {
                foreach (string ext in TextExtensions)
                {
                    if (File.Exists(file + ext))
                    {
                        return Cached(path + ext, () => new TextAsset(File.ReadAllBytes(file + ext)) { name = Path.GetFileName(path) });
                    }
                }
                return null;
            }
            if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null)
            {
                return null;
            }
            return Cached(path + ":" + type.Name, () =>
            {
                Object o = (Object)Activator.CreateInstance(type);
                o.name = Path.GetFileName(path);
                return o;
            });
        }

        static Object Cached(string key, Func<Object> make)
        {
            Object o;
            if (!_cache.TryGetValue(key, out o) || o == null)
            {
                o = make();
                if (o != null)
                {
                    _cache[key] = o;
                }
            }
            return o;
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static T[] LoadAll<T>(string path) where T : Object { return Array.ConvertAll(LoadAll(path, typeof(T)), o => (T)o); }

        public static Object[] LoadAll(string path, Type type)
        {
            List<Object> result = new List<Object>();
            string dir = Path.Combine(Root, path);
            if (Directory.Exists(dir))
            {
                foreach (string f in Directory.GetFiles(dir))
                {
                    Object o = Load(Path.Combine(path, Path.GetFileNameWithoutExtension(f)).Replace('\\', '/'), type);
                    if (o != null && !result.Contains(o))
                    {
                        result.Add(o);
                    }
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Both calls do nothing here: the operation is already done and nothing leaves memory or
        /// the cache, unlike Unity, which unloads assets.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
        public static void UnloadAsset(Object asset) { }

        internal static void Reset() { _cache.Clear(); }
    }
}

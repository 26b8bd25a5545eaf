// Stand-in for the Unity engine: Object (a destroyed object compares equal to null, as in Unity).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        static int _nextId;

        [NonSerialized] internal bool _destroyed;
        [NonSerialized] int _id = ++_nextId;
        [NonSerialized] string _name = "";
        [NonSerialized] public HideFlags hideFlags;

        public virtual string name { get { return _name; } set { _name = value; } }

        internal Object Copy()
        {
            Object o = (Object)MemberwiseClone();
            o._id = ++_nextId;
            return o;
        }

        public int GetInstanceID() { return _id; }
        public override int GetHashCode() { return _id; }
        public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && _destroyed); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o._destroyed; }
        public static implicit operator bool(Object o) { return Alive(o); }
        public static bool operator ==(Object a, Object b) { return ReferenceEquals(a, b) || (!Alive(a) && !Alive(b)); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Engine.Clone(original, parent); }
        public static Object Instantiate(Object original) { return Engine.Clone(original, null); }
        public static Object Instantiate(Object original, Transform parent) { return Engine.Clone(original, parent); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Instantiate(original, position, rotation, null); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return Engine.Clone(original, parent, t =>
            {
                t.position = position;
                t.rotation = rotation;
            });
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (Alive(obj)) { Engine.QueueDestroy(obj, t); } }
        public static void DestroyImmediate(Object obj) { if (Alive(obj)) { Engine.DestroyNow(obj); } }
        /// <summary>
        /// In this stub, allowDestroyingAssets is ignored and the object is destroyed as with the
        /// one-argument overload, while Unity refuses to destroy an asset unless this flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.transform.root.gameObject._keep = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> result = new List<Object>();
            foreach (GameObject go in Engine.Objects.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    result.Add(go);
                }
                foreach (Component c in go._components)
                {
                    if (type.IsInstanceOfType(c) && (!(c is Behaviour) || ((Behaviour)c).enabled))
                    {
                        result.Add(c);
                    }
                }
            }
            return result.ToArray();
        }
    }
}

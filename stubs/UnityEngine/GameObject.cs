// Stand-in for the Unity engine: GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _active = true;
        internal bool _asset;
        internal bool _keep;
        internal Transform _transform;

        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            _transform = new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            Engine.Objects.Add(this);
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        internal GameObject(string name, bool asset) : this(name)
        {
            if (asset)
            {
                _asset = true;
                Engine.Objects.Remove(this);
            }
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return _active; } }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = _transform; t != null; t = t._parent)
                {
                    if (!t._gameObject._active)
                    {
                        return false;
                    }
                }
                return !_destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (_active != value)
            {
                _active = value;
                Engine.Refresh(this);
            }
        }

        /// <summary>
        /// Only compares the strings: a tag that is not defined in the project just gives false
        /// here, while Unity rejects such a tag.
        /// </summary>
        public bool CompareTag(string t) { return tag == t; }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public Light light { get { return GetComponent<Light>(); } }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c._gameObject = this;
            _components.Add(c);
            foreach (object a in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                RequireComponent r = (RequireComponent)a;
                foreach (Type need in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                {
                    if (need != null && GetComponent(need) == null)
                    {
                        AddComponent(need);
                    }
                }
            }
            c.OnAdded();
            Engine.Refresh(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (type.IsInstanceOfType(c) && !c._destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in _components)
            {
                if (c.GetType().Name == type && !c._destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>() { return GetComponentsIn<T>(false, true, false); }
        public Component[] GetComponents(Type type) { return Array.ConvertAll(GetComponentsIn(type, false, true, false), o => (Component)o); }
        public void GetComponents<T>(List<T> result) { result.Clear(); result.AddRange(GetComponents<T>()); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { T[] a = GetComponentsIn<T>(true, includeInactive, false); return a.Length > 0 ? a[0] : default(T); }
        public Component GetComponentInChildren(Type type) { object[] a = GetComponentsIn(type, true, false, false); return a.Length > 0 ? (Component)a[0] : null; }
        public T[] GetComponentsInChildren<T>() { return GetComponentsIn<T>(true, false, false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsIn<T>(true, includeInactive, false); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return Array.ConvertAll(GetComponentsIn(type, true, includeInactive, false), o => (Component)o); }
        public T GetComponentInParent<T>() { T[] a = GetComponentsIn<T>(false, false, true); return a.Length > 0 ? a[0] : default(T); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return GetComponentsIn<T>(false, includeInactive, true); }

        T[] GetComponentsIn<T>(bool children, bool includeInactive, bool parents)
        {
            return Array.ConvertAll(GetComponentsIn(typeof(T), children, includeInactive, parents), o => (T)o);
        }

        object[] GetComponentsIn(Type type, bool children, bool includeInactive, bool parents)
        {
            List<object> result = new List<object>();
            Collect(type, children, includeInactive || (!children && !parents), parents, result);
            return result.ToArray();
        }

        void Collect(Type type, bool children, bool includeInactive, bool parents, List<object> result)
        {
            if (includeInactive || activeInHierarchy || _asset && _active)
            {
                foreach (Component c in _components)
                {
                    if (type.IsInstanceOfType(c) && !c._destroyed)
                    {
                        result.Add(c);
                    }
                }
            }
            if (children)
            {
                foreach (Transform child in _transform._children.ToArray())
                {
                    child._gameObject.Collect(type, true, includeInactive, false, result);
                }
            }
            if (parents && _transform._parent != null)
            {
                _transform._parent._gameObject.Collect(type, false, includeInactive, true, result);
            }
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        /// <summary>
        /// The options argument is ignored: with RequireReceiver, Unity logs an error when no
        /// behaviour has the method, but this stub says nothing.
        /// </summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            foreach (Component c in _components.ToArray())
            {
                if (c is MonoBehaviour)
                {
                    Engine.Send(c, methodName, value);
                }
            }
        }

        /// <summary>
        /// As in SendMessage, options is ignored, so a missing receiver goes unreported here,
        /// unlike Unity with RequireReceiver.
        /// </summary>
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (MonoBehaviour c in GetComponentsInChildren<MonoBehaviour>())
            {
                Engine.Send(c, methodName, value);
            }
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.Objects.ToArray())
            {
                if (go.activeInHierarchy && go._transform._parent == null)
                {
                    Transform t = name.Contains("/") ? go._transform.Find(name.Substring(name.IndexOf('/') + 1)) : null;
                    if (name.StartsWith(go.name + "/") && t != null)
                    {
                        return t.gameObject;
                    }
                }
                if (go.activeInHierarchy && go.name == name)
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject FindGameObjectWithTag(string tag) { GameObject[] a = FindGameObjectsWithTag(tag); return a.Length > 0 ? a[0] : null; }
        /// <summary>
        /// A tag that is not defined gives an empty array here, and so null from
        /// FindGameObjectWithTag, unlike Unity, which throws a UnityException.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.Objects.FindAll(go => go.activeInHierarchy && go.tag == tag).ToArray(); }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}

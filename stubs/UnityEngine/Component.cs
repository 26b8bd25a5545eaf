// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (messages are called by reflection, see Engine).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject _gameObject;

        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject.transform; } }
        public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }
        public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }
        /// <summary>
        /// A tag that is not defined simply gives false in this stub, unlike Unity, which raises an
        /// error for it.
        /// </summary>
        public bool CompareTag(string t) { return _gameObject.tag == t; }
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

        internal virtual void OnAdded() { }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
        public Component GetComponent(string type) { return _gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
        public Component[] GetComponents(Type type) { return _gameObject.GetComponents(type); }
        public void GetComponents<T>(List<T> result) { _gameObject.GetComponents(result); }
        public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type type) { return _gameObject.GetComponentInChildren(type); }
        public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return _gameObject.GetComponentsInChildren(type, includeInactive); }
        public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return _gameObject.GetComponentsInParent<T>(includeInactive); }
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { _gameObject.SendMessage(methodName, value, options); }
        public void SendMessage(string methodName, SendMessageOptions options) { _gameObject.SendMessage(methodName, null, options); }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { _gameObject.BroadcastMessage(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    Engine.Refresh(this);
                }
            }
        }

        public bool isActiveAndEnabled { get { return _enabled && _gameObject != null && _gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool _awoken, _enabledState, _started;

        public bool useGUILayout { get; set; }

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            object r = Engine.Call(this, methodName, value == null ? new object[0] : new[] { value });
            return r is IEnumerator ? Engine.StartCoroutine(this, (IEnumerator)r, methodName) : null;
        }

        public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }
        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, c => c._root == routine); }
        public void StopCoroutine(Coroutine routine) { Engine.StopCoroutines(this, c => c == routine); }
        public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c._method == methodName); }
        public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }

        public void Invoke(string methodName, float time) { Engine.Invokes.Add(new Engine.Invocation { Owner = this, Method = methodName, Due = Time.time + time, Repeat = -1f }); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.Invokes.Add(new Engine.Invocation { Owner = this, Method = methodName, Due = Time.time + time, Repeat = repeatRate }); }
        public void CancelInvoke() { Engine.Invokes.RemoveAll(i => i.Owner == this); }
        public void CancelInvoke(string methodName) { Engine.Invokes.RemoveAll(i => i.Owner == this && i.Method == methodName); }
        public bool IsInvoking() { return Engine.Invokes.Exists(i => i.Owner == this); }
        public bool IsInvoking(string methodName) { return Engine.Invokes.Exists(i => i.Owner == this && i.Method == methodName); }

        public static void print(object message) { Debug.Log(message); }
    }
}

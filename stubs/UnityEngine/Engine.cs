// Stand-in for the Unity engine: the core the host drives – live objects, messages by reflection,
// coroutines, Invoke, Instantiate (clone with references remapped), Destroy, level loads and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal class Invocation
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Due;
            public float Repeat;
        }

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> Invokes = new List<Invocation>();
        internal static readonly List<KeyValuePair<Object, float>> Doomed = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> _methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        static float _fixedAccumulator;

        internal static void Reset()
        {
            foreach (GameObject go in Objects.ToArray())
            {
                if (go._transform._parent == null)
                {
                    DestroyNow(go);
                }
            }
            Objects.Clear();
            Behaviours.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            Doomed.Clear();
            _fixedAccumulator = 0f;
        }

        #region Messages

        static MethodInfo Find(Type type, string name)
        {
            Dictionary<string, MethodInfo> map;
            if (!_methods.TryGetValue(type, out map))
            {
                _methods[type] = map = new Dictionary<string, MethodInfo>();
            }
            MethodInfo m;
            if (!map.TryGetValue(name, out m))
            {
                for (Type t = type; m == null && t != null && !IsEngineType(t); t = t.BaseType)
                {
                    foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethod)
                        {
                            m = mi;
                            break;
                        }
                    }
                }
                map[name] = m;
            }
            return m;
        }

                internal static bool IsEngineType(Type t)
        {
            return t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
        }

        internal static object Call(object c, string name, object[] args)
        {
            MethodInfo m = Find(c.GetType(), name);
            if (m == null)
            {
                return null;
            }
            try
            {
                return m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { args.Length > 0 ? args[0] : null });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static void Send(Component c, string name, object arg = null)
        {
            if (c._destroyed)
            {
                return;
            }
            object r = Call(c, name, arg == null ? new object[0] : new[] { arg });
            if (r is IEnumerator && c is MonoBehaviour && ((MonoBehaviour)c).isActiveAndEnabled)
            {
                StartCoroutine((MonoBehaviour)c, (IEnumerator)r, null);
            }
        }

        internal static void Broadcast(string name, object arg = null)
        {
            foreach (MonoBehaviour b in Behaviours.ToArray())
            {
                if (b._enabledState)
                {
                    Send(b, name, arg);
                }
            }
        }

        #endregion

        #region Lifecycle

        internal static void Refresh(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
            {
                Refresh(c);
            }
            foreach (Transform t in go._transform._children.ToArray())
            {
                Refresh(t._gameObject);
            }
        }

        internal static void Refresh(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b == null || b._gameObject._asset)
            {
                return;
            }
            if (!b._awoken && !b._destroyed && b._gameObject.activeInHierarchy)
            {
                b._awoken = true;
                Behaviours.Add(b);
                Send(b, "Awake");
            }
            bool live = !b._destroyed && b._gameObject.activeInHierarchy;
            if (live && b._enabled && !b._enabledState)
            {
                b._enabledState = true;
                Send(b, "OnEnable");
            }
            else if ((!live || !b._enabled) && b._enabledState)
            {
                b._enabledState = false;
                Send(b, "OnDisable");
            }
            if (!live)
            {
                StopCoroutines(b, x => true);
            }
        }

        internal static void SetAsset(GameObject go, bool asset)
        {
            go._asset = asset;
            Objects.Remove(go);
            if (!asset)
            {
                Objects.Add(go);
            }
            foreach (Transform t in go._transform._children)
            {
                SetAsset(t._gameObject, asset);
            }
        }

        internal static void QueueDestroy(Object o, float t)
        {
            Doomed.Add(new KeyValuePair<Object, float>(o, Time.time + t));
        }

        internal static void DestroyNow(Object o)
        {
            if (o._destroyed)
            {
                return;
            }
            GameObject go = o as GameObject;
            Component c = o as Component;
            if (go != null)
            {
                foreach (Transform t in go._transform._children.ToArray())
                {
                    DestroyNow(t._gameObject);
                }
                foreach (Component comp in go._components.ToArray())
                {
                    if (!(comp is Transform))
                    {
                        DestroyNow(comp);
                    }
                }
                go._transform._parent?._children.Remove(go._transform);
                go._transform._destroyed = true;
                Objects.Remove(go);
            }
            else if (c != null)
            {
                // Destroying a Transform is silently skipped here, unlike Unity, which logs an
                // error and asks for the game object to be destroyed instead.
                if (c is Transform)
                {
                    return;
                }
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null)
                {
                    if (b._enabledState)
                    {
                        b._enabledState = false;
                        Send(b, "OnDisable");
                    }
                    if (b._awoken)
                    {
                        Send(b, "OnDestroy");
                    }
                    StopCoroutines(b, x => true);
                    Invokes.RemoveAll(i => i.Owner == b);
                    Behaviours.Remove(b);
                }
                c._gameObject._components.Remove(c);
            }
            o._destroyed = true;
        }

        internal static void FlushDestroyed()
        {
            foreach (KeyValuePair<Object, float> d in Doomed.ToArray())
            {
                if (d.Value <= Time.time)
                {
                    Doomed.Remove(d);
                    if (d.Key)
                    {
                        DestroyNow(d.Key);
                    }
                }
            }
        }

        #endregion

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null)
            {
                return null;
            }
            if (!owner._gameObject.activeInHierarchy || owner._destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { _owner = owner, _root = routine, _method = method };
            c._stack.Push(routine);
            Coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (Coroutine c in Coroutines.ToArray())
            {
                if (c._owner == owner && which(c))
                {
                    c._done = true;
                    Coroutines.Remove(c);
                }
            }
        }

        static void Advance(Coroutine c)
        {
            while (!c._done)
            {
                IEnumerator top = c._stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                    c._stack.Clear();
                    c._stack.Push(top);
                }
                if (c._done)
                {
                    return;
                }
                if (!more)
                {
                    c._stack.Pop();
                    if (c._stack.Count == 0)
                    {
                        c._done = true;
                        Coroutines.Remove(c);
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator)
                {
                    c._stack.Push((IEnumerator)y);
                    continue;
                }
                c._wait = y;
                c._frame = Time.frameCount;
                if (y is WaitForSeconds)
                {
                    c._resumeAt = Time.time + ((WaitForSeconds)y)._seconds;
                }
                return;
            }
        }

        static bool Ready(Coroutine c, object phase)
        {
            object w = c._wait;
            if (w is WaitForFixedUpdate || w is WaitForEndOfFrame)
            {
                return w.GetType() == phase.GetType();
            }
            if (!(phase is string) || c._frame >= Time.frameCount)
            {
                return false;
            }
            if (w is WaitForSeconds)
            {
                return Time.time >= c._resumeAt;
            }
            if (w is Coroutine)
            {
                return ((Coroutine)w)._done;
            }
            if (w is AsyncOperation)
            {
                return ((AsyncOperation)w).isDone;
            }
            return true;
        }

        static void RunCoroutines(object phase)
        {
            foreach (Coroutine c in Coroutines.ToArray())
            {
                if (!c._done && Ready(c, phase))
                {
                    Advance(c);
                }
            }
        }

        #endregion

        #region Instantiate

        internal static Object Clone(Object original, Transform parent, Action<Transform> place = null)
        {
            GameObject source = original as GameObject ?? (original as Component)?._gameObject;
            if (source == null)
            {
                Object copy = original.Copy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(source, parent, map);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            place?.Invoke(root._transform);
            if (!root._asset)
            {
                Refresh(root);
            }
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name);
            go.layer = source.layer;
            go.tag = source.tag;
            go._active = source._active;
            Transform t = go._transform, st = source._transform;
            if (parent != null)
            {
                t._parent = parent;
                parent._children.Add(t);
                if (parent._gameObject._asset)
                {
                    SetAsset(go, true);
                }
            }
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            map[source] = go;
            map[st] = t;
            foreach (Component c in source._components)
            {
                if (!(c is Transform))
                {
                    Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                    n._gameObject = go;
                    if (c is Behaviour)
                    {
                        ((Behaviour)n)._enabled = ((Behaviour)c)._enabled;
                    }
                    go._components.Add(n);
                    map[c] = n;
                }
            }
            foreach (Transform child in st._children)
            {
                CloneTree(child._gameObject, t, map);
            }
            return go;
        }

        static bool Serialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
            {
                return false;
            }
            return f.IsPublic || IsEngineType(f.DeclaringType) || f.IsDefined(typeof(SerializeField), false);
        }

        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (Serialized(f))
                    {
                        yield return f;
                    }
                }
            }
        }

        internal static bool Serializable(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)
                || t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                || (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(IEnumerable).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t));
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
            {
                if (Serializable(f.FieldType))
                {
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v == null || v is string || v.GetType().IsValueType)
            {
                return v;
            }
            Object o = v as Object;
            if (o != null)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type t = v.GetType();
            if (t.IsArray)
            {
                Array a = (Array)v;
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    n.SetValue(CopyValue(a.GetValue(i), map), i);
                }
                return n;
            }
            if (v is IList)
            {
                IList n = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v)
                {
                    n.Add(CopyValue(e, map));
                }
                return n;
            }
            if (!Serializable(t))
            {
                return v;
            }
            object copy = (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null) ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(v, copy, map);
            return copy;
        }

        #endregion

        #region Frame

        internal static void Frame(float dt)
        {
            Time.unscaledDeltaTime = dt;
            Time.unscaledTime += dt;
            Time.realtimeSinceStartup += dt;
            Time.frameCount++;
            float delta = Mathf.Min(dt, Time.maximumDeltaTime) * Time.timeScale;
            Input.BeginFrame();
            RunStarts();
            _fixedAccumulator += delta;
            while (Time.fixedDeltaTime > 0f && _fixedAccumulator >= Time.fixedDeltaTime)
            {
                _fixedAccumulator -= Time.fixedDeltaTime;
                Time.fixedTime += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Each("FixedUpdate");
                PhysicsWorld.Step(Time.fixedDeltaTime);
                RunCoroutines(new WaitForFixedUpdate());
            }
            Time.deltaTime = delta;
            Time.time += delta;
            Time.timeSinceLevelLoad += delta;
            RunStarts();
            Each("Update");
            RunCoroutines("update");
            RunInvokes();
            Each("LateUpdate");
            FlushDestroyed();
            RunCoroutines(new WaitForEndOfFrame());
            FlushDestroyed();
            Application.LoadPendingLevel();
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour b in Behaviours.ToArray())
            {
                if (b._enabledState && !b._started && !b._destroyed)
                {
                    b._started = true;
                    Send(b, "Start");
                }
            }
        }

        static void Each(string message)
        {
            foreach (MonoBehaviour b in Behaviours.ToArray())
            {
                if (b._enabledState && b._started && !b._destroyed)
                {
                    MethodInfo m = Find(b.GetType(), message);
                    if (m != null)
                    {
                        Send(b, message);
                    }
                }
            }
        }

        static void RunInvokes()
        {
            foreach (Invocation i in Invokes.ToArray())
            {
                if (i.Due <= Time.time && Invokes.Contains(i))
                {
                    if (i.Repeat > 0f)
                    {
                        i.Due += i.Repeat;
                    }
                    else
                    {
                        Invokes.Remove(i);
                    }
                    Send(i.Owner, i.Method);
                }
            }
        }

        #endregion
    }
}

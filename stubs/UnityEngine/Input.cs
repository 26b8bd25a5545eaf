// Stand-in for the Unity engine: Input, Touch and TouchPhase, fed by the host (Host.TouchDown/Move/Up, Host.KeyDown/Up).
// Host events are queued and applied at the start of a frame; a touch that begins and ends between two frames
// gives Began in one frame and Ended in the next. Finger 0 also drives the mouse (button 0 and mousePosition).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        /// <summary>
        /// tapCount stays at the 1 set when a touch begins, so quick repeated taps are never
        /// counted up as they are in Unity.
        /// </summary>
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal struct Event
        {
            public int Finger;
            public KeyCode Key;
            public TouchPhase Phase;
            public Vector2 Position;
        }

        internal static readonly Queue<Event> Events = new Queue<Event>();
        static readonly List<Touch> _touches = new List<Touch>();
        static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>(), _down = new HashSet<KeyCode>(), _up = new HashSet<KeyCode>();

        /// <summary>
        /// Only stored: BeginFrame never reads it, so extra fingers are still reported while it is
        /// false, unlike Unity, which then ignores them.
        /// </summary>
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static Vector3 acceleration { get; set; }
        public static Vector3 mousePosition { get; private set; }
        public static Touch[] touches { get { return _touches.ToArray(); } }
        public static int touchCount { get { return _touches.Count; } }
        public static bool anyKey { get { return _held.Count > 0; } }
        public static bool anyKeyDown { get { return _down.Count > 0; } }

        public static Touch GetTouch(int index) { return _touches[index]; }
        public static bool GetKey(KeyCode key) { return _held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return _up.Contains(key); }
        /// <summary>
        /// A name that KeyFromName cannot map gives KeyCode.None and so false, where Unity throws
        /// an ArgumentException for an unknown key name.
        /// </summary>
        public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
        public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
        /// <summary>
        /// Only "Fire1" is known, tied to mouse button 0, and any other name gives false, where
        /// Unity reads the buttons set up in its Input Manager and throws for one that is not set
        /// up.
        /// </summary>
        public static bool GetButton(string name) { return name == "Fire1" && GetMouseButton(0); }
        public static bool GetButtonDown(string name) { return name == "Fire1" && GetMouseButtonDown(0); }
        public static bool GetButtonUp(string name) { return name == "Fire1" && GetMouseButtonUp(0); }

        /// <summary>
        /// There is no smoothing: the value jumps straight to -1, 0 or 1 with the keys held, and
        /// opposite keys held together give 0. Unity's GetAxis eases toward the value, so
        /// GetAxisRaw gives the same here as GetAxis.
        /// </summary>
        public static float GetAxis(string name)
        {
            if (name == "Horizontal")
            {
                return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
            }
            if (name == "Vertical")
            {
                return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1f : 0f);
            }
            return 0f;
        }

        public static float GetAxisRaw(string name) { return GetAxis(name); }

        public static KeyCode KeyFromName(string name)
        {
            switch (name.ToLowerInvariant())
            {
                case "space": return KeyCode.Space;
                case "escape": return KeyCode.Escape;
                case "return": case "enter": return KeyCode.Return;
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "backspace": return KeyCode.Backspace;
                case "tab": return KeyCode.Tab;
            }
            KeyCode k;
            return Enum.TryParse(name, true, out k) ? k : KeyCode.None;
        }

        internal static void Reset()
        {
            Events.Clear();
            _touches.Clear();
            _held.Clear();
            _down.Clear();
            _up.Clear();
            mousePosition = Vector3.zero;
        }

        internal static void BeginFrame()
        {
            _down.Clear();
            _up.Clear();
            for (int i = _touches.Count - 1; i >= 0; i--)
            {
                Touch t = _touches[i];
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
                {
                    _touches.RemoveAt(i);
                }
                else
                {
                    t.phase = TouchPhase.Stationary;
                    t.deltaPosition = Vector2.zero;
                    t.deltaTime = Time.unscaledDeltaTime;
                    _touches[i] = t;
                }
            }
            HashSet<int> changed = new HashSet<int>();
            while (Events.Count > 0)
            {
                Event e = Events.Peek();
                int id = e.Key != KeyCode.None ? (int)e.Key + 1000 : e.Finger;
                if (changed.Contains(id))
                {
                    break;
                }
                Events.Dequeue();
                if (!(e.Key == KeyCode.None && e.Phase == TouchPhase.Moved))
                {
                    changed.Add(id);
                }
                if (e.Key != KeyCode.None)
                {
                    Press(e.Key, e.Phase == TouchPhase.Began);
                    continue;
                }
                int index = _touches.FindIndex(x => x.fingerId == e.Finger);
                Touch t = index >= 0 ? _touches[index] : new Touch { fingerId = e.Finger, position = e.Position, tapCount = 1 };
                if (e.Phase != TouchPhase.Moved || t.phase != TouchPhase.Began)
                {
                    t.phase = e.Phase;
                }
                t.deltaPosition += e.Position - t.position;
                t.position = t.rawPosition = e.Position;
                if (index >= 0)
                {
                    _touches[index] = t;
                }
                else
                {
                    _touches.Add(t);
                }
                if (e.Finger == 0 && simulateMouseWithTouches)
                {
                    mousePosition = e.Position;
                    if (e.Phase == TouchPhase.Began || e.Phase == TouchPhase.Ended || e.Phase == TouchPhase.Canceled)
                    {
                        Press(KeyCode.Mouse0, e.Phase == TouchPhase.Began);
                    }
                }
            }
        }

        static void Press(KeyCode key, bool down)
        {
            if (down && _held.Add(key))
            {
                _down.Add(key);
            }
            else if (!down && _held.Remove(key))
            {
                _up.Add(key);
            }
        }
    }
}

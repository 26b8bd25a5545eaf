// Stand-in for the Unity engine: LayerMask, SystemInfo, ScriptableObject, AnimationCurve, Matrix4x4, Handheld, Gizmos.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public struct LayerMask
    {
        /// <summary>
        /// NameToLayer in this stub adds an unknown non-empty name to the next free layer and
        /// returns its index while fewer than 32 layers exist. Unity instead returns -1 for any
        /// name not defined in the project. This also means GetMask sets a bit for names that Unity
        /// would skip.
        /// </summary>
        static readonly string[] _names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };
        static readonly List<string> _layers = new List<string>(_names);

        public int value { get; set; }

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }

        public static int NameToLayer(string name)
        {
            int i = _layers.IndexOf(name);
            if (i < 0 && _layers.Count < 32 && !string.IsNullOrEmpty(name))
            {
                _layers.Add(name);
                i = _layers.Count - 1;
            }
            return i;
        }

        public static string LayerToName(int layer) { return layer >= 0 && layer < _layers.Count ? _layers[layer] ?? "" : ""; }

        public static int GetMask(params string[] names)
        {
            int mask = 0;
            foreach (string n in names)
            {
                int l = NameToLayer(n);
                mask |= l >= 0 ? 1 << l : 0;
            }
            return mask;
        }
    }

    /// <summary>
    /// Every property except operatingSystem and processorCount returns a fixed value in this stub,
    /// unlike Unity, which reports the real device.
    /// </summary>
    public static class SystemInfo
    {
        public static string deviceModel { get { return "Stand-in Phone"; } }
        public static string deviceName { get { return "Stand-in"; } }
        public static string deviceUniqueIdentifier { get { return "stand-in-device-0001"; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static DeviceType deviceType { get { return DeviceType.Handheld; } }
        public static int systemMemorySize { get { return 2048; } }
        public static int graphicsMemorySize { get { return 512; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static string processorType { get { return "stand-in"; } }
        public static string graphicsDeviceName { get { return "stand-in"; } }
        public static bool supportsVibration { get { return true; } }
        public static bool supportsRenderTextures { get { return true; } }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject o = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.Call(o, "Awake", new object[0]);
            Engine.Call(o, "OnEnable", new object[0]);
            return o;
        }
    }

    /// <summary>
    /// These methods do nothing in this stub; on a device Unity vibrates and shows or hides the
    /// activity indicator.
    /// </summary>
    public static class Handheld
    {
        public static void Vibrate() { }
        public static void StartActivityIndicator() { }
        public static void StopActivityIndicator() { }
    }

    /// <summary>
    /// In this stub, nothing is drawn, and color is only stored.
    /// </summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawIcon(Vector3 center, string name) { }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];
        public WrapMode preWrapMode;
        public WrapMode postWrapMode;

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public int length { get { return keys.Length; } }
        public Keyframe this[int index] { get { return keys[index]; } }

        public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }

        public int AddKey(Keyframe key)
        {
            List<Keyframe> list = new List<Keyframe>(keys);
            int i = list.FindIndex(k => k.time > key.time);
            i = i < 0 ? list.Count : i;
            list.Insert(i, key);
            keys = list.ToArray();
            return i;
        }

        /// <summary>
        /// Evaluate in this stub ignores preWrapMode and postWrapMode and holds the first or last
        /// key's value outside the keyed range, while Unity applies the curve's wrap modes.
        /// </summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0)
            {
                return 0f;
            }
            if (time <= keys[0].time)
            {
                return keys[0].value;
            }
            for (int i = 0; i + 1 < keys.Length; i++)
            {
                Keyframe a = keys[i], b = keys[i + 1];
                if (time <= b.time)
                {
                    float dt = b.time - a.time, t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
                    return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
                }
            }
            return keys[keys.Length - 1].value;
        }

        public static AnimationCurve Linear(float t0, float v0, float t1, float v1)
        {
            float s = (v1 - v0) / (t1 - t0);
            return new AnimationCurve(new Keyframe(t0, v0, 0f, s), new Keyframe(t1, v1, s, 0f));
        }

        public static AnimationCurve EaseInOut(float t0, float v0, float t1, float v1) { return new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1)); }
    }

    public struct Matrix4x4
    {
        System.Numerics.Matrix4x4 _m;

        public static Matrix4x4 identity { get { return new Matrix4x4 { _m = System.Numerics.Matrix4x4.Identity }; } }

        public static Matrix4x4 TRS(Vector3 t, Quaternion r, Vector3 s)
        {
            return new Matrix4x4
            {
                _m = System.Numerics.Matrix4x4.CreateScale(s.x, s.y, s.z) * System.Numerics.Matrix4x4.CreateFromQuaternion(new System.Numerics.Quaternion(r.x, r.y, r.z, r.w))
                    * System.Numerics.Matrix4x4.CreateTranslation(t.x, t.y, t.z)
            };
        }

        public Matrix4x4 inverse { get { System.Numerics.Matrix4x4 inv; System.Numerics.Matrix4x4.Invert(_m, out inv); return new Matrix4x4 { _m = inv }; } }
        public Vector3 MultiplyPoint(Vector3 p) { System.Numerics.Vector3 v = System.Numerics.Vector3.Transform(new System.Numerics.Vector3(p.x, p.y, p.z), _m); return new Vector3(v.X, v.Y, v.Z); }
        public Vector3 MultiplyPoint3x4(Vector3 p) { return MultiplyPoint(p); }
        public Vector3 MultiplyVector(Vector3 p) { System.Numerics.Vector3 v = System.Numerics.Vector3.TransformNormal(new System.Numerics.Vector3(p.x, p.y, p.z), _m); return new Vector3(v.X, v.Y, v.Z); }
        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b) { return new Matrix4x4 { _m = b._m * a._m }; }
    }
}

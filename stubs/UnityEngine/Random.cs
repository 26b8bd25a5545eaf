// Stand-in for the Unity engine: Random (max exclusive for ints, inclusive for floats, as in Unity).
namespace UnityEngine
{
    public static class Random
    {
        static System.Random _random = new System.Random();

        public static int seed { set { InitState(value); } }
        /// <summary>
        /// Seeding wraps System.Random, so a given seed produces a different sequence than Unity's
        /// own generator.
        /// </summary>
        public static void InitState(int s) { _random = new System.Random(s); }
        public static float value { get { return (float)_random.NextDouble(); } }
        public static int Range(int min, int max) { return max <= min ? min : _random.Next(min, max); }
        public static float Range(float min, float max) { return min + (max - min) * value; }
        public static Vector2 insideUnitCircle { get { float a = Range(0f, 2f * Mathf.PI), r = Mathf.Sqrt(value); return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r); } }
        public static Vector3 onUnitSphere { get { Vector3 v; do { v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); } while (v.sqrMagnitude > 1f || v.sqrMagnitude < 1E-4f); return v.normalized; } }
        public static Vector3 insideUnitSphere { get { return onUnitSphere * Mathf.Pow(value, 1f / 3f); } }
        public static Quaternion rotation { get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); } }
    }
}

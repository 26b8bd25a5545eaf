// Stand-in for the Unity engine: particles, trails, lines, lights and animation (data holders).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemSimulationSpace { Local, World }
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum LightType { Spot, Directional, Point, Area }

    public class ParticleSystem : Component
    {
        bool _playing;

        public bool isPlaying { get { return _playing; } }
        public bool isStopped { get { return !_playing; } }
        public bool isPaused { get; private set; }
        public bool playOnAwake { get; set; } = true;
        public bool loop { get; set; } = true;
        public bool enableEmission { get; set; } = true;
        public float duration { get; set; } = 5f;
        public float emissionRate { get; set; } = 10f;
        public float startSize { get; set; } = 1f;
        public float startSpeed { get; set; } = 5f;
        public float startLifetime { get; set; } = 5f;
        public float startDelay { get; set; }
        public float startRotation { get; set; }
        public Color startColor { get; set; } = Color.white;
        public float gravityModifier { get; set; }
        public float playbackSpeed { get; set; } = 1f;
        public float time { get; set; }
        public int maxParticles { get; set; } = 1000;
        /// <summary>
        /// Always 0 in this stub, unlike Unity, which reports the number of live particles.
        /// </summary>
        public int particleCount { get { return 0; } }
        public ParticleSystemSimulationSpace simulationSpace { get; set; }

        public void Play() { Play(true); }
        public void Play(bool withChildren) { Each(withChildren, p => { p._playing = true; p.isPaused = false; }); }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { Each(withChildren, p => p._playing = false); }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren) { Each(withChildren, p => { p._playing = false; p.isPaused = true; }); }
        public void Clear() { Clear(true); }
        /// <summary>
        /// Clear, Emit and Simulate do nothing in this stub, unlike Unity, which removes, spawns or
        /// advances particles.
        /// </summary>
        public void Clear(bool withChildren) { }
        public void Emit(int count) { }
        public void Simulate(float t) { }
        /// <summary>
        /// Only the playing flag counts here and withChildren is ignored, unlike Unity, which also
        /// checks for particles still alive.
        /// </summary>
        public bool IsAlive() { return _playing; }
        public bool IsAlive(bool withChildren) { return _playing; }

        void Each(bool withChildren, Action<ParticleSystem> act)
        {
            foreach (ParticleSystem p in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this })
            {
                act(p);
            }
        }
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public bool autodestruct { get; set; }
        public void Clear() { }
    }

    public class LineRenderer : Renderer
    {
        readonly List<Vector3> _positions = new List<Vector3>();

        public bool useWorldSpace { get; set; } = true;
        public int positionCount { get { return _positions.Count; } set { SetVertexCount(value); } }
        public void SetVertexCount(int count) { while (_positions.Count < count) { _positions.Add(Vector3.zero); } _positions.RemoveRange(count, _positions.Count - count); }
        public void SetPosition(int index, Vector3 position) { _positions[index] = position; }
        public Vector3 GetPosition(int index) { return _positions[index]; }
        /// <summary>
        /// Width and colours are ignored in this stub, unlike Unity, which applies them to the
        /// line.
        /// </summary>
        public void SetWidth(float start, float end) { }
        public void SetColors(Color start, Color end) { }
    }

    public sealed class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
        public int cullingMask { get; set; } = -1;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();

        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        /// <summary>
        /// Play and CrossFade change no state here, unlike Unity, which moves the state machine to
        /// the named state.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { }
        public void CrossFade(string stateName, float transitionDuration, int layer = -1) { }
        public void SetTrigger(string name) { _parameters[name] = true; }
        public void ResetTrigger(string name) { _parameters.Remove(name); }
        public void SetBool(string name, bool value) { _parameters[name] = value; }
        public bool GetBool(string name) { object v; return _parameters.TryGetValue(name, out v) && (bool)v; }
        public void SetFloat(string name, float value) { _parameters[name] = value; }
        public float GetFloat(string name) { object v; return _parameters.TryGetValue(name, out v) ? (float)v : 0f; }
        public void SetInteger(string name, int value) { _parameters[name] = value; }
        public int GetInteger(string name) { object v; return _parameters.TryGetValue(name, out v) ? (int)v : 0; }
        public void Rebind() { }
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; } = true;
    }

    public sealed class AnimationState
    {
        public string name;
        public AnimationClip clip;
        public float speed = 1f;
        public float time;
        public float normalizedTime;
        public float weight = 1f;
        public bool enabled;
        public WrapMode wrapMode;
        public float length { get { return clip != null ? clip.length : 0f; } }
    }

    public sealed class Animation : Behaviour, System.Collections.IEnumerable
    {
        readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
        string _playing;

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public bool isPlaying { get { return _playing != null; } }

        /// <summary>
        /// An unknown name creates and stores a new state in this stub, unlike Unity, which returns
        /// null.
        /// </summary>
        public AnimationState this[string name]
        {
            get
            {
                AnimationState s;
                if (!_states.TryGetValue(name, out s))
                {
                    _states[name] = s = new AnimationState { name = name, clip = new AnimationClip { name = name } };
                }
                return s;
            }
        }

        public void AddClip(AnimationClip c, string name) { this[name].clip = c; }
        public bool Play() { return Play(clip != null ? clip.name : "default"); }
        /// <summary>
        /// Always reports success here, unlike Unity, which returns false when no clip of that name
        /// exists.
        /// </summary>
        public bool Play(string name) { _playing = name; return true; }
        public bool Play(string name, PlayMode mode) { return Play(name); }
        public void CrossFade(string name) { Play(name); }
        public void CrossFade(string name, float fadeLength) { Play(name); }
        public void Stop() { _playing = null; }
        public void Stop(string name) { if (_playing == name) { _playing = null; } }
        public void Sample() { }
        public bool IsPlaying(string name) { return _playing == name; }
        public System.Collections.IEnumerator GetEnumerator() { return _states.Values.GetEnumerator(); }
    }
}

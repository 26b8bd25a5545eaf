// Stand-in for the Unity engine: audio (data holders; nothing is heard). A playing source stops after its clip's length.
namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public sealed class AudioClip : Object
    {
        public float length { get; set; } = 1f;
        public int samples { get { return (int)(length * frequency); } }
        public int frequency { get; set; } = 44100;
        public int channels { get; set; } = 1;
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public sealed class AudioSource : Behaviour
    {
        float _started = -1f;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool ignoreListenerPause { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public int priority { get; set; } = 128;
        public float panStereo { get; set; }
        public float spatialBlend { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }
        public float time { get { return isPlaying ? Time.unscaledTime - _started : 0f; } set { _started = Time.unscaledTime - value; } }
        public bool isPlaying { get { return _started >= 0f && (loop || clip == null || Time.unscaledTime - _started < clip.length); } }

        public void Play() { _started = Time.unscaledTime; }
        /// <summary>
        /// The delay is ignored here, unlike Unity, which starts after that many samples.
        /// </summary>
        public void Play(ulong delay) { Play(); }
        public void PlayDelayed(float delay) { _started = Time.unscaledTime + delay; }
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
        public void Stop() { _started = -1f; }
        /// <summary>
        /// Pause forgets the position, so UnPause starts again from the beginning, unlike Unity,
        /// which resumes where it paused.
        /// </summary>
        public void Pause() { _started = -1f; }
        public void UnPause() { Play(); }
        public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume = 1f) { }
    }
}

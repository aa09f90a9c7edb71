// Stand-in for the Unity engine: audio. Clips, sources and the listener keep their state; nothing is heard.
// A playing source counts its time each frame and stops at the clip's end unless it loops.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip() { }

        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.samples = lengthSamples;
            clip.channels = channels;
            clip.frequency = frequency;
            return clip;
        }
    }

    public sealed class AudioSource : Behaviour, IFrameTicker
    {
        readonly Dictionary<AudioSourceCurveType, AnimationCurve> m_Curves = new Dictionary<AudioSourceCurveType, AnimationCurve>();
        bool m_Playing;
        bool m_Paused;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public int priority { get; set; } = 128;
        public float spatialBlend { get; set; }
        public float panStereo { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }
        public float time { get; set; }
        public bool isPlaying { get { return m_Playing && !m_Paused; } }

        public void SetCustomCurve(AudioSourceCurveType type, AnimationCurve curve) { m_Curves[type] = curve; }
        public AnimationCurve GetCustomCurve(AudioSourceCurveType type)
        {
            AnimationCurve c;
            return m_Curves.TryGetValue(type, out c) ? c : null;
        }

        public void Play() { m_Playing = (object)clip != null; m_Paused = false; time = 0f; }
        /// <summary>
        /// The delay argument is ignored and playback starts at once; Unity's Play(ulong) first
        /// waits that many samples, counted at 44.1 kHz.
        /// </summary>
        public void Play(ulong delay) { Play(); }
        public void PlayDelayed(float delay) { Play(); time = -delay; }
        /// <summary>
        /// Does nothing here; Unity plays the clip once alongside whatever the source is already
        /// playing.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public void Stop() { m_Playing = false; m_Paused = false; time = 0f; }
        public void Pause() { m_Paused = true; }
        public void UnPause() { m_Paused = false; }

        /// <summary>
        /// Does nothing here; Unity creates a temporary object with an audio source at the
        /// position, plays the clip, then destroys the object.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }

        void IFrameTicker.Tick(float deltaTime)
        {
            if (!isPlaying || !isActiveAndEnabled) return;
            time += deltaTime * pitch;
            float length = clip.length;
            if (time < length) return;
            if (loop && length > 0f) time %= length;
            else Stop();
        }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public sealed class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency { get; set; } = 5000f;
        public float lowpassResonanceQ { get; set; } = 1f;
    }

    public enum AudioRolloffMode
    {
        Logarithmic = 0,
        Linear = 1,
        Custom = 2
    }

    public enum AudioSourceCurveType
    {
        CustomRolloff = 0,
        SpatialBlend = 1,
        ReverbZoneMix = 2,
        Spread = 3
    }
}

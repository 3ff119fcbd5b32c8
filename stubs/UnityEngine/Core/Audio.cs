// Stand-in for the engine's audio (engine not available): AudioSource holds its clip and settings and reports playing while
// a clip's time has not run out; AudioClip holds its length and samples; UnityEngine.Audio.AudioMixer holds float parameters.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, MPEG = 13, OGGVORBIS = 14, WAV = 20 }
    public enum FFTWindow { Rectangular, Triangle, Hamming, Hanning, Blackman, BlackmanHarris }

    public sealed partial class AudioClip : Object
    {
        private float[] m_Data = new float[0];
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length { get { return frequency == 0 ? 0f : (float)samples / frequency; } }
        public bool loadInBackground { get { return false; } }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip c = new AudioClip { samples = lengthSamples, channels = channels, frequency = frequency };
            c.m_Data = new float[lengthSamples * channels];
            c.name = name;
            return c;
        }
        public bool GetData(float[] data, int offsetSamples)
        {
            for (int i = 0; i < data.Length; i++) { int j = offsetSamples * channels + i; data[i] = j < m_Data.Length ? m_Data[j] : 0f; }
            return true;
        }
        public bool SetData(float[] data, int offsetSamples)
        {
            for (int i = 0; i < data.Length; i++) { int j = offsetSamples * channels + i; if (j < m_Data.Length) m_Data[j] = data[i]; }
            return true;
        }
        public bool LoadAudioData() { return true; }
        public bool UnloadAudioData() { return true; }
    }

    public partial class AudioSource : Behaviour
    {
        private float m_StartedAt = -1f;
        public AudioClip clip { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float panStereo { get; set; }
        public int priority { get; set; } = 128;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public float dopplerLevel { get; set; } = 1f;
        public float spread { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        public bool bypassEffects { get; set; }
        public bool ignoreListenerPause { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public float time
        {
            get { return !isPlaying ? 0f : (Time.time - m_StartedAt) * pitch % Mathf.Max(clip.length, 0.0001f); }
            set { if (m_StartedAt >= 0f) m_StartedAt = Time.time - value; }
        }
        public bool isPlaying
        {
            get { return m_StartedAt >= 0f && clip != null && (loop || (Time.time - m_StartedAt) * pitch < clip.length); }
        }
        public void Play() { m_StartedAt = Time.time; }
        /// <summary>
        /// The delay is ignored and playback starts at once, whereas Unity waits that many samples
        /// at 44.1 kHz.
        /// </summary>
        public void Play(ulong delay) { Play(); }
        public void PlayDelayed(float delay) { m_StartedAt = Time.time + delay; }
        /// <summary>
        /// Both PlayOneShot overloads have empty bodies, so no clip plays and the source's state is
        /// unchanged, unlike Unity, which plays the clip through this source.
        /// </summary>
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
        public void Stop() { m_StartedAt = -1f; }
        /// <summary>
        /// Pause clears the start time just as Stop does, and UnPause does nothing, so playback
        /// never resumes from the paused point as it does in Unity.
        /// </summary>
        public void Pause() { m_StartedAt = -1f; }
        public void UnPause() { }
        public static void PlayClipAtPoint(AudioClip c, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume) { }
        /// <summary>
        /// Both fill the buffer with zeros, unlike Unity, which writes the source's current
        /// spectrum or output samples.
        /// </summary>
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window) { Array.Clear(samples, 0, samples.Length); }
        public void GetOutputData(float[] samples, int channel) { Array.Clear(samples, 0, samples.Length); }
    }

    public sealed partial class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}

namespace UnityEngine.Audio
{
    public partial class AudioMixer : Object
    {
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        /// <summary>A parameter is there once set (exposed parameters come from the mixer asset, which is not here).</summary>
        public bool SetFloat(string name, float value) { m_Floats[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return m_Floats.TryGetValue(name, out value); }
        public bool ClearFloat(string name) { return m_Floats.Remove(name); }
        /// <summary>The mixer asset is not here: it stands in with a group of each name asked for.</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath) { return new[] { new AudioMixerGroup { name = subPath, audioMixer = this } }; }
        public AudioMixerSnapshot FindSnapshot(string name) { return null; }
    }
    public partial class AudioMixerGroup : Object { public AudioMixer audioMixer { get; set; } }
    public partial class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; set; }
        public void TransitionTo(float timeToReach) { }
    }
}

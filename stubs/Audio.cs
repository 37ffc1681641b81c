// Stand-in for Unity's API: audio (silent clips, sources that keep play time, mixers with exposed parameters).
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1 }

    /// <summary>A blank placeholder sound: only its name and length.</summary>
    public sealed class AudioClip : Object
    {
        AudioClip() { }

        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (frequency <= 0) throw new ArgumentException("frequency must be positive", nameof(frequency));
            return new AudioClip
            {
                name = name,
                length = (float)lengthSamples / frequency,
            };
        }
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        float playTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public AudioRolloffMode rolloffMode { get; set; } = AudioRolloffMode.Logarithmic;
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>Play position in seconds within the clip.</summary>
        public float time
        {
            get { return playTime; }
        }

        public bool isPlaying { get { return playing; } }

        public void Play()
        {
            if (clip == null)
            {
                Debug.LogWarning("AudioSource.Play: no clip on '" + name + "'");
                return;
            }
            if (!enabled || !gameObject.activeInHierarchy)
            {
                Debug.LogWarning("Can not play a disabled audio source ('" + name + "')");
                return;
            }
            playing = true;
            playTime = 0f;
        }

        public void Stop()
        {
            playing = false;
            playTime = 0f;
        }

        // Unity starts a source with a clip when it is enabled, if it plays on awake; disabling stops it.
        void OnEnable()
        {
            if (playOnAwake && clip != null) Play();
        }

        void OnDisable()
        {
            Stop();
        }

        void Advance(float dt)
        {
            // A negative pitch advances time here at its magnitude, whereas Unity plays the clip
            // backwards.
            float speed = Math.Abs(pitch);
            if (playing)
            {
                playTime += dt * speed;
                float length = clip != null ? clip.length : 0f;
                if (playTime >= length)
                {
                    if (loop && length > 0f) playTime %= length;
                    else if (!loop || clip == null)
                    {
                        playing = false;
                        playTime = 0f;
                    }
                }
            }
        }

        /// <summary>Advances the play time of every live source by one frame of unscaled time.</summary>
        internal static void UpdateAll(float unscaledDt)
        {
            foreach (AudioSource source in Host.Live<AudioSource>())
            {
                if (source.enabled) source.Advance(unscaledDt);
            }
        }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>A mixer with named exposed parameters (in dB, 0 at start).</summary>
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> exposed = new Dictionary<string, float>();

        public AudioMixer(params string[] exposedParameters)
        {
            name = "AudioMixer";
            foreach (string p in exposedParameters) exposed[p] = 0f;
        }

        public bool SetFloat(string name, float value)
        {
            if (name == null || !exposed.ContainsKey(name)) return false;
            exposed[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            if (name != null && exposed.TryGetValue(name, out value)) return true;
            value = 0f;
            return false;
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixerGroup(AudioMixer mixer, string name)
        {
            this.name = name;
        }
    }
}

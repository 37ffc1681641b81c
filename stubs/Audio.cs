// Stand-in for Unity's API: audio (silent clips, sources that keep play time, mixers with exposed parameters).
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

    /// <summary>A blank placeholder sound: only its name and length.</summary>
    public sealed class AudioClip : Object
    {
        AudioClip() { }

        public float length { get; private set; }
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (frequency <= 0) throw new ArgumentException("frequency must be positive", nameof(frequency));
            return new AudioClip
            {
                name = name,
                samples = lengthSamples,
                channels = channels,
                frequency = frequency,
                length = (float)lengthSamples / frequency,
            };
        }
    }

    public class AudioSource : Behaviour
    {
        bool playing, paused;
        float playTime;
        // Remaining seconds of clip time of each one-shot still sounding.
        List<float> oneShots = new List<float>();
        int oneShotsOwner;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool mute { get; set; }
        public float spatialBlend { get; set; }
        public AudioRolloffMode rolloffMode { get; set; } = AudioRolloffMode.Logarithmic;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public float priority { get; set; } = 128;
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>Play position in seconds within the clip.</summary>
        public float time
        {
            get { return playTime; }
            set { playTime = Math.Max(0f, value); }
        }

        public bool isPlaying { get { return (playing && !paused) || OneShots().Count > 0; } }

        List<float> OneShots()
        {
            // A copied source (Instantiate) must not share the list of the original.
            if (oneShotsOwner != GetInstanceID())
            {
                oneShots = new List<float>(oneShots);
                oneShotsOwner = GetInstanceID();
            }
            return oneShots;
        }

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
            paused = false;
            playTime = 0f;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            playTime = 0f;
            OneShots().Clear();
        }

        public void Pause() { if (playing) paused = true; }
        public void UnPause() { paused = false; }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null) return;
            OneShots().Add(clip.length);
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
            float speed = Math.Abs(pitch);
            if (playing && !paused)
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
            List<float> shots = OneShots();
            for (int i = shots.Count - 1; i >= 0; i--)
            {
                shots[i] -= dt * speed;
                if (shots[i] <= 0f) shots.RemoveAt(i);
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
        internal readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();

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

        public bool ClearFloat(string name)
        {
            if (name == null || !exposed.ContainsKey(name)) return false;
            exposed[name] = 0f;
            return true;
        }

        /// <summary>The groups of this mixer whose name contains the given text (all of them for null or empty).</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            return groups.FindAll(g => string.IsNullOrEmpty(subPath) || g.name.Contains(subPath)).ToArray();
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixerGroup(AudioMixer mixer, string name)
        {
            audioMixer = mixer;
            this.name = name;
            if (mixer != null) mixer.groups.Add(this);
        }

        public AudioMixer audioMixer { get; private set; }
    }
}

/*
 * Plays sound effects and music found by name in two serialized lists, from one manager that
 * outlives scene loads. One-shot effects each get a temporary object of their own, and looping
 * effects get a source the caller controls. Music plays on a single source on the manager. The
 * fade and the queued next fragment run as coroutines held in fields, so a new call stops the old
 * one first. Replacing a track fades the playing one out, starts the new one and fades it in. A
 * fragment waits for its track to end and then loops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

[System.Serializable]
public class Sound
{
    public string name;
    public AudioClip clip;
    public float volume = 1;
    public float pitch = 1;
}

public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance { get; private set; }

    [SerializeField] private Sound[] sounds;
    [SerializeField] private Sound[] tracks;

    public AudioMixer mixer;
    public AudioMixerGroup sfxGroup, sfxLoopingGroup, musicGroup;
    //Looping sounds only play when the player is this close
    public float maxDistFromPlayer;
    public bool wasInTotalsScreen { get; set; }

    private AudioSource musicSource;
    private Sound currentTrack;
    private Coroutine fadeCorr;
    private Coroutine fragmentCorr;
    //Last one-shot of each sound, for PlaySingleAudioInstance
    private Dictionary<string, AudioSource> lastPlayed = new Dictionary<string, AudioSource>();

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            // A later copy destroys itself and returns before making a music source. The kept
            // instance's state carries on.
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        // The music source exists only after Awake. Music calls made before that find none.
        musicSource = gameObject.AddComponent<AudioSource>();
        musicSource.outputAudioMixerGroup = musicGroup;
    }

    private Sound FindSound(Sound[] list, string name)
    {
        // The first sound with a matching name wins, so later duplicates are never played. No
        // match logs a warning and returns null.
        Sound s = Array.Find(list, sound => sound.name == name);
        if (s == null)
            Debug.LogWarning("AudioManager: no sound named " + name);
        return s;
    }

    //Plays a sound once at a position, the object is removed when the clip is done
    public AudioSource PlaySoundAt(string name, Vector3 position, AudioRolloffMode rolloff = AudioRolloffMode.Logarithmic, float spatialBlend = 1f, float volume = 1f)
    {
        Sound s = FindSound(sounds, name);
        if (s == null)
            return null;

        GameObject obj = new GameObject("Sound_" + name);
        obj.transform.position = position;
        AudioSource source = obj.AddComponent<AudioSource>();
        source.clip = s.clip;
        source.volume = volume * s.volume;
        source.pitch = s.pitch;
        source.rolloffMode = rolloff;
        source.spatialBlend = spatialBlend;
        source.outputAudioMixerGroup = sfxGroup;
        source.Play();
        // The object is removed after the clip's length in seconds.
        Destroy(obj, s.clip.length);

        // This source is remembered per name for PlaySingleAudioInstance, replacing the one
        // before.
        lastPlayed[name] = source;
        return source;
    }

    //Same as PlaySoundAt, but not while the last one of this sound is still playing
    public AudioSource PlaySingleAudioInstance(string name, Vector3 position, AudioRolloffMode rolloff = AudioRolloffMode.Logarithmic, float spatialBlend = 1f, float volume = 1f)
    {
        AudioSource last;
        // Unity's null check is also true once the old object has been destroyed, so a finished
        // sound lets the next one play.
        if (lastPlayed.TryGetValue(name, out last) && last != null && last.isPlaying)
            return null;

        return PlaySoundAt(name, position, rolloff, spatialBlend, volume);
    }

    //A looping source on its own object, the caller plays, stops and parents it
    public AudioSource CreatePersistentSound(string name, AudioRolloffMode rolloff, float spatialBlend, float volume)
    {
        Sound s = FindSound(sounds, name);

        GameObject obj = new GameObject("PersistentSound_" + name);
        AudioSource source = obj.AddComponent<AudioSource>();
        // The source is only set up here; nothing plays it.
        source.loop = true;
        source.rolloffMode = rolloff;
        source.spatialBlend = spatialBlend;
        source.outputAudioMixerGroup = sfxLoopingGroup;

        //Unknown sound: a silent source so the caller still has one
        if (s == null)
        {
            source.volume = 0;
            return source;
        }

        source.clip = s.clip;
        source.volume = volume * s.volume;
        source.pitch = s.pitch;
        return source;
    }

    public void SetCurrentTrack(string name)
    {
        currentTrack = FindSound(tracks, name);
    }

    //Plays the current track at full volume; with a next fragment the track plays once, then the fragment loops
    public void PlayCurrentTrack(bool loop = true, string nextFragment = null)
    {
        if (fadeCorr != null)
        {
            StopCoroutine(fadeCorr);
            fadeCorr = null;
        }
        // Stopping a fade midway could leave the volume low, so it is reset to full.
        musicSource.volume = 1;

        StartTrack(loop, nextFragment);
    }

    public void StopCurrentTrack()
    {
        if (fragmentCorr != null)
        {
            StopCoroutine(fragmentCorr);
            fragmentCorr = null;
        }

        musicSource.Stop();
    }

    public void FadeMusic(bool fadeIn, float duration)
    {
        if (fadeCorr != null)
            StopCoroutine(fadeCorr);

        fadeCorr = StartCoroutine(FadeVolume(fadeIn ? 1 : 0, duration));
    }

    //Fades the playing track out, plays the new one and fades it in
    public void ReplaceCurrentTrack(string track, bool loop, float fadeDuration, string nextFragment = null)
    {
        //Already playing, keep it going
        if (currentTrack != null && currentTrack.name == track && musicSource.isPlaying)
        {
            FadeMusic(true, fadeDuration);
            return;
        }

        if (fadeCorr != null)
            StopCoroutine(fadeCorr);

        fadeCorr = StartCoroutine(Replace(track, loop, fadeDuration, nextFragment));
    }

    private void StartTrack(bool loop, string nextFragment)
    {
        if (fragmentCorr != null)
        {
            StopCoroutine(fragmentCorr);
            fragmentCorr = null;
        }

        if (currentTrack == null)
            return;

        musicSource.clip = currentTrack.clip;
        musicSource.pitch = currentTrack.pitch;
        // When a fragment follows, looping is off, so isPlaying turns false when the track's clip
        // ends.
        musicSource.loop = nextFragment == null && loop;
        musicSource.Play();

        if (nextFragment != null)
            fragmentCorr = StartCoroutine(PlayNextFragment(nextFragment));
    }

    IEnumerator PlayNextFragment(string nextFragment)
    {
        // Polls once per frame. StopCurrentTrack and StartTrack stop this coroutine first, so a
        // stop does not start the fragment.
        while (musicSource.isPlaying)
            yield return null;

        fragmentCorr = null;
        SetCurrentTrack(nextFragment);
        StartTrack(true, null);
    }

    IEnumerator FadeVolume(float target, float duration)
    {
        yield return FadeTo(target, duration);
        fadeCorr = null;
    }

    //Moves the music's volume to the target over the duration, in real time
    IEnumerator FadeTo(float target, float duration)
    {
        while (musicSource.volume != target)
        {
            // Each frame moves the volume by unscaledDeltaTime / duration, so going from 0 to 1
            // takes duration seconds; with 2 s at 60 fps that is about 0.0083 per frame. A
            // duration of zero or less jumps straight to the target. MoveTowards lands exactly on
            // the target, which ends the loop.
            musicSource.volume = duration > 0 ? Mathf.MoveTowards(musicSource.volume, target, Time.unscaledDeltaTime / duration) : target;
            yield return null;
        }
    }

    IEnumerator Replace(string track, bool loop, float fadeDuration, string nextFragment)
    {
        // With nothing playing, there is no fade-out before the switch.
        if (musicSource.isPlaying)
            yield return FadeTo(0, fadeDuration);

        StopCurrentTrack();
        // Volume starts at 0 so the new track fades in from silence.
        musicSource.volume = 0;
        SetCurrentTrack(track);
        StartTrack(loop, nextFragment);

        yield return FadeTo(1, fadeDuration);
        fadeCorr = null;
    }
}

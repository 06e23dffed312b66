/*
 * Plays the sounds listed in Resources/Sounds.json through one persistent SoundManager object,
 * created the first time Instance is read. Each entry builds a silent clip, sized from its length,
 * when the clip is first needed. The first entry of the Music group becomes the clip of the
 * looping music source. Play reuses an idle effect source or adds a new one. Both volumes start
 * from the settings' pending values and change through SfxVolume and MusicVolume, which Settings
 * calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A clip of Resources/Sounds.json: a blank clip with a name, a length and a group.</summary>
[Serializable]
public class AudioEntry
{
    public string Name;
    public float Length;
    public string Group;

    private AudioClip _clip;

    public AudioClip Clip
    {
        get
        {
            if (_clip == null)
            {
                // Length seconds of mono audio at 44100 Hz: 2.5 s gives 110250 samples. Max keeps
                // at least one sample when Length is 0 or negative. The clip is created once and
                // then cached.
                _clip = AudioClip.Create(Name, Mathf.Max(1, (int)(Length * 44100)), 1, 44100, false);
            }
            return _clip;
        }
    }
}

[Serializable]
public class AudioEntryList
{
    public List<AudioEntry> Sounds = new List<AudioEntry>();
}

/// <summary>
/// Plays the clips of Sounds.json: the "Music" group loops on the music source, everything else
/// on pooled sound-effect sources. Kept across scenes.
/// </summary>
public class SoundManager : MonoBehaviour
{
    private static SoundManager _instance;

    private List<AudioEntry> _entries;
    private AudioSource _music;
    private readonly List<AudioSource> _sfx = new List<AudioSource>();
    private float _sfxVolume = 1f;
    private bool _paused;

    public static SoundManager Instance
    {
        get
        {
            // Unity's bool check also treats a destroyed instance as missing, so a new one is
            // built.
            if (!_instance)
            {
                GameObject go = new GameObject("SoundManager");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<SoundManager>();
                _instance.Initialize();
            }
            return _instance;
        }
    }

    private void Initialize()
    {
        _entries = JsonUtility.FromJson<AudioEntryList>(Resources.Load<TextAsset>("Sounds").text).Sounds;
        _music = gameObject.AddComponent<AudioSource>();
        _music.loop = true;
        // Only the first Music entry is used; without one, the music source has no clip.
        AudioEntry music = _entries.Find(e => e.Group == "Music");
        if (music != null)
        {
            _music.clip = music.Clip;
        }
        _sfxVolume = Settings.Data.VolumeSfx;
        _music.volume = Settings.Data.VolumeMusic;
    }

    public float SfxVolume
    {
        get { return _sfxVolume; }
        set
        {
            _sfxVolume = value;
            // Sources already in the pool take the new volume at once; sources added later get it
            // in Play.
            _sfx.ForEach(s => s.volume = value);
        }
    }

    public float MusicVolume
    {
        get { return _music.volume; }
        set { _music.volume = value; }
    }

    public AudioEntry Find(string soundName)
    {
        return _entries.Find(e => e.Name == soundName);
    }

    /// <summary>A random clip of the group.</summary>
    public AudioEntry LoadFromGroup(string groupName)
    {
        List<AudioEntry> group = _entries.FindAll(e => e.Group == groupName);
        // Random.Range with ints excludes the upper bound, so every index can be picked; an empty
        // group gives null.
        return group.Count == 0 ? null : group[UnityEngine.Random.Range(0, group.Count)];
    }

    public AudioSource Play(AudioEntry entry)
    {
        // The pool only grows: a new source is added only when every existing source is playing.
        AudioSource source = _sfx.Find(s => !s.isPlaying);
        if (source == null)
        {
            source = gameObject.AddComponent<AudioSource>();
            _sfx.Add(source);
        }
        source.clip = entry.Clip;
        source.volume = _sfxVolume;
        source.Play();
        return source;
    }

    public IEnumerator FadeOut(AudioSource source, float time)
    {
        float start = source.volume;
        for (float t = 0f; t < time; t += Time.deltaTime)
        {
            // A linear fade: with time 2, the volume is half of start at t = 1. A time of 0 or
            // less skips the loop and stops the source at once.
            source.volume = start * (1f - t / time);
            yield return null;
        }
        source.Stop();
        // Restored after Stop, so the source is not left at zero volume.
        source.volume = start;
    }

    public void Stop()
    {
        _music.Stop();
        StopSFX();
    }

    public void StopSFX()
    {
        _sfx.ForEach(s => s.Stop());
    }

    /// <summary>Unmuting starts the music when it is not playing.</summary>
    public void MuteMusic(bool mute)
    {
        _music.mute = mute;
        // While paused, unmuting does not start the music.
        if (!mute && !_music.isPlaying && !_paused)
        {
            _music.Play();
        }
    }

    public void PauseToggle()
    {
        _paused = !_paused;
        // GetComponents finds the music source and every pooled effect source, since all of them
        // were added to this object.
        foreach (AudioSource source in gameObject.GetComponents<AudioSource>())
        {
            if (_paused)
            {
                source.Pause();
            }
            else
            {
                source.UnPause();
            }
        }
    }
}

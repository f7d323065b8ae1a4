/*
 * Singleton audio hub that adds three looping AudioSources with linear rolloff in Awake: one for
 * one-shot effects, one for a single replaceable looped effect and one for music. Music tracks are
 * picked at random from the configured songs of a requested theme. A mission failing or succeeding
 * stops the looped effect. The volume properties, the pause methods and PlayMusicTheme use the
 * sources without null checks, so Awake must run before any of them is called.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public sealed class AudioManager : Singleton<AudioManager>
{
    public static readonly float DEFAULT_MUSIC_VOLUME   = 0.25f;
    public static readonly float DEFAULT_EFFECTS_VOLUME = 0.75f;

    public float MusicVolume
    {
        get { return _music.volume; }
        set { _music.volume = value; }
    }

    public float EffectsVolume
    {
        get { return _effects.volume; }
        set
        {
            // Both effect sources share one volume, so looped and one-shot effects always stay at
            // the same level.
            _effects.volume = value;
            _effectsLooped.volume = value;
        }
    }

    public Music m_MusicConfig;

    private void Awake()
    {
        m_MusicConfig = Resources.Load("Music Configuration", typeof(Music)) as Music;

        _effects = gameObject.AddComponent<AudioSource>();
        _music = gameObject.AddComponent<AudioSource>();
        _effectsLooped = gameObject.AddComponent<AudioSource>();

        _effects.loop = true;
        _effects.rolloffMode = AudioRolloffMode.Linear;
        _music.loop = true;
        _music.rolloffMode = AudioRolloffMode.Linear;
        _effectsLooped.loop = true;
        _effectsLooped.rolloffMode = AudioRolloffMode.Linear;

        // These are static events, and the matching removal in OnDestroy stops a destroyed
        // instance from still being called.
        ObjectiveManager.MissionFailed += OnMissionEnd;
        ObjectiveManager.MissionSucceed += OnMissionEnd;
    }

    protected override void OnDestroy()
    {
        ObjectiveManager.MissionFailed -= OnMissionEnd;
        ObjectiveManager.MissionSucceed -= OnMissionEnd;

        base.OnDestroy();
    }

    public void PlayOneShot(AudioClip audio)
    {
        if (audio == null)
            return;

        if (_effects == null)
            return;

        _effects.PlayOneShot(audio);
    }

    public void PlayLooped(AudioClip audio)
    {
        if (audio == null)
            return;

        if (_effectsLooped == null)
            return;

        // Only one looped effect plays at a time, and a new clip replaces whatever is running.
        if (_effectsLooped.isPlaying)
            _effectsLooped.Stop();

        _effectsLooped.clip = audio;
        _effectsLooped.Play();
    }

    public void StopLooped()
    {
        if (_effectsLooped == null)
            return;

        if (!_effectsLooped.isPlaying)
            return;

        _effectsLooped.Stop();
    }

    public void PlayMusicTheme(Music.MusicTheme theme)
    {
        if (theme == Music.MusicTheme.None)
        {
            _music.Stop();
            _currentSong = null;
            return;
        }
        else if (_currentSong != null && _currentSong.Theme == theme)
            return;


        List<Music.ThemeSong> songs = m_MusicConfig.Songs.Where(song => song.Theme == theme).ToList();
        if (songs == null)
            return;

        if (songs.Count == 0)
            return;

        // The integer Random.Range excludes its upper bound, so with three songs the index is 0, 1
        // or 2.
        _currentSong = songs[Random.Range(0, songs.Count)];
        _music.clip = _currentSong.Music;
        _music.Play();
    }

    internal void ContinueMusic()
    {
        _music.UnPause();
    }

    internal void PauseMusic()
    {
        _music.Pause();
    }

    internal void ContinueEffects()
    {
        _effects.UnPause();
        _effectsLooped.UnPause();
    }

    internal void PauseEffects()
    {
        _effects.Pause();
        _effectsLooped.Pause();
    }

    private AudioSource _effects;
    private AudioSource _effectsLooped;
    private AudioSource _music;

    private Music.ThemeSong _currentSong;

    private void OnMissionEnd()
    {
        StopLooped();
    }
}

/*
 * Looks up clips by key and plays them on the music or effects source. Initialize copies the saved
 * music and sound flags onto the sources' mute settings and a private flag, which PlaySFX and
 * PlaySingle check. It has to run again after the save data changes.
 */
using System;
using System.Collections.Generic;
using Lanretor.Util;
using UnityEngine;

[Serializable]
public class GameSound
{
    public string key;
    public AudioClip clip;
}

// Plays the music and the sound effects, as the settings allow
public class SoundManager : MonoBehaviour
{
    public AudioSource bgmSource;
    public AudioSource sfxSource;
    public List<GameSound> sounds;

    private bool _isSFXEnabled = true;

    public AudioSource BGM
    {
        get { return bgmSource; }
    }

    public void Initialize()
    {
        PlayerData saveData = SingletonBehaviour<AccountManager>.Instance.SaveData;
        bgmSource.mute = !saveData.IsMusicEnabled;
        _isSFXEnabled = saveData.IsSFXEnabled;
        sfxSource.mute = !_isSFXEnabled;
    }

    public AudioClip AudioClip(string key)
    {
        GameSound sound = sounds.Find(x => x.key == key);
        // The first matching key wins; an unknown key gives a null clip.
        return sound == null ? null : sound.clip;
    }

    public void PlayBGM(AudioClip clip)
    {
        bgmSource.clip = clip;
        bgmSource.loop = true;
        bgmSource.Play();
    }

    public void PlaySFX(string key)
    {
        if (_isSFXEnabled)
        {
            sfxSource.PlayOneShot(AudioClip(key));
        }
    }

    // Plays the effect, ducking the music for its duration
    public void PlaySFX(string key, float duration)
    {
        PlaySFX(key);
        // Music pauses only when the effect was played, so with effects off the music keeps going.
        if (_isSFXEnabled)
        {
            bgmSource.Pause();
            // Each call schedules its own resume, so a second call before the first resume lets
            // the first one unpause early.
            Invoke("ResumeBGM", duration);
        }
    }

    void ResumeBGM()
    {
        bgmSource.UnPause();
    }

    // Plays one clip on the given source, replacing what it played
    public void PlaySingle(AudioSource source, string key)
    {
        PlaySingle(source, key, 1f, false);
    }

    public void PlaySingle(AudioSource source, string key, float volume)
    {
        PlaySingle(source, key, volume, false);
    }

    public void PlaySingle(AudioSource source, string key, float volume, bool loop)
    {
        // Gated on the effects flag whatever source is passed, bgmSource included.
        if (!_isSFXEnabled || source == null)
        {
            return;
        }

        source.clip = AudioClip(key);
        source.volume = volume;
        source.loop = loop;
        source.Play();
    }

    public void PlaySingleClip(string key)
    {
        PlaySingle(sfxSource, key);
    }
}

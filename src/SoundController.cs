/*
 * Plays looping background music and named sound effects, and stores whether each is on.
 * SettingsView's buttons write the choice to PlayerPrefs and apply it at once. Utils.PlaySound
 * requests reach PlaySound through Utils.OnPlaySound, and SetSoundUI reports both settings back
 * through OnSetBGUI and OnSetFXUI.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the background music and the named sound effects (Utils.PlaySound), and keeps the music
/// and effects on/off choice in PlayerPrefs as "true"/"false" (a missing value counts as on).
/// </summary>
public class SoundController : MonoBehaviour
{
    public static Action<string> OnSetBGUI;
    public static Action<string> OnSetFXUI;

    public AudioSource bgMusicSource;
    public AudioSource fxSource;
    /// <summary>
    /// Effects looked up by clip name, e.g. "ButtonClick", "DiceRoll", "CoinCollect".
    /// </summary>
    public List<AudioClip> soundClips;

    const string BG_KEY = "bgMusic";
    const string FX_KEY = "fxSound";

    /// <summary>
    /// Any stored value other than exactly "false" counts as on.
    /// </summary>
    bool IsBGOn { get { return PlayerPrefs.GetString(BG_KEY, "true") != "false"; } }
    bool IsFXOn { get { return PlayerPrefs.GetString(FX_KEY, "true") != "false"; } }

    void Awake()
    {
        Utils.OnPlaySound += PlaySound;
        SettingsView.OnSetSoundUI += SetSoundUI;
        SettingsView.OnBGButtonClicked += SetBGMusic;
        SettingsView.OnFXButtonClicked += SetFXSound;
    }

    void OnDestroy()
    {
        Utils.OnPlaySound -= PlaySound;
        SettingsView.OnSetSoundUI -= SetSoundUI;
        SettingsView.OnBGButtonClicked -= SetBGMusic;
        SettingsView.OnFXButtonClicked -= SetFXSound;
    }

    void Start()
    {
        PlayBGMusic(IsBGOn);
    }

    void SetSoundUI()
    {
        // bool.ToString gives "True" or "False", so ToLower makes the text match what is stored.
        OnSetBGUI(IsBGOn.ToString().ToLower());
        OnSetFXUI(IsFXOn.ToString().ToLower());
    }

    void SetBGMusic(bool on)
    {
        PlayerPrefs.SetString(BG_KEY, on ? "true" : "false");
        PlayBGMusic(on);
    }

    void SetFXSound(bool on)
    {
        PlayerPrefs.SetString(FX_KEY, on ? "true" : "false");
        // Turning effects off cuts the clip now playing; turning them on plays nothing until the
        // next request.
        if (!on && fxSource != null)
            fxSource.Stop();
    }

    void PlayBGMusic(bool on)
    {
        if (bgMusicSource == null)
            return;

        if (!on)
            bgMusicSource.Stop();
        else if (!bgMusicSource.isPlaying)
        {
            bgMusicSource.loop = true;
            bgMusicSource.Play();
        }
    }

    public void PlaySound(string soundName)
    {
        if (!IsFXOn || fxSource == null)
            return;

        AudioClip clip = soundClips.Find(x => x.name == soundName);
        if (clip == null)
        {
            Debug.Log("Sound not found: " + soundName);
            return;
        }
        // Every effect shares fxSource, so a new one replaces whatever effect was playing.
        fxSource.clip = clip;
        fxSource.Play();
    }
}

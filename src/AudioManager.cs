using UnityEngine;

/// <summary>
/// Plays the menu music and the sound effects, each through its own audio source so that they
/// mute apart.
/// </summary>
[Prefab("AudioManager", true)]
public class AudioManager : Singleton<AudioManager>
{
    #region Fields

    [SerializeField] private AudioSource musicSource;
    [SerializeField] private AudioSource effectsSource;

    #endregion

    #region Properties

    /// <summary>
    /// Mutes or unmutes the music.
    /// </summary>
    public bool MusicMuted
    {
        get { return musicSource.mute; }
        set { musicSource.mute = value; }
    }

    /// <summary>
    /// Mutes or unmutes the sound effects.
    /// </summary>
    public bool EffectSoundMuted
    {
        get { return effectsSource.mute; }
        set { effectsSource.mute = value; }
    }

    /// <summary>
    /// Mutes or unmutes every sound but the music, which in this game are the sound effects.
    /// </summary>
    public bool AmbientSoundMuted
    {
        get { return EffectSoundMuted; }
        set { EffectSoundMuted = value; }
    }

    #endregion

    #region MonoBehaviour

    private void Awake()
    {
        musicSource.playOnAwake = false;
        musicSource.loop = true;
        effectsSource.playOnAwake = false;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Plays a music clip in a loop. The clip already playing goes on without restarting.
    /// </summary>
    public void PlayMusic(AudioClip clip)
    {
        if (musicSource.clip == clip && musicSource.isPlaying)
        {
            return;
        }

        musicSource.clip = clip;

        if (clip != null)
        {
            musicSource.Play();
        }
    }

    /// <summary>
    /// Stops the music.
    /// </summary>
    public void StopMusic()
    {
        musicSource.Stop();
    }

    /// <summary>
    /// Plays a sound effect once, over any effect already playing.
    /// </summary>
    public void PlaySoundEffect(AudioClip clip)
    {
        if (clip != null)
        {
            effectsSource.PlayOneShot(clip);
        }
    }

    #endregion
}

/*
 * Plays one-shot sound clips and a single looping music clip through two audio sources on one
 * object made at first use. Each play first checks its switch in Setting, and Setting's music
 * switch calls playMusic or stopMusic when changed.
 */
using UnityEngine;

/// <summary>
/// Plays the clips in Resources/Sounds by name, sounds and music each only while the setting allows.
/// </summary>
public class SoundManager : Singleton<SoundManager>
{
    private AudioSource m_soundSource;

    private AudioSource m_musicSource;

    public SoundManager()
    {
        GameObject go = new GameObject("SoundManager");
        m_soundSource = go.AddComponent<AudioSource>();
        m_musicSource = go.AddComponent<AudioSource>();
        m_musicSource.clip = Resources.Load<AudioClip>("Sounds/music");
        m_musicSource.loop = true;
    }

    public void playSound(string name)
    {
        if (Setting.Instance.SoundEnabled)
        {
            m_soundSource.PlayOneShot(Resources.Load<AudioClip>("Sounds/" + name));
        }
    }

    public void playMusic()
    {
        // The isPlaying check keeps a repeated call from restarting the track; stopMusic stops it
        // whatever the setting.
        if (Setting.Instance.MusicEnabled && !m_musicSource.isPlaying)
        {
            m_musicSource.Play();
        }
    }

    public void stopMusic()
    {
        m_musicSource.Stop();
    }
}

using UnityEngine;

/// <summary>
/// Plays loose sound clips.
/// </summary>
public class AudioManager : Singleton<AudioManager>
{
    public AudioSource source;

    public void PlaySFX(AudioClip clip)
    {
        source.PlayOneShot(clip);
    }
}

using UnityEngine;

/// <summary>
/// Plays one music track at a time.
/// </summary>
public class MusicManager : Singleton<MusicManager>
{
    public enum Track
    {
        Menu,
        Ingame,
        Endgame
    }

    public AudioSource source;
    /// <summary>
    /// Clips indexed by Track.
    /// </summary>
    public AudioClip[] tracks;

    [HideInInspector]
    public Track currentTrack;

    public void PlayMusic(Track track)
    {
        if (currentTrack == track && source.isPlaying)
        {
            return;
        }

        currentTrack = track;
        source.clip = tracks[(int)track];
        source.loop = track != Track.Endgame;
        source.Play();
    }
}

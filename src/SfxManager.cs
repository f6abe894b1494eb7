using UnityEngine;

/// <summary>
/// Plays the game's sound effects, one source per type.
/// </summary>
public class SfxManager : Singleton<SfxManager>
{
    public enum Type
    {
        Click,
        Page,
        EngineStart,
        Crash,
        BigCrash,
        Explosion,
        GargantuaExplosion,
        Emp,
        Nitro,
        Nitroglycerin,
        Oil,
        Fallout,
        Smoke,
        Mines,
        Spikes,
        Laser,
        RPG,
        Oneofivemm,
        Sniper,
        Flamethrower,
        Waterlauncher,
        SMG,
        Shotgun
    }

    /// <summary>
    /// Clips indexed by Type.
    /// </summary>
    public AudioClip[] clips;
    /// <summary>
    /// Loop heard inside radioactive areas.
    /// </summary>
    public AudioSource radioactiveArea;

    private AudioSource[] sources;

    /// <summary>
    /// Plays the type's clip at position; a flat sound is heard at the listener whatever the
    /// position, and a single sound is not started again while it plays.
    /// </summary>
    public AudioSource PlaySFXAt(Type type, float volume, Vector3 position, bool flat = false, bool single = false)
    {
        if (sources == null)
        {
            sources = new AudioSource[clips.Length];
        }

        AudioSource source = sources[(int)type];
        if (source == null)
        {
            source = new GameObject("Sfx" + type, typeof(AudioSource)).GetComponent<AudioSource>();
            source.transform.SetParent(transform, false);
            source.clip = clips[(int)type];
            sources[(int)type] = source;
        }
        else if (single && source.isPlaying)
        {
            return source;
        }

        source.transform.position = flat ? transform.position : position;
        source.volume = volume;
        source.Play();
        return source;
    }
}

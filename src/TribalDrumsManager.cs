using UnityEngine;

/// <summary>
/// The drums that play during a run.
/// </summary>
public class TribalDrumsManager : Singleton<TribalDrumsManager>
{
    public AudioSource drums;

    /// <summary>
    /// Also the engine's Start message, so the drums start only once a run is on.
    /// </summary>
    public void Start()
    {
        if (GameManager.gameStatus == GameManager.GameStatus.During)
        {
            drums.loop = true;
            drums.Play();
        }
    }

    public void Stop()
    {
        drums.Stop();
    }
}

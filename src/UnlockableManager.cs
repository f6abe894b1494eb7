using UnityEngine;

/// <summary>
/// Counters towards the unlockables, kept in PlayerPrefs.
/// </summary>
public class UnlockableManager : Singleton<UnlockableManager>
{
    public int flametHit { get { return PlayerPrefs.GetInt("flametHit"); } set { PlayerPrefs.SetInt("flametHit", value); } }
    public int sniperDestroy { get { return PlayerPrefs.GetInt("sniperDestroy"); } set { PlayerPrefs.SetInt("sniperDestroy", value); } }
    public int nitroSelection { get { return PlayerPrefs.GetInt("nitroSelection"); } set { PlayerPrefs.SetInt("nitroSelection", value); } }
    public int smokeSelection { get { return PlayerPrefs.GetInt("smokeSelection"); } set { PlayerPrefs.SetInt("smokeSelection", value); } }
    public int wastedTimes { get { return PlayerPrefs.GetInt("wastedTimes"); } set { PlayerPrefs.SetInt("wastedTimes", value); } }
    public int bustedTimes { get { return PlayerPrefs.GetInt("bustedTimes"); } set { PlayerPrefs.SetInt("bustedTimes", value); } }

    /// <summary>
    /// Counts destroyed cars per enemy type.
    /// </summary>
    public void EnemyDestructionTrigger(int enemy)
    {
        PlayerPrefs.SetInt("EnemyDestroyed" + enemy, PlayerPrefs.GetInt("EnemyDestroyed" + enemy) + 1);
    }

    /// <summary>
    /// "Doubles" unlocks once a session has had enough runs.
    /// </summary>
    public void CheckForDoublesUnlock()
    {
        if (GameManager.runsSinceGameOpened >= GameParams.runsForDoublesUnlock)
        {
            PlayerPrefs.SetInt("Doubles", 1);
        }
    }
}

using UnityEngine;

/// <summary>
/// Queues the free gift once the gift interval has passed since the date of the last one.
/// </summary>
public class GiftManager : Singleton<GiftManager>, IPUpdate
{
    [HideInInspector]
    public int coinsQueue;

    protected void Awake()
    {
        // The first gift comes one interval after the first launch.
        if (!PlayerPrefs.HasKey("GiftDate"))
        {
            SetDate();
        }
    }

    protected void OnEnable()
    {
        DefaultPUpdate.AddConstantPUpdate(this);
    }

    protected void OnDisable()
    {
        DefaultPUpdate.RemoveConstantPUpdate(this);
    }

    public void SetDate()
    {
        PlayerPrefs.SetString("GiftDate", System.DateTime.UtcNow.Ticks.ToString());
    }

    public void PUpdate()
    {
        var giftDate = new System.DateTime(long.Parse(PlayerPrefs.GetString("GiftDate", "0")));
        if (coinsQueue == 0 && (System.DateTime.UtcNow - giftDate).TotalSeconds >= GameParams.giftInterval)
        {
            coinsQueue = GameParams.giftCoins;
        }
    }
}

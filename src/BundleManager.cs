using UnityEngine;

/// <summary>
/// Opens the packs bought but not yet credited.
/// </summary>
public class BundleManager : Singleton<BundleManager>
{
    public void CheckForBundleOpening()
    {
        foreach (var pack in OilScreen.IdToData)
        {
            int owed = PlayerPrefs.GetInt("BundleOwed" + pack.Key);
            if (owed > 0)
            {
                GameManager.Instance.playerCash += pack.Value.Oil * owed;
                PlayerPrefs.SetInt("BundleOwed" + pack.Key, 0);
            }
        }
    }
}

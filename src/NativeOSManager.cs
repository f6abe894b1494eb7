using UnityEngine;

/// <summary>
/// The device's store: prices and purchases of the oil packs.
/// </summary>
public class NativeOSManager : Singleton<NativeOSManager>
{
    public string GetPrice(string productId)
    {
        return AppStore.Store.GetPrice(productId);
    }

    /// <summary>
    /// Only a paid answer owes the pack, which BundleManager then opens.
    /// </summary>
    public void BuyItem(string productId)
    {
        AppStore.Store.Buy(productId, paid =>
        {
            if (paid)
            {
                PlayerPrefs.SetInt("BundleOwed" + productId, PlayerPrefs.GetInt("BundleOwed" + productId) + 1);
                BundleManager.Instance.CheckForBundleOpening();
            }
        });
    }
}

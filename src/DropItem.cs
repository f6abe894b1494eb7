using UnityEngine;

/// <summary>
/// The drops that gear leaves in the world.
/// </summary>
public static class DropItem
{
    public enum Item
    {
        Oil,
        Fallout,
        Smoke,
        Mines,
        Barrel,
        Spikes,
        HelicopterBarrel
    }

    /// <summary>
    /// Takes a spent drop out of the world; it is hidden at once so it hits nothing more.
    /// </summary>
    public static void ReturnItem(Item item, GameObject go)
    {
        go.SetActive(false);
        Object.Destroy(go);
    }
}

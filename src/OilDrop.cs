using UnityEngine;

/// <summary>
/// Where in-game oil drops fly to: set by InGameScreen.
/// </summary>
public class OilDrop : Singleton<OilDrop>
{
    [HideInInspector]
    public GameObject inGameLayer;
    [HideInInspector]
    public Transform oilDropFinalPos;
}

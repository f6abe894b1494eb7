using UnityEngine;

/// <summary>
/// The enemy car prefabs, indexed by EnemyManager.Enemy.
/// </summary>
public class ItemManager : Singleton<ItemManager>
{
    public GameObject[] enemyCarMesh;
}

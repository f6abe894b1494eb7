/*
 * When any collider enters this trigger during play, places each listed enemy directly at its
 * Target's position and rotation through InstantiateEnemy, without a spawn request.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyTriggerSpawner : MonoBehaviour
{
    public bool SpawnOnce;
    private bool spawned;

    [System.Serializable]
    public class EnemySpawn
    {
        public EnemyManager.Enemy EnemyToSpawn;
        public Transform Target;
    }

    public List<EnemySpawn> Enemies = new List<EnemySpawn>();

    /// <summary>
    /// Static flag shared by all trigger spawners; any spawner that fires sets it, which blocks
    /// every SpawnOnce spawner until the next enemy reset.
    /// </summary>
    private static bool sharedSpawned;

    protected void Awake()
    {
        EnemyManager.WillResetEnemies += OnWillResetEnemies;
    }

    protected void OnDestroy()
    {
        EnemyManager.WillResetEnemies -= OnWillResetEnemies;
    }

    protected void OnWillResetEnemies()
    {
        spawned = false;
        sharedSpawned = false;
    }

    protected void OnTriggerEnter(Collider collider)
    {
        bool canSpawn = SpawnOnce ? !sharedSpawned : !spawned;

        if (canSpawn && GameManager.gameStatus == GameManager.GameStatus.During)
        {
            spawned = true;
            sharedSpawned = true;

            for (int i = 0; i < Enemies.Count; i++)
            {
                Singleton<EnemyManager>.Instance.InstantiateEnemy(Enemies[i].EnemyToSpawn, Enemies[i].Target.position, Enemies[i].Target.rotation);
            }
        }
    }
}

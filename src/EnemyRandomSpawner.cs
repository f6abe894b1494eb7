/*
 * Every SpawnAttemptTime seconds during play, rolls a random percentage and, on a hit, queues a
 * spawn through EnemyManager for each listed enemy. After each attempt, hit or miss, the chance
 * grows by SpawnPercentageIncreasePerAttempt and is capped at 100, so a start of 20 with a step of
 * 10 gives 20, 30, 40. An enemy reset restores the starting chance and, with SpawnOnce set, allows
 * spawning again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class EnemyRandomSpawner : MonoBehaviour, IPUpdate
{
    public bool SpawnOnce;

    public float SpawnAttemptTime = 10f;
    [Range(0f, 100f)]
    public float SpawnPercentage = 20f;

    [Range(0f, 100f)]
    public float SpawnPercentageIncreasePerAttempt;

    [System.Serializable]
    public class EnemySpawn
    {
        public EnemyManager.Enemy EnemyToSpawn;
    }

    public List<EnemySpawn> Enemies = new List<EnemySpawn>();

    private bool spawned;

    protected float timer;
    protected float percentage;

    protected void Awake()
    {
        EnemyManager.WillResetEnemies += OnWillResetEnemies;
        spawned = false;
        percentage = SpawnPercentage;
    }

    protected void OnDestroy()
    {
        EnemyManager.WillResetEnemies -= OnWillResetEnemies;
    }

    protected void OnWillResetEnemies()
    {
        spawned = false;
        percentage = SpawnPercentage;
    }

    protected void OnEnable()
    {
        DefaultPUpdate.AddConstantPUpdate(this);
    }

    protected void OnDisable()
    {
        DefaultPUpdate.RemoveConstantPUpdate(this);
    }

    public void PUpdate()
    {
        if (GameManager.gameStatus != GameManager.GameStatus.During)
        {
            return;
        }

        // With SpawnOnce set, the timer stops after the first successful roll.
        bool spawnLogicIsNeeded = !(SpawnOnce && spawned);
        if (spawnLogicIsNeeded)
        {
            timer += Time.deltaTime;
            if (timer >= SpawnAttemptTime)
            {
                // Subtracting instead of zeroing keeps the leftover time, so attempts stay on the
                // interval.
                timer -= SpawnAttemptTime;

                float roll = UnityEngine.Random.Range(0f, 100f);
                if (roll < percentage)
                {
                    spawned = true;
                    for (int i = 0; i < Enemies.Count; i++)
                    {
                        Singleton<EnemyManager>.Instance.SpawnEnemy(Enemies[i].EnemyToSpawn);
                    }
                }
                percentage = Mathf.Clamp(SpawnPercentageIncreasePerAttempt + percentage, 0f, 100f);
            }

        }
    }
}

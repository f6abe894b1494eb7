/*
 * Keeps a pool of inactive enemy cars for each Enemy type and places them near the player on
 * request. SpawnEnemy and RequestTeleport queue pooled SpawnRequest objects, and PUpdate retries
 * each one every 0.1 s through TrySpawn. TrySpawn picks a NavMesh point ahead of the player and,
 * when it succeeds, hands that point to InstantiateEnemy. Active cars are kept in a list that
 * serves the spacing checks and the closest-enemy queries, and RecycleCar returns a car to its
 * type's queue. ResetEnemies raises WillResetEnemies and then recycles every active car.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class EnemyManager : Singleton<EnemyManager>, IPUpdate
{
    /// <summary>
    /// A pending spawn for one enemy type; instances are reused through a static queue shared by
    /// every manager instead of being allocated on each request.
    /// </summary>
    protected class SpawnRequest
    {
        public Enemy Id { get; private set; }

        private static Queue<SpawnRequest> requests = new Queue<SpawnRequest>(10);

        private float time;
        private float timer;

        /// <summary>
        /// Takes a queued request when one is available, otherwise creates a new one, and resets it
        /// in both cases.
        /// </summary>
        public static SpawnRequest GetRequest(float waitTime, Enemy id)
        {
            SpawnRequest requestInstance;
            if (requests.Count == 0)
            {
                requestInstance = new SpawnRequest();
            }
            else
            {
                requestInstance = requests.Dequeue();
            }

            requestInstance.Reset(waitTime, id);
            return requestInstance;
        }

        public static void RecycleRequest(SpawnRequest sr)
        {
            requests.Enqueue(sr);
        }

        public void Reset(float waitTime, Enemy id)
        {
            this.time = waitTime;
            timer = 0f;
            Id = id;
        }

        /// <summary>
        /// Returns true each time the accumulated time passes the wait and restarts the count; with
        /// a 0.1 s wait and 0.016 s frames, that is every seventh frame.
        /// </summary>
        public bool UpdateRequired(float deltaTime)
        {
            timer += deltaTime;
            if (timer > time)
            {
                timer = 0f;
                return true;
            }
            return false;
        }

    }

    public enum Enemy
    {
        DeathBuggy,

        FireWall,
        BossFoot,

        Gargantua,
        SoundBarrier,
        PeaceBringer,
        DeathBuggyAlt,
        Leviathan,

        Helicopter,

        Man,
        GiftCar,

        CommonA,
        CommonB,

        SIZE
    }

    private const float minDistanceFromOtherCars = 20f;
    private const float waitTimeForTeleportTry = 0.1f;

    /// <summary>
    /// Static parent for pooled cars, created once and kept across manager instances.
    /// </summary>
    protected static Transform enemyPool;

    /// <summary>
    /// Initial pool size per type, indexed by Enemy value; InitializePool reads one entry for each
    /// of the 13 types, so the array needs at least that many entries.
    /// </summary>
    public int[] enemiesToInstantiate;

    public Dictionary<int, List<GameObject>> enemyPoolObj = new Dictionary<int, List<GameObject>>();


    /// <summary>
    /// One queue per Enemy type, indexed by the type's int value.
    /// </summary>
    private Queue<EnemyCar>[] enemyCarsPool = new Queue<EnemyCar>[(int)Enemy.SIZE];
    private List<EnemyCar> activeEnemyCars = new List<EnemyCar>();

    private Vector3 adjustment = new Vector3(0, 0.1f, 0);

    private List<SpawnRequest> spawnRequests = new List<SpawnRequest>();
    private List<SpawnRequest> solvedRequests = new List<SpawnRequest>();

    /// <summary>
    /// Player socket indices that GetRandomSocket chooses from.
    /// </summary>
    private int[] possibleSockets = new[] { 0, 3, 4 };

    public delegate void CarEventHandler(Enemy enemy);
    public delegate void ObjectDestroyedHandler(int amount);

    public static event Action WillResetEnemies;
    public static event CarEventHandler CarInstantiated;
    public static event ObjectDestroyedHandler ObjectDestroyed;

    protected void Awake()
    {
        _instance = this;
        if (enemyPool == null)
        {
            enemyPool = new GameObject("EnemyPool").transform;
        }
        InitializePool();
    }

    protected void OnEnable()
    {
        DefaultPUpdate.AddConstantPUpdate(this);
    }

    protected void OnDisable()
    {
        DefaultPUpdate.RemoveConstantPUpdate(this);
    }

    protected void OnDestroy()
    {
        // Pairs with the subscription made in InitializePool.
        ReloadScreen.OnLevelReload -= ClearSpawnRequests;
    }

    public void PUpdate()
    {
        if (GameManager.gameStatus != GameManager.GameStatus.During)
        {
            return;
        }

        float deltaTime = Time.deltaTime;
        // A request is tried only when its timer fires, and a failed TrySpawn leaves it in the
        // list for the next interval.
        for (int i = 0; i < spawnRequests.Count; i++)
        {
            SpawnRequest sr = spawnRequests[i];
            if (sr.UpdateRequired(deltaTime) && TrySpawn(sr.Id))
            {
                solvedRequests.Add(sr);
            }
        }

        // Solved requests are removed in a second pass so the indices of the first loop stay
        // valid.
        for (int i = 0; i < solvedRequests.Count; i++)
        {
            SpawnRequest sr = solvedRequests[i];
            SpawnRequest.RecycleRequest(sr);
            spawnRequests.Remove(sr);
        }

        solvedRequests.Clear();
    }

    private bool TrySpawn(Enemy id)
    {
        // Defaults; the switch raises the distance for some types, drops the facing target for
        // GiftCar and the Common types, and widens the angle for the Common types.
        float spawnDistance = 85f;
        float angleRange = 45f;
        Transform lookAt = CarScript.Instance.transform;

        switch (id)
        {
            case Enemy.DeathBuggy:
            case Enemy.DeathBuggyAlt:
            case Enemy.Gargantua:
            case Enemy.Helicopter:
                spawnDistance = 95f;
                break;
            case Enemy.GiftCar:
                spawnDistance = 100f;
                lookAt = null;
                break;
            case Enemy.CommonA:
            case Enemy.CommonB:
                spawnDistance = 100f;
                angleRange = 90f;
                lookAt = null;
                break;
        }


        // The spawn distance is at least the camera height plus 5, so a camera at y 120 raises 85
        // to 125.
        float cameraDist = GameManager.MainCamera.transform.position.y + 5f;
        spawnDistance = Mathf.Max(cameraDist, spawnDistance);

        CarScript player = CarScript.Instance;
        Transform playerTransform = player.transform;
        // Aims along the player's motion when it moves faster than 5 units per second, otherwise
        // along its forward direction; Gargantua skips the random yaw and spawns straight ahead.
        Vector3 spawnDirection = (player.Rigidbody.velocity.magnitude > 5f ? player.Rigidbody.velocity.normalized : player.transform.forward) * spawnDistance;
        if (id != Enemy.Gargantua)
        {
            spawnDirection = Quaternion.AngleAxis(UnityEngine.Random.Range(-angleRange, angleRange), Vector3.up) * spawnDirection;
        }
        Ray spawnRay = new Ray(playerTransform.position, spawnDirection);

        // Ray normalizes its direction, so the sampled centre lies exactly spawnDistance from the
        // player.
        if (WalkablePointToSpawn(spawnRay.GetPoint(spawnDistance), lookAt, out Vector3 result, out Quaternion rotation))
        {
            // Gargantua and Leviathan also need no UndestructableLayer collider within 20 units of
            // the point.
            if ((id != Enemy.Gargantua && id != Enemy.Leviathan) || !Physics.CheckSphere(result, minDistanceFromOtherCars, GameLayers.UndestructableLayer.Mask))
            {
                InstantiateEnemy(id, result, rotation);
                return true;
            }
        }

        return false;
    }

    private void InitializePool()
    {
        for (int i = 0; i < enemyCarsPool.Length; i++)
        {
            // Each queue is filled with inactive cars at startup, and the reload handler is
            // subscribed once the pools exist.
            enemyCarsPool[i] = new Queue<EnemyCar>(enemiesToInstantiate[i]);
            for (int j = 0; j < enemiesToInstantiate[i]; j++)
            {
                AddNewEnemyCar((Enemy)i);
            }
        }

        ReloadScreen.OnLevelReload += ClearSpawnRequests;
    }

    private void ClearSpawnRequests()
    {
        for (int i = 0; i < spawnRequests.Count; i++)
        {
            // Pending requests go back to the shared queue so they can be reused.
            SpawnRequest.RecycleRequest(spawnRequests[i]);
        }
        spawnRequests.Clear();
    }

    private void AddNewEnemyCar(Enemy id)
    {
        // The prefab comes from ItemManager.enemyCarMesh at the type's index; storing carId lets
        // RecycleCar return the car to the right queue.
        GameObject carObject = Instantiate(Singleton<ItemManager>.Instance.enemyCarMesh[(int)id],
            Vector3.zero,
            Quaternion.identity);
        if (carObject != null)
        {
            carObject.transform.parent = enemyPool;
            carObject.SetActive(false);
            EnemyCar car = carObject.GetComponent<EnemyCar>();
            car.carId = id;
            enemyCarsPool[(int)id].Enqueue(car);
        }
    }

    public void RecycleCar(EnemyCar car)
    {
        // The car must be one taken from this manager's pools; it is deactivated and queued for
        // reuse.
        car.gameObject.SetActive(false);
        enemyCarsPool[(int)car.carId].Enqueue(car);
        activeEnemyCars.Remove(car);
    }

    public Transform GetRandomSocket()
    {
        return CarScript.Instance.sockets[possibleSockets[UnityEngine.Random.Range(0, possibleSockets.Length)]];
    }

    public void SpawnEnemy(Enemy id)
    {
        // The first attempt happens only after the 0.1 s retry delay.
        spawnRequests.Add(SpawnRequest.GetRequest(waitTimeForTeleportTry, id));
    }

    public bool WalkablePointToSpawn(Vector3 center, Transform lookAt, out Vector3 result, out Quaternion rotation)
    {
        rotation = Quaternion.identity;

        // Takes a random point within 30 units of center and snaps it to the NavMesh within 5
        // units; a failure at any later step returns false.
        Vector3 randomPoint = center + UnityEngine.Random.insideUnitSphere * 30.0f;
        NavMeshHit hit;
        if (NavMesh.SamplePosition(randomPoint, out hit, 5.0f, NavMesh.AllAreas))
        {
            float orientation;
            if (lookAt != null)
            {
                // Atan2 of the x and z offsets gives the yaw toward lookAt, measured from +z as
                // Unity's yaw is; without lookAt a random yaw is used.
                orientation = Mathf.Atan2(lookAt.position.x - hit.position.x, lookAt.position.z - hit.position.z);
            }
            else
            {
                orientation = UnityEngine.Random.Range(-Mathf.PI, Mathf.PI);
            }
            orientation = Mathf.Rad2Deg * orientation;

            result = hit.position + adjustment;
         
            // Points higher than 10.7 are rejected.
            if (hit.position.y > 10.7f)
            {
                return false;
            }

            RaycastHit rayhit;
            // A short downward ray from one unit above the point finds the ground, and the yaw is
            // applied about the surface normal; the point is accepted only if every active car is
            // more than 20 units away.
            if (Physics.Raycast(hit.position + Vector3.up, Vector3.down, out rayhit, 3.0f, GameLayers.TerrainWalkLayer.Mask | GameLayers.TerrainLayer.Mask | GameLayers.TerrainRampLayer.Mask))
            {
                rotation = Quaternion.AngleAxis(orientation, rayhit.normal);
                return GetClosestEnemyDistance(hit.position, false) > minDistanceFromOtherCars;
            }
        }

        result = Vector3.zero;

        return false;
    }

    private float GetClosestEnemyDistance(Vector3 position, bool onlyAlive)
    {
        EnemyCar closestEnemy = GetClosestEnemy(position, onlyAlive);
        if (closestEnemy != null)
        {
            return (closestEnemy.transform.position - position).magnitude;
        }
        // With no matching car the distance is infinite, so any spacing check passes.
        return float.PositiveInfinity;
    }

    private EnemyCar GetClosestEnemy(Vector3 position, bool onlyAlive)
    {
        EnemyCar closestEnemy = null;
        float closestDist = float.PositiveInfinity;
        for (int i = 0; i < activeEnemyCars.Count; i++)
        {
            EnemyCar eCar = activeEnemyCars[i];
            if (onlyAlive && eCar.IsDead)
            {
                continue;
            }

            // Squared distances are enough for comparing; an empty list, or only dead cars when
            // onlyAlive is set, yields null.
            float dist = (eCar.transform.position - position).sqrMagnitude;
            if (dist < closestDist)
            {
                closestDist = dist;
                closestEnemy = eCar;
            }
        }
        return closestEnemy;
    }

    ///<summary>Gets distance from closest enemy from the player</summary>
    public float GetClosestEnemyDistanceFromPlayer()
    {
        if (CarScript.Instance != null)
        {
            return GetClosestEnemyDistance(CarScript.Instance.transform.position, true);
        }
        return 1000f;
    }

    public EnemyCar ClosestEnemyFromPlayer()
    {
        // Returns null when no live enemy is active.
        return GetClosestEnemy(CarScript.Instance.transform.position, true);
    }

    public void InstantiateEnemy(Enemy id, Vector3 pointToSpawn, Quaternion rotation)
    {
        EnemyCar car;
        int i = (int)id;
        // Adds one new car to the pool when it is empty instead of failing.
        if (enemyCarsPool[i].Count == 0)
        {
            AddNewEnemyCar(id);
        }

        car = enemyCarsPool[i].Dequeue();
        activeEnemyCars.Add(car);

        // Target, position and rotation are set before activation, and CarInstantiated listeners
        // run before Init.
        car.CarAIControl.SetTarget(GetRandomSocket());
        car.transform.position = pointToSpawn;
        car.transform.rotation = rotation;


        car.gameObject.SetActive(true);
        if (CarInstantiated != null)
        {
            CarInstantiated(id);
        }
        car.Init();
        // Gargantua is turned 90 degrees after Init and gets no thrust; every other type gets
        // CarThrust.
        if (car.carId == Enemy.Gargantua)
        {
            car.transform.rotation *= Quaternion.Euler(new Vector3(0f, 90f, 0f));
        }
        else
        {
            car.CarThrust();
        }
    }

    public void RequestTeleport(EnemyCar car)
    {
        // The car leaves the active list at once and a request for the same type is queued, so the
        // car reappears at a new point near the player after the retry delay.
        RecycleCar(car);
        spawnRequests.Add(SpawnRequest.GetRequest(waitTimeForTeleportTry, car.carId));
    }

    public void ResetEnemies()
    {
        // Listeners hear about the reset before any car is recycled.
        if (WillResetEnemies != null)
        {
            WillResetEnemies();
        }

        // RecycleCar removes the car from the list, so recycling index 0 until the list is empty
        // covers every car.
        while (activeEnemyCars.Count > 0)
        {
            RecycleCar(activeEnemyCars[0]);
        }
    }
}

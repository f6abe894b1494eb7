/*
 * The most recently enabled instance becomes the static one and spawns the car.
 * GetRandomSpawnPosition picks evenly among Transforms, since int Random.Range excludes its upper
 * bound, and returns Vector3.zero when there is no instance or no points.
 */
using UnityEngine;

public class SpawnPoints : MonoBehaviour
{
    public static SpawnPoints Instance;
    public Transform[] Transforms;

    protected void OnEnable()
    {
        Instance = this;
        GameManager.SpawnCarInRandomPosition();
    }

    protected void OnDisable()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public static Vector3 GetRandomSpawnPosition()
    {
        var instance = Instance;
        if (instance != null && instance.Transforms != null && instance.Transforms.Length > 0)
        {
            return instance.Transforms[Random.Range(0, instance.Transforms.Length)].position;
        }
        return Vector3.zero;
    }
}

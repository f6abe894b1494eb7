using UnityEngine;

/// <summary>
/// Makes the game's particle effects from their prefabs.
/// </summary>
public class ParticleManager : Singleton<ParticleManager>
{
    public enum Type
    {
        CarExplosion,
        CarBigExplosion,
        CarWhiteSmoke,
        CarBlackSmoke,
        CarDeathSmoke,
        CarSand,
        CarSnow,
        HomoExplosion,
        EmpExplosion,
        DamageEmp,
        DamageExplosion,
        DamageExplosionAlt,
        DamageFallout,
        DamageFlamethrower,
        DamageSmoke,
        DamageWater,
        DamageWhiteSmoke
    }

    /// <summary>
    /// Prefabs indexed by Type.
    /// </summary>
    public GameObject[] particles;
    public GameObject pCarTrails;

    /// <summary>
    /// Plays the effect at position, following parent when one is given, and removes it when done.
    /// </summary>
    public GameObject NewParticle(Type type, Vector3 position, GameObject parent = null, bool keepWorldPosition = true)
    {
        GameObject particle = Instantiate(particles[(int)type], position, Quaternion.identity);
        if (parent != null)
        {
            particle.transform.SetParent(parent.transform, keepWorldPosition);
        }

        ParticleSystem ps = particle.GetComponent<ParticleSystem>();
        if (ps != null)
        {
            ps.Play();
        }
        Destroy(particle, GameParams.particleLifetime);
        return particle;
    }

    /// <summary>
    /// A smoke system kept on the car, its emission switched by the car.
    /// </summary>
    public ParticleSystem SmokeParticles(Type type, GameObject car)
    {
        return AttachTo(type, car);
    }

    /// <summary>
    /// The wheels' dust of the loaded map, kept on the car.
    /// </summary>
    public ParticleSystem WheelParticles(Type type, GameObject car)
    {
        return AttachTo(type, car);
    }

    private ParticleSystem AttachTo(Type type, GameObject car)
    {
        GameObject particle = Instantiate(particles[(int)type], car.transform.position, car.transform.rotation);
        particle.transform.SetParent(car.transform, true);
        ParticleSystem ps = particle.GetComponent<ParticleSystem>();
        ps.Play();
        return ps;
    }
}

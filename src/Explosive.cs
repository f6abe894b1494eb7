using UnityEngine;

/// <summary>
/// A barrel in the world: a car touching it sets it off, and it stays gone until the scene
/// objects are restored.
/// </summary>
public class Explosive : InteractiveObject
{
    protected override void Interact(GameObject go)
    {
        base.Interact(go);

        EnemyCar enemyCar;
        CarScript car;
        if (EnemyCar.GetCar(go, out enemyCar))
        {
            enemyCar.ExplosiveTriggered(this);
        }
        else if (CarScript.GetCar(go, out car))
        {
            car.ExplosiveTriggered(transform);
        }

        ParticleManager.Instance.NewParticle(ParticleManager.Type.CarExplosion, transform.position);
        SfxManager.Instance.PlaySFXAt(SfxManager.Type.Explosion, 0.75f, transform.position);
        gameObject.SetActive(false);
    }

    public override void Restore()
    {
        base.Restore();
        gameObject.SetActive(true);
    }
}

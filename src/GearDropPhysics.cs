/*
 * A physical explosive drop that blows up when its persistence time runs out or when it collides
 * with an enemy car or the player's car, then goes back to the DropItem pool. Hitting an enemy car
 * damages and pushes that car. Hitting the player's car passes the event to CarScript. Only a
 * HelicopterBarrel that detonates on contact raises the static ExplosiveDetonated event; a timeout
 * explosion does not.
 */
using System;
using UnityEngine;

public class GearDropPhysics : MonoBehaviour, IPUpdate
{
    /// <summary>
    /// Static, so it is shared by every instance. Detonated decides when it fires.
    /// </summary>
    public static event Action ExplosiveDetonated;

    public int damage;
    public float persistence;
    public DropItem.Item Item;

    protected float timer;

    protected void OnEnable()
    {
        timer = 0;
        DefaultPUpdate.AddDynamicPUpdate(this);
    }

    protected void OnDisable()
    {
        DefaultPUpdate.RemoveDynamicPUpdate(this);
    }

    public void PUpdate()
    {
        timer += Time.deltaTime;
        if (timer >= persistence)
        {
            Explode();
        }
    }


    protected void OnCollisionEnter(Collision collision)
    {
        GameObject go = collision.collider.gameObject;
        int layer = go.layer;

        if(layer == GameLayers.EnemyCarsLayer.Value)
        {
            EnemyCar enemyCar;
            if (EnemyCar.GetCar(go, out enemyCar))
            {
                enemyCar.AddDamage(damage, true);
                enemyCar.Rigidbody.AddExplosionForce(600, transform.position, 100, 0, ForceMode.Impulse);

                Detonated();
                Explode();
            }
        }
        else if (layer == GameLayers.CarsLayer.Value)
        {
            CarScript.Instance.ExplosiveTriggered(transform);
            Detonated();
            Explode();
        }
    }

    /// <summary>
    /// Used by both the timeout path and the contact path: particles and sound at the drop's
    /// position, then the drop goes back to the pool.
    /// </summary>
    protected void Explode()
    {
        ParticleManager.Instance.NewParticle(ParticleManager.Type.CarExplosion, transform.position);

        SfxManager.Instance.PlaySFXAt(SfxManager.Type.Explosion, 0.75f, transform.position);

        DropItem.ReturnItem(Item, gameObject);
    }

    protected void Detonated()
    {
        if(Item == DropItem.Item.HelicopterBarrel)
        {
            if(ExplosiveDetonated != null)
            {
                ExplosiveDetonated();
            }
        }
    }
}

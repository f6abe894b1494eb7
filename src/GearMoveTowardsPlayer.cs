/*
 * A projectile that moves along its forward axis on every PUpdate, reacts only to hits on one
 * target layer or on non-car layers, and is destroyed once its timer passes four seconds. A hit on
 * TargetLayer deals damage, either to an EnemyCar or to the game manager's car damage total, then
 * pushes the car, parents the projectile to it and stops it. A hit on any non-car layer only
 * explodes. GMTPRef maps the GameObject of each active projectile to its component.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class GearMoveTowardsPlayer : MonoBehaviour, IPUpdate
{
    /// <summary>
    /// Dictionary.Add throws if the GameObject is already a key, so enable and disable calls must
    /// alternate.
    /// </summary>
    public static Dictionary<GameObject, GearMoveTowardsPlayer> GMTPRef = new Dictionary<GameObject, GearMoveTowardsPlayer>();

    public int damage;
    public float speed;
    private float timer;
    private bool stop;

    public int TargetLayer;

    protected void OnEnable()
    {
        GMTPRef.Add(gameObject, this);
        DefaultPUpdate.AddDynamicPUpdate(this);
    }

    protected void OnDisable()
    {
        GMTPRef.Remove(gameObject);
        DefaultPUpdate.RemoveDynamicPUpdate(this);
    }

    public void PUpdate()
    {
        if(!stop)
        {
            // The step is a fixed distance per call and is not scaled by deltaTime.
            transform.position += transform.forward * speed;
        }
        else
        {
            // After a hit, the scale shrinks by 10% of the remaining size on each call.
            transform.localScale = Vector3.Lerp(transform.localScale, Vector3.zero, 0.1f);
        }

        timer += Time.deltaTime;
        if(timer > 4)
        {
             Destroy(gameObject);
        }
    }

    protected void OnTriggerEnter(Collider collider)
    {
        GameObject go = collider.gameObject;
        int layer = go.layer;

        if (layer == TargetLayer)
        {
            if (layer == GameLayers.EnemyCarsLayer.Value)
            {

                EnemyCar enemyCar;
                if (EnemyCar.GetCar(go, out enemyCar))
                {
                    enemyCar.AddDamage(damage, false);
                }
            }
            else if (layer == GameLayers.CarsLayer.Value)
            {
                GameManager.Instance.carDamage += damage;

            }
            collider.attachedRigidbody.AddExplosionForce(30000, transform.position, 100, 0, ForceMode.Impulse);
            ParticleManager.Instance.NewParticle(ParticleManager.Type.CarExplosion, transform.position);
            gameObject.transform.SetParent(collider.transform);

            BulletHit();
        }
        else if((layer != GameLayers.EnemyCarsLayer.Value) && (layer != GameLayers.CarsLayer.Value))
        {
            ParticleManager.Instance.NewParticle(ParticleManager.Type.CarExplosion, transform.position);
            SfxManager.Instance.PlaySFXAt(SfxManager.Type.Explosion, 0.5f, transform.position);
            BulletHit();
        }
    }

    private void BulletHit()
    {
        Destroy(GetComponent<BoxCollider>());
        stop = true;
        // The timer starts at 3.5, so the check for more than 4 in PUpdate destroys the stopped
        // projectile after about half a second.
        timer = 3.5f;
    }
}

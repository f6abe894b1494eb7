/*
 * A dropped gear item that damages enemy cars entering its trigger and goes back to the DropItem
 * pool when its persistence time runs out, or on the first hit if it is flagged as an explosion.
 * OnEnable resets the timer and registers with DefaultPUpdate, so PUpdate only ticks while the
 * object is active, and OnDisable unregisters it. The boolean fields choose what a hit does: a
 * steering change, smoke and fallout particles, or an explosive push with sound.
 */
using UnityEngine;

public class GearDrop : MonoBehaviour, IPUpdate {

    public bool damageOnly;
    public bool showSmoke;

    public int damage;
    public float persistence;
    public bool randomMovement;
    public bool explosion;
    public DropItem.Item Item;

    /// <summary>
    /// Seconds since the last enable, checked against persistence in each PUpdate.
    /// </summary>
    private float timer;

    private void OnEnable()
    { 
        timer = 0;
        DefaultPUpdate.AddDynamicPUpdate(this);
    }

    protected void OnDisable()
    {
        DefaultPUpdate.RemoveDynamicPUpdate(this);
    }

    private void OnTriggerEnter(Collider collider)
    {
        GameObject go = collider.gameObject;
        int layer = go.layer;
        if (layer == GameLayers.EnemyCarsLayer.Value)
        {

            EnemyCar enemyCar;
            if (EnemyCar.GetCar(go, out enemyCar))
            {
                enemyCar.AddDamage(damage, false);

                if (!damageOnly)
                {
                    // Unless damageOnly is set, the car is also steered: ChangeDir gets 5 and
                    // false, or 2.5 and true when randomMovement is set.
                    if (!randomMovement)
                        enemyCar.ChangeDir(5, false);
                    else
                        enemyCar.ChangeDir(2.5f, true);
                }
                else
                {
                    // When damageOnly and showSmoke are both set, the car gets fallout particles
                    // as well as the white smoke added below.
                    if(showSmoke)
                    {
                        ParticleManager.Instance.NewParticle(ParticleManager.Type.DamageFallout, collider.transform.position, collider.gameObject);
                    }
                }

                if (showSmoke)
                {
                    ParticleManager.Instance.NewParticle(ParticleManager.Type.DamageWhiteSmoke, collider.transform.position, collider.gameObject);
                }

                // Only explosive drops return to the pool on contact. The others stay until
                // PUpdate's timeout.
                if (explosion)
                {
                    ParticleManager.Instance.NewParticle(ParticleManager.Type.DamageExplosionAlt, transform.position);
                    collider.attachedRigidbody.AddExplosionForce(15000, transform.position, 10, 0, ForceMode.Impulse);

                    SfxManager.Instance.PlaySFXAt(SfxManager.Type.Explosion, 0.75f, transform.position);

                    DropItem.ReturnItem(Item, gameObject);
                }
            }
        }
    }

    public void PUpdate()
    {
        timer += Time.deltaTime;
        if(timer >= persistence)
        {
            DropItem.ReturnItem(Item, gameObject);
        }
    }
}

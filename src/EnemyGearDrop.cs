/*
 * A timed hazard that destroys itself after persistence seconds. On trigger contact it damages an
 * enemy car or the player, then can add smoke and, with explosion set, push the target and destroy
 * itself.
 */
using System.Collections;
using UnityEngine;

public class EnemyGearDrop : MonoBehaviour
{
    public bool damageOnly;
    public bool showSmoke;
    public int damage;
    public float persistence;
    public bool randomMovement;
    public bool explosion;
    protected void Start()
    {
        StartCoroutine(DestroyAfter());
    }

    protected void OnTriggerEnter(Collider collider)
    {
        GameObject go = collider.gameObject;
        int layer = go.layer;
        // FireWall cars and enemies with FriendlyFire off are skipped.
        if (layer == GameLayers.EnemyCarsLayer.Value)
        {
            EnemyCar enemyScript;
            if (EnemyCar.GetCar(go, out enemyScript)
                && (enemyScript.carId != EnemyManager.Enemy.FireWall)
                && enemyScript.FriendlyFire)
            {
                enemyScript.AddDamage(damage, true);
                TriggerCollision(enemyScript.Rigidbody);
            }
        }
        else if (layer == GameLayers.CarsLayer.Value)
        {
            CarScript playerScript;
            if (CarScript.GetCar(go, out playerScript))
            {
                // Player damage is added directly to GameManager.carDamage.
                Singleton<GameManager>.Instance.carDamage += damage;
                TriggerCollision(playerScript.Rigidbody);
            }
        }
    }

    private void TriggerCollision(Rigidbody rb)
    {
        if (showSmoke)
        {
            Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.DamageWhiteSmoke, rb.transform.position,
                rb.gameObject);
        }
        // Destroying here makes an explosive drop hit once; without explosion it can hit
        // repeatedly until persistence ends.
        if (explosion)
        {
            Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.DamageExplosionAlt,
                transform.position);
            rb.AddExplosionForce(15000.0f, transform.position, 10.0f, 0.0f, ForceMode.Impulse);
            Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Explosion, 0.75f, transform.position);
            Destroy(gameObject);
        }
    }

    private IEnumerator DestroyAfter()
    {
        yield return new WaitForSeconds(persistence);
        Destroy(gameObject);
    }
}

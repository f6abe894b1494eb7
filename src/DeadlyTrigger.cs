using System;
using UnityEngine;

/// <summary>
/// While enabled, any car inside it dies: enemy cars explode, the player's car is wasted.
/// </summary>
public class DeadlyTrigger : MonoBehaviour
{
    [HideInInspector]
    public bool TriggerEnabled;

    public event Action<EnemyManager.Enemy> EnemyCarDestroyed;

    /// <summary>
    /// Stay, not Enter: the trigger is switched on under cars that are already inside it.
    /// </summary>
    protected void OnTriggerStay(Collider collider)
    {
        if (!TriggerEnabled)
        {
            return;
        }

        GameObject go = collider.gameObject;
        EnemyCar enemyCar;
        CarScript car;
        if (EnemyCar.GetCar(go, out enemyCar))
        {
            if (!enemyCar.IsDead)
            {
                enemyCar.Explode();
                if (EnemyCarDestroyed != null)
                {
                    EnemyCarDestroyed(enemyCar.carId);
                }
            }
        }
        else if (CarScript.GetCar(go, out car))
        {
            GameManager gm = GameManager.Instance;
            if (gm.carDamage < car.carResistance)
            {
                gm.carDamage = car.carResistance;
            }
        }
    }
}

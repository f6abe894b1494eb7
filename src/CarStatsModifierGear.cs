/*
 * Once the gear is placed in its socket, it sets the player car controller's acceleration and
 * top-speed multipliers to this gear's values and adds its resistance and impact damage to the
 * car's totals.
 */
using UnityEngine;

public class CarStatsModifierGear : Gear
{
    public float MaxSpeedMultiplier = 1.0f;
    public float AccelMultiplier = 1.0f;
    public int AdditiveResistance = 0;
    public int AdditiveImpactDamage = 0;

    protected void Start()
    {
        var car = CarScript.Instance;
        car.CarController.AccelMultiplier = AccelMultiplier;
        car.CarController.MaxSpeedMultiplier = MaxSpeedMultiplier;
        car.carResistance += AdditiveResistance;
        car.carBaseDamage += AdditiveImpactDamage;
    }
}

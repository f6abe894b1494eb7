/*
 * Ties a figure to an EnemyCar: the car's death hides the figure's graphics and collider and plays
 * a death sound, and the car's init shows them again. Each frame the figure turns about the
 * vertical axis to face the player car, and a trigger contact with the enemy, player or
 * undestructable layers deals 1000 damage to its car.
 */
using UnityEngine;

public class Man : MonoBehaviour, IPUpdate
{
    public EnemyCar Car = null;
    public GameObject Graphics = null;
    public AudioSource Death = null;
    public Collider PhysicCollider = null;

    protected void OnEnable()
    {
        Car.OnInit += CarOnOnInit;
        Car.OnDeath += CarOnOnDeath;
        DefaultPUpdate.AddDynamicPUpdate(this);
    }

    protected void OnDisable()
    {
        DefaultPUpdate.RemoveDynamicPUpdate(this);
        Car.OnInit -= CarOnOnInit;
        Car.OnDeath -= CarOnOnDeath;
        Death.Stop();
    }

    void CarOnOnInit()
    {
        Graphics.SetActive(true);
        PhysicCollider.enabled = true;
    }

    void CarOnOnDeath()
    {
        Graphics.SetActive(false);
        PhysicCollider.enabled = false;
        Death.Play();
    }

    protected void OnTriggerEnter(Collider collider)
    {
        var mask = GameLayers.EnemyCarsLayer.Mask | GameLayers.CarsLayer.Mask | GameLayers.UndestructableLayer.Mask;
        // Shift binds tighter than &, so this tests the collider's layer bit against the combined
        // mask.
        if ((1 << collider.gameObject.layer & mask) != 0)
        {
            Car.AddDamage(1000, false);
        }
    }

    public void PUpdate()
    {
        var offset = CarScript.Instance.transform.position;
        offset -= transform.position;
        offset.y = 0;
        Graphics.transform.rotation = Quaternion.LookRotation(offset, Vector3.up);
    }
}

/*
 * Tells a player or enemy car that it has entered the pool when an accepted collision or trigger
 * contact begins, and that it has left when one ends. Contacts are first filtered by
 * InteractionMask. The object's layer then decides which car type is looked up, and objects on
 * other layers, or with no car found, are ignored.
 */
using UnityEngine;

public class IcePool : InteractiveObject
{
    protected override void Interact(GameObject go)
    {
        // The base call registers for restore only once, but the enter notice below goes out on
        // every accepted contact.
        base.Interact(go);
        InteractWithCar(go);
    }

    protected virtual void OnCollisionExit(Collision collision)
    {
        if (EvaluateGo(collision.collider.gameObject))
        {
            EndInteractWithCar(collision.collider.gameObject);
        }
    }
    protected virtual void OnTriggerExit(Collider collider)
    {
        if (EvaluateGo(collider.gameObject))
        {
            EndInteractWithCar(collider.gameObject);
        }
    }

    protected void InteractWithCar(GameObject go)
    {
        if (go.layer == GameLayers.CarsLayer.Value)
        {
            CarScript car;
            if (CarScript.GetCar(go, out car))
            {
                car.EnterIcePool(this);
            }
        }
        else if (go.layer == GameLayers.EnemyCarsLayer.Value)
        {
            EnemyCar car;
            if (EnemyCar.GetCar(go, out car))
            {
                car.EnterIcePool(this);
            }
        }
    }

    protected void EndInteractWithCar(GameObject go)
    {
        if (go.layer == GameLayers.CarsLayer.Value)
        {
            CarScript car;
            if (CarScript.GetCar(go, out car))
            {
                car.ExitIcePool(this);
            }
        }
        else if (go.layer == GameLayers.EnemyCarsLayer.Value)
        {
            EnemyCar car;
            if (EnemyCar.GetCar(go, out car))
            {
                car.ExitIcePool(this);
            }
        }
    }
}

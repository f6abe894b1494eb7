using UnityEngine;

/// <summary>
/// A trigger area that knows whether the player's car is inside it.
/// </summary>
public class AreaTrigger : MonoBehaviour
{
    public bool AreaTriggered { get; private set; }

    protected void OnDisable()
    {
        AreaTriggered = false;
    }

    protected void OnTriggerEnter(Collider collider)
    {
        CarScript car;
        if (CarScript.GetCar(collider.gameObject, out car))
        {
            AreaTriggered = true;
        }
    }

    protected void OnTriggerExit(Collider collider)
    {
        CarScript car;
        if (CarScript.GetCar(collider.gameObject, out car))
        {
            AreaTriggered = false;
        }
    }
}

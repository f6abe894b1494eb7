/*
 * Wraps the player car around the play area. When the car crosses a border marker, it is moved to
 * the opposite side, Offset inside it, and its height shifts by the height difference between the
 * two markers. Enemy cars are handed the old position minus the new one. Nothing happens while no
 * car instance exists.
 */
using UnityEngine;

public class SceneBorders : MonoBehaviour, IPUpdate
{
    public Transform Left;
    public Transform Right;
    public Transform Forward;
    public Transform Back;
    public float Offset = 10;

    protected void OnEnable()
    {
        DefaultPUpdate.AddConstantPUpdate(this);
    }

    protected void OnDisable()
    {
        DefaultPUpdate.RemoveConstantPUpdate(this);
    }

    public void PUpdate()
    {
        var car = CarScript.Instance;
        if (car == null) { return; }

        var carPosition = car.transform.position;
        var appliedOffset = false;

        if (carPosition.z > Forward.position.z)
        {
            appliedOffset = true;
            // With Forward at z 100, Back at z -100 and Offset 10, a car at z 101 lands at z -90.
            carPosition.z = Back.position.z + Offset;
            carPosition.y += Back.position.y - Forward.position.y;
        }
        else if (carPosition.z < Back.position.z)
        {
            appliedOffset = true;
            carPosition.z = Forward.position.z - Offset;
            carPosition.y += Forward.position.y - Back.position.y;
        }
        // The x axis is checked separately from z, so a corner crossing wraps both axes in one
        // call.
        if (carPosition.x > Right.position.x)
        {
            appliedOffset = true;
            carPosition.x = Left.position.x + Offset;
            carPosition.y += Left.position.y - Right.position.y;
        }
        else if (carPosition.x < Left.position.x)
        {
            appliedOffset = true;
            carPosition.x = Right.position.x - Offset;
            carPosition.y += Right.position.y - Left.position.y;
        }

        if (appliedOffset)
        {
            EnemyCar.MoveAllCars(car.transform.position - carPosition);
            car.transform.position = carPosition;
        }
    }
}

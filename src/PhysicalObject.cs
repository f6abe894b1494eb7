/*
 * The object keeps the pose recorded at Start until an accepted contact makes its rigidbody
 * non-kinematic. Restore puts it back at that world position and rotation and makes it kinematic
 * again.
 */
using UnityEngine;

public class PhysicalObject : InteractiveObject
{
    public Rigidbody Rigidbody;

    private Vector3 startPosition;
    private Quaternion startRotation;

    protected void Start()
    {
        startPosition = transform.position;
        startRotation = transform.rotation;
    }

    protected override void Interact(GameObject go)
    {
        base.Interact(go);
        Rigidbody.isKinematic = false;
    }

    public override void Restore()
    {
        base.Restore();
        transform.position = startPosition;
        transform.rotation = startRotation;
        Rigidbody.isKinematic = true;
    }
}

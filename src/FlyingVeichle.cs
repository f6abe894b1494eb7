/*
 * Flies a rigidbody after the player car, using a NavMesh agent to path toward points picked near
 * the car. Each frame, PUpdate picks a new destination when its timer runs out or the car strays
 * beyond TargetArea from it, then tilts the graphics. Each physics step, PFixedUpdate pushes the
 * body toward the agent's desired velocity. Both run only while the component is enabled, and the
 * car's rigidbody is fetched the first time it is needed.
 */
using UnityEngine;

public class FlyingVeichle : MonoBehaviour, IPFixedUpdate, IPUpdate
{
    public UnityEngine.AI.NavMeshAgent Agent;
    public float Force = 10f;
    public float GetNewTargetTime = 3;
    public float TargetArea = 10;
    public float RotationSpeed = 30;
    [Range(0, 90)]
    public float MaxRotation = 45;
    public Rigidbody Rigidbody;
    public GameObject Graphics;

    private Rigidbody target;
    private float timer;

    protected void OnEnable()
    {
        DefaultPUpdate.AddDynamicPUpdate(this);
        DefaultPUpdate.AddDynamicPFixedUpdate(this);
    }

    protected void OnDisable()
    {
        DefaultPUpdate.RemoveDynamicPUpdate(this);
        DefaultPUpdate.RemoveDynamicPFixedUpdate(this);
    }

    public void PFixedUpdate()
    {
        UpdatePhysics();
    }

    private void GetTarget()
    {
        var carScript = CarScript.Instance;
        if (carScript != null) { target = carScript.GetComponent<Rigidbody>(); }
    }

    public void PUpdate()
    {
        timer -= Time.deltaTime;
        if (timer <= 0)
        {
            timer = GetNewTargetTime;
            GetNewTargetPosition();
        }
        else if (target != null)
        {
            // An early pick may still keep the old destination, because GetNewTargetPosition
            // ignores changes of 5 units or less.
            if ((target.position - Agent.destination).magnitude > TargetArea) { GetNewTargetPosition(); }
        }

        UpdateGraphics();
    }

    private void UpdatePhysics()
    {
        if (target == null) { return; }
        var desiredVelocity = Agent.desiredVelocity;
        var m = (transform.position - Agent.destination).magnitude;
        // Lerp clamps its factor to 0..1, so at the destination the body matches the car's
        // velocity, from 5 units out it follows the agent alone, and at 2.5 units it takes half of
        // each.
        desiredVelocity = Vector3.Lerp(target.velocity, desiredVelocity, m / 5);

        //Fix unstable agent
        Agent.transform.localPosition = Agent.transform.localPosition.y * Vector3.up;

        desiredVelocity.y = 0;
        // A zero vector stays zero here, because its normalized form is zero.
        if (desiredVelocity.magnitude < 5) { desiredVelocity = desiredVelocity.normalized * 5; }
        var velocity = Rigidbody.velocity;
        velocity.y = 0;
        var requiredAccel = desiredVelocity - velocity;
        // This is the force that would close the whole horizontal velocity gap in one physics
        // step: mass 1, a gap of 2 and a 0.02 step give 100, which the next line caps at Force.
        var requiredForce = Rigidbody.mass * requiredAccel / Time.fixedDeltaTime;
        var finalForce = Mathf.Min(requiredForce.magnitude, Force) * requiredForce.normalized;
        Rigidbody.AddForce(finalForce);
    }

    protected void UpdateGraphics()
    {
        var velocity = Rigidbody.velocity;
        velocity.y = 0;
        var direction = velocity.normalized;
        if (velocity.magnitude < 5)
        {
            direction = transform.forward;
            direction.y = 0;
            direction.Normalize();
        }

        var rotationDir = Quaternion.LookRotation(direction, Vector3.up);
        var rotationDown = Quaternion.LookRotation(Vector3.down, direction);
        // At the agent's full speed the graphics turn MaxRotation/90 of the way from level to
        // nose-down, which is about 45 degrees of pitch for MaxRotation 45.
        var lerpTime = MaxRotation * velocity.magnitude / (90 * Agent.speed);
        var targetRot = Quaternion.Lerp(rotationDir, rotationDown, lerpTime);
        Graphics.transform.rotation = Quaternion.RotateTowards(Graphics.transform.rotation, targetRot, RotationSpeed * Time.deltaTime);
    }

    protected Vector3 GetDirFromAngle(float maxAngle, Vector3 currentDir, Vector3 targetDir)
    {
        var p1 = new Vector2(targetDir.x, targetDir.z);
        var targetDirAngle = Mathf.Atan2(p1.y, p1.x);
        var p2 = new Vector2(currentDir.x, currentDir.z);
        var currentDirAngle = Mathf.Atan2(p2.y, p2.x);
        // C#'s % keeps the sign of the dividend, so this can fall below -π: a target at -3.0 rad
        // and a current heading at 3.0 rad give -6.0, which the next line lifts to 0.283.
        var angle = (targetDirAngle - currentDirAngle + Mathf.PI) % (2 * Mathf.PI) - Mathf.PI;
        var newAngle = (angle < -Mathf.PI) ? angle + (2 * Mathf.PI) : angle;
        var maxAngleRad = maxAngle * Mathf.Deg2Rad;
        if (Mathf.Abs(newAngle) > maxAngleRad)
        {
            newAngle = currentDirAngle + (maxAngleRad * Mathf.Sign(newAngle));
            p1 = new Vector2(Mathf.Cos(newAngle), Mathf.Sin(newAngle)) * p1.magnitude;
            targetDir = new Vector3(p1.x, targetDir.y, p1.y);
        }
        return targetDir;
    }

    private void GetNewTargetPosition()
    {
        if (target == null) { GetTarget(); }
        if (target == null) { return; }
        var dist = Random.Range(5, TargetArea);
        Vector3 dir;
        if (target.velocity.magnitude > 5)
        {
            dir = target.velocity.normalized;
        }
        else
        {
            dir = target.transform.forward;
        }
        var rotation = Quaternion.AngleAxis(Random.Range(-45f, 45f), Vector3.up);
        var desiredDestination = target.position + rotation * dir * dist;
        if ((desiredDestination - Agent.destination).magnitude > 5) { Agent.SetDestination(desiredDestination); }
    }
}

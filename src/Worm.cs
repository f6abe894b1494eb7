/*
 * An enemy that follows the player's car using a NavMesh agent and erupts beneath it from time to
 * time. A state machine runs it: Wait until the player has enough stars and an area trigger is
 * active, then Following, which steers its rigidbody, then timed PreparingAttack, BeginAttacking
 * and Attacking states, then back to Following. SetStatus is the single place that resets the
 * collider, graphics, deadly trigger and particles and then turns on what the new state needs. The
 * per-state methods run from PFixedUpdate and only count down and decide transitions. It re-raises
 * DeadlyTrigger's car-destroyed events through its own static CarDestroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class Worm : MonoBehaviour, IPUpdate, IPFixedUpdate
{
    public delegate void EnemyCarDestroyedHandler(EnemyManager.Enemy car);

    enum Status
    {
        Following,
        PreparingAttack,
        BeginAttacking,
        Attacking,
        Wait
    }

    /// <summary>
    /// Compared with GameManager.playerStars in Wait. Below this value the worm stays idle.
    /// </summary>
    public int StairsRequiredToSpawn = 3;
    public float AreaParticlesDuration = 1;

    public NavMeshAgent Agent;

    public List<AreaTrigger> AreaTriggers = new List<AreaTrigger>();

    public float RendererLowerPosition = -5;
    public float RendererHigherPosition = 5;

    public AudioSource TrailClip;
    public AudioSource AttackClip;

    public float AttackArea = 5;
    public float AttackMinSpeed = 5;
    public float AttackMinDistance = 20;

    public float Force = 10;
    public float GetNewTargetTime = 3;

    public float TargetArea = 10;

    public float PrepareAttackTime = 1;
    public float AttackTime = 1;
    public float EndAttackTime = 4f;
    public float ReloadAttackTime = 5;

    /// <summary>
    /// Countdown for the current state, set by SetStatus. In Following it is the cooldown before an
    /// attack may begin.
    /// </summary>
    private float statusTimer;

    public DeadlyTrigger DeadlyTrigger;

    public Rigidbody Rigidbody;
    public CapsuleCollider Collider;

    public Animator Graphics;

    public ParticleSystem TrailParticles;
    public ParticleSystem AreaParticles;

    public static event Action KaijuAttack;
    public static event EnemyCarDestroyedHandler CarDestroyed;

    private Rigidbody target;
    private Status status;
    /// <summary>
    /// Countdown in PUpdate between forced destination refreshes while following.
    /// </summary>
    private float timer;

    protected void OnEnable()
    {
        SetStatus(Status.Wait);
        // Subscribed only while enabled, so a level reload sends an active worm back to Wait.
        ReloadScreen.OnLevelReload += ReloadScreenOnOnLevelReload;
        DefaultPUpdate.AddDynamicPUpdate(this);
        DefaultPUpdate.AddDynamicPFixedUpdate(this);

        DeadlyTrigger.EnemyCarDestroyed += OnEnemyCarDestroyed;
    }

    protected void OnDisable()
    {
        ReloadScreen.OnLevelReload -= ReloadScreenOnOnLevelReload;
        DefaultPUpdate.RemoveDynamicPUpdate(this);
        DefaultPUpdate.RemoveDynamicPFixedUpdate(this);

        DeadlyTrigger.EnemyCarDestroyed -= OnEnemyCarDestroyed;
    }

    private void OnEnemyCarDestroyed(EnemyManager.Enemy car)
    {
        if(CarDestroyed != null)
        {
            CarDestroyed(car);
        }
    }

    private void ReloadScreenOnOnLevelReload()
    {
        SetStatus(Status.Wait);
    }

    public void PFixedUpdate()
    {
        UpdatePhysics();
    }

    private void GetTarget()
    {
        CarScript carScript = CarScript.Instance;
        if (carScript != null)
        {
            target = carScript.GetComponent<Rigidbody>();
        }
    }

    public void PUpdate()
    {
        if (status == Status.Following)
        {
            // Every GetNewTargetTime seconds the destination is refreshed no matter what. Between
            // those refreshes it changes only when the car is more than TargetArea away from the
            // current destination, which is 10 units by default.
            timer -= Time.deltaTime;
            if (timer <= 0)
            {
                timer = GetNewTargetTime;
                Agent.SetDestination(target.position);
            }
            else if (target != null)
            {
                if ((target.position - Agent.destination).magnitude > TargetArea)
                {
                    Agent.SetDestination(target.position);
                }
            }
        }

        if (ScreenManager.Instance.currentScreen.screenType == GameScreens.Result)
        {
            TrailClip.mute = true;
            AttackClip.mute = true;
        }
        else
        {
            TrailClip.mute = false;
            AttackClip.mute = false;
        }
    }

    private void UpdatePhysics()
    {
        // The player's car may not exist yet. Until it does, the worm does nothing in physics
        // steps.
        if (target == null)
        {
            GetTarget();
        }
        if (target == null)
        {
            return;
        }
        switch (status)
        {
            case Status.Following:
                FollowTarget();
                break;
            case Status.PreparingAttack:
                PrepareAttack();
                break;
            case Status.BeginAttacking:
                Attack();
                break;
            case Status.Attacking:
                EndAttack();
                break;
            case Status.Wait:
                Wait();
                // Wait returns early, which skips the agent reset and trail placement below.
                return;
        }

        // Keeps only the agent's local height and zeroes its x and z offset, so the agent stays
        // directly under the worm.
        Agent.transform.localPosition = Agent.transform.localPosition.y * Vector3.up;

        RaycastHit hitInfo;
        int layerMask = GameLayers.TerrainLayer.Mask | GameLayers.TerrainWalkLayer.Mask;
        // Casts down up to 40 units from 6 units above the worm against the terrain layers, so the
        // trail sits on the ground. With no hit, the trail stays at the worm's position.
        if (Physics.Raycast(transform.position + Vector3.up * 6, Vector3.down, out hitInfo, 40, layerMask))
        {
            Vector3 newPos = transform.position;
            newPos.y = hitInfo.point.y;
            TrailParticles.transform.position = newPos;
        }
        else
        {
            TrailParticles.transform.position = transform.position;
        }
    }

    private void Wait()
    {
        if (GameManager.Instance.playerStars < StairsRequiredToSpawn)
        {
            return;
        }

        // For each triggered area, if the car is more than 120 units away the worm tries to
        // teleport ahead of it; otherwise it starts following. A failed teleport leaves it in Wait
        // for the next step.
        for (int i = 0; i < AreaTriggers.Count; i++)
        {
            if(AreaTriggers[i].AreaTriggered)
            {
                if ((transform.position - CarScript.Instance.transform.position).magnitude > 120)
                {
                    TryTeleport();
                }
                else
                {
                    SetStatus(Status.Following);
                }
            }
        }
    }

    protected void FollowTarget()
    {
        if (statusTimer > 0)
        {
            statusTimer -= Time.fixedDeltaTime;
        }

        bool carAreaTriggered = false;
        for (int i = 0; i < AreaTriggers.Count; i++)
        {
            if (AreaTriggers[i].AreaTriggered)
            {
                carAreaTriggered = true;
                break;
            }
        }

        // Following stops when no area trigger is active or when the car is more than 200 units
        // away.
        if (!carAreaTriggered || (transform.position - CarScript.Instance.transform.position).magnitude > 200)
        {
            SetStatus(Status.Wait);
            return;
        }

        Vector3 desiredVelocity = Agent.desiredVelocity;
        float distToDestination = (transform.position - Agent.destination).magnitude;
        // Blends from the car's velocity to the agent's desired velocity based on distance to the
        // destination. At 3 units or less it matches the car, at 9 or more it follows the agent
        // fully, and at 6 units slowifier is 0.5.
        float slowifier = (distToDestination - 3) / 6;
        slowifier = Mathf.Clamp01(slowifier);
        desiredVelocity = Vector3.Lerp(target.velocity, desiredVelocity, slowifier);
        desiredVelocity.y = 0;

        // A speed floor of 5 keeps the worm moving. A zero vector stays zero because its
        // normalized form is zero.
        if (desiredVelocity.magnitude < 5f)
        {
            desiredVelocity = desiredVelocity.normalized * 5f;
        }

        Vector3 localVel = Rigidbody.velocity;
        localVel.y = 0;
        Vector3 deltaVelocity = desiredVelocity - localVel;
        // The force needed to reach the desired horizontal velocity in one step, capped to Force
        // in magnitude. For example, mass 10, a change of 2 and a step of 0.02 give 1000, which
        // the default Force cuts down to 10.
        Vector3 locForce = Rigidbody.mass * deltaVelocity / Time.fixedDeltaTime;
        Vector3 force = Mathf.Min(locForce.magnitude, Force) * locForce.normalized;
        Rigidbody.AddForce(force, ForceMode.Force);

        // An attack begins only after the cooldown ends, and only when the car is slower than
        // AttackMinSpeed and closer than AttackMinDistance.
        if (statusTimer <= 0)
        {
            if (target.velocity.magnitude < AttackMinSpeed)
            {
                if ((transform.position - target.position).magnitude < AttackMinDistance)
                {
                    SetStatus(Status.PreparingAttack);
                }
            }
        }
    }

    protected void PrepareAttack()
    {
        statusTimer -= Time.fixedDeltaTime;
        // Fades the trail sound from 1 to 0 over the preparation time.
        TrailClip.volume = statusTimer / PrepareAttackTime;
        if (statusTimer <= 0)
        {
            SetStatus(Status.BeginAttacking);
        }
    }

    protected void Attack()
    {
        statusTimer -= Time.fixedDeltaTime;
        if (statusTimer <= 0)
        {
            // Raised once, as the worm switches into Attacking.
            if(KaijuAttack != null)
            {
                KaijuAttack();
            }
            SetStatus(Status.Attacking);
        }
    }

    protected void EndAttack()
    {
        statusTimer -= Time.fixedDeltaTime;

        // Rise-and-fall curve. statusTimer/EndAttackTime goes from 1 to 0, and the sine is 0 at
        // both ends. Multiplied by 3 and clamped, the value reaches 1 once the sine passes 1/3, so
        // the graphics rise quickly, stay at RendererHigherPosition for most of the attack and
        // sink near the end.
        float value = Mathf.Clamp01(Mathf.Sin((statusTimer / EndAttackTime) * Mathf.PI) * 3);
        Graphics.transform.localPosition = Vector3.up * Mathf.Lerp(RendererLowerPosition, RendererHigherPosition, value);

        if (statusTimer <= 0)
        {
            SetStatus(Status.Following);
        }
    }

    private void SetStatus(Status newStatus)
    {
        // Resets everything to a hidden, non-solid state first. Each case below turns on only what
        // its state needs.
        Rigidbody.isKinematic = true;
        Collider.isTrigger = true;
        Graphics.gameObject.SetActive(false);
        DeadlyTrigger.TriggerEnabled = false;
        ShowParticleSystem(AreaParticles, false);
        ShowParticleSystem(TrailParticles, false);

        status = newStatus;

        switch (status)
        {
            case Status.Following:
                AttackClip.Stop();
                TrailClip.Play();
                TrailClip.volume = 1f;
                // Following always starts with a ReloadAttackTime cooldown before the next attack
                // check.
                statusTimer = ReloadAttackTime;
                Rigidbody.isKinematic = false;
                Collider.isTrigger = false;
                ShowParticleSystem(TrailParticles, true);
                break;
            case Status.PreparingAttack:
                statusTimer = PrepareAttackTime;
                break;
            case Status.BeginAttacking:
                CameraScript.Instance.CameraShake(1, 0, 2, 0);
                statusTimer = AttackTime;
                // Moves the worm to the car's position at this moment, where the area particles
                // then mark the coming eruption.
                transform.position = target.position;
                ShowParticleSystem(AreaParticles, true);
                AreaParticles.Play();
                break;
            case Status.Attacking:
                TrailClip.Stop();
                AttackClip.Play();
                statusTimer = EndAttackTime;
                Graphics.transform.localPosition = Vector3.up * RendererLowerPosition;
                Graphics.gameObject.SetActive(true);
                DeadlyTrigger.TriggerEnabled = true;
                ShowParticleSystem(AreaParticles, true);
                break;
            case Status.Wait:
                TrailClip.Stop();
                AttackClip.Stop();
                break;
        }
    }

    public void ShowParticleSystem(ParticleSystem ps, bool show)
    {
        if (ps != null)
        {
            if (show)
            {
                var emission = ps.emission;
                emission.enabled = true;
            }
            else
            {
                var emission = ps.emission;
                emission.enabled = false;
            }
        }
    }

    protected bool TryTeleport()
    {
        Transform carTransform = CarScript.Instance.transform;
        // Aims 92 units ahead along the car's forward direction. EnemyManager supplies a walkable
        // point and rotation for that position.
        Vector3 position = carTransform.position + carTransform.forward * 92;
        Vector3 spawnpoint;
        Quaternion rot;
        if (EnemyManager.Instance.WalkablePointToSpawn(position, carTransform, out spawnpoint, out rot))
        {
            // The spawn point is rejected if anything on the undestructable layer lies within 20
            // units. In that case the method returns false and the worm stays where it is.
            bool isThreatened = Physics.CheckSphere(spawnpoint, 20, GameLayers.UndestructableLayer.Mask);

            if (!isThreatened)
            {
                transform.position = spawnpoint;
                return true;
            }
        }

        return false;
    }
}

/*
 * Every EmitTime seconds, starts its particles for ParticlesPlayTime, plays its clip and stuns
 * each enemy car found in its trigger, optionally turning it as well. The car list is cleared at
 * each physics step and refilled by OnTriggerStay, which runs after FixedUpdate, so it holds the
 * cars of the latest step.
 */
using UnityEngine;
using System.Collections.Generic;

public class StunnerGear : Gear
{
    public float EmitTime = 5f;
    public float StunTime = 1f;
    public float MaxSpeedMultiplier = 0.5f;
    public bool RandomDirection = false;
    public bool Slip = false;
    public AudioClip AudioClip;
    public ParticleSystem Particles;
    public float ParticlesPlayTime = 1f;

    private readonly List<EnemyCar> collidingCars = new List<EnemyCar>(10);
    private float timer = 0;
    private float particlesTimer = 0;

    protected void Update()
    {
        timer += Time.deltaTime;
        if (timer > EmitTime)
        {
            // Subtracting keeps the overshoot: with EmitTime 5 and the timer at 5.02, the next
            // count starts at 0.02.
            timer -= EmitTime;
            EmitEffect();
        }

        // The countdown runs only after an emission sets it, so the particles switch off once per
        // emission.
        if (particlesTimer > 0 && Particles != null)
        {
            particlesTimer -= Time.deltaTime;
            if (particlesTimer <= 0)
            {
                var em = Particles.emission;
                em.enabled = false;
            }
        }
    }

    protected void FixedUpdate()
    {
        collidingCars.Clear();
    }

    private void EmitEffect()
    {
        if (Particles != null)
        {
            var em = Particles.emission;
            em.enabled = true;
            particlesTimer = ParticlesPlayTime;
        }
        if (AudioClip != null) { AudioManager.Instance.PlaySFX(AudioClip); }
        foreach (var car in collidingCars)
        {
            car.StunFor(StunTime, 0.5f);
            if (RandomDirection) { car.ChangeDir(StunTime, Slip); }
        }
    }

    protected void OnTriggerStay(Collider collider)
    {
        EnemyCar car;
        if (collider.gameObject.layer == GameLayers.EnemyCarsLayer.Value && EnemyCar.GetCar(collider.gameObject, out car))
        {
            collidingCars.Add(car);
        }
    }
}

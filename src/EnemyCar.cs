/*
 * Runs one enemy vehicle from revival to destruction: damage and health-based smoke, death effects
 * and score, engine sound, acid and ice pools, stuns, freezes and teleport requests. OnEnable puts
 * the instance in a static GameObject-keyed registry and in DefaultPUpdate's dynamic list, so
 * PUpdate runs each frame; OnDisable removes both and marks the car dead. Start resolves the
 * particle systems and engine clip, then calls Init to revive the car. Damage goes from AddDamage
 * through SetDamage, which recomputes health and calls Explode once CarDamage reaches
 * CarMaxDamage. IsDead is shared by the timers, coroutines and Explode, so death effects and score
 * are applied once per life.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

/// <summary>
/// Per-frame logic lives in PUpdate, which is driven from DefaultPUpdate only while this component
/// is enabled.
/// </summary>
public class EnemyCar : MonoBehaviour, IPUpdate
{
    /// <summary>
    /// Optional gear objects: Init activates them and Explode hides them, and either may be left
    /// unassigned.
    /// </summary>
    public GameObject _enemyGear;
    public GameObject _secondEnemyGear;
    /// <summary>
    /// Counts overlapping acid pools, so leaving one of two overlapping pools keeps the car inside.
    /// </summary>
    private int acidPoolsCounter;
    [HideInInspector]
    public float acidPoolTimer;
    [HideInInspector]
    public float actualSpeed;
    [AssignAutomatically]
    public CarAIControl CarAIControl;
    [AssignAutomatically]
    public CarController CarController;
    private Material carDefaultMaterial;
    [HideInInspector]
    public EnemyManager.Enemy carId;
    /// <summary>
    /// Points added to GameManager.playerScore in Explode, indexed by the integer value of carId.
    /// </summary>
    private static int[] CarScore = {55, 105, 90, 105, 110, 160, 55, 320, 0, 5, 0, 10, 10};
    /// <summary>
    /// When true, hits on the default or undestructable layer deal impact damage.
    /// </summary>
    public bool DamageWithWall;
    /// <summary>
    /// Copied into CarMaxDamage by Init, so a changed value takes effect on the next revival.
    /// </summary>
    public int CarResistance;
    /// <summary>
    /// Speed written along transform.forward by CarThrust.
    /// </summary>
    public int CarStartThrust;
    [AssignAutomatically]
    public Collider Collider;
    /// <summary>
    /// When true, CarStart, CarStop, StopForSeconds, the stay collision and the PUpdate release all
    /// leave Rigidbody.constraints untouched.
    /// </summary>
    public bool DisableConstraintChanges;
    /// <summary>
    /// Maps a collider's GameObject to its script without GetComponent; Dictionary.Add throws on a
    /// repeated key, so enabling must alternate with disabling.
    /// </summary>
    private static readonly Dictionary<GameObject, EnemyCar> activeCars = new Dictionary<GameObject, EnemyCar>(16);
    private AudioSource engineSound;
    /// <summary>
    /// Fraction of resistance left, 1 when undamaged and 0 or below at death.
    /// </summary>
    private float health;
    private int icePoolsCounter;
    private bool insideAcidPool;
    /// <summary>
    /// When true, SetDamage returns at once, so no damage, death or damage events occur.
    /// </summary>
    public bool Invulnerabile;
    public bool IsDead;
    /// <summary>
    /// Engine pitch at standstill and at full speed, set per carId in Start.
    /// </summary>
    private float maxPitch;
    private float minPitch;
    [HideInInspector]
    public float oldAngularDrag;
    /// <summary>
    /// Wheel particles built by SetLevelEffect for the current scene; destroyed and replaced when
    /// the scene changes.
    /// </summary>
    private ParticleSystem particles;
    /// <summary>
    /// Lets collisions with non-player, non-wall layers and gear drops damage this car.
    /// </summary>
    public bool FriendlyFire = true;
    /// <summary>
    /// Scene the wheel particles were last built for; starting at Main means no particles are built
    /// while Main is loaded.
    /// </summary>
    protected GameManager.GameScene loadedEffectScene = GameManager.GameScene.Main;
    //the minimum time that has to pass between two teleport requests
    public float MinTeleportRequestTime = 5.0f;
    /// <summary>
    /// Distance from the player beyond which PUpdate requests a teleport; compared squared.
    /// </summary>
    public float TeleportDistance = 120.0f;
    /// <summary>
    /// Enables the distance and height checks in PUpdate, which run even while the car is dead.
    /// </summary>
    public bool TeleportCar = true;
    public bool UseParticles = true;

    [AssignAutomatically(AssignAutomatically.SearchIn.Children, "CarMesh")]
    public Renderer Renderer;
    /// <summary>
    /// Time the wheels have been disabled while the AI is active; beyond 1.5 seconds the car is
    /// destroyed.
    /// </summary>
    private float reverseCarTimer;
    [AssignAutomatically]
    public Rigidbody Rigidbody;
    /// <summary>
    /// Time since revival, capped just above one second; crash sounds play only after it passes one
    /// second.
    /// </summary>
    private float soundCounter;
    /// <summary>
    /// Accumulates frozen time so PUpdate can release constraints after one second.
    /// </summary>
    private float stopForSecondsTimer;

    //timer that counts to the next teleport request
    //cannot request next teleport till it doesn't reaches 0.0f
    protected float teleportTimer;
    /// <summary>
    /// Remaining stun time; reaching zero restores a speed multiplier of 1.
    /// </summary>
    private float stunnedTimer;
    /// <summary>
    /// Smoke systems attached in Start and toggled by health thresholds and death.
    /// </summary>
    protected ParticleSystem whiteSmokeParticle;
    protected ParticleSystem blackSmokeParticle;
    protected ParticleSystem deathSmokeParticle;

    /// <summary>
    /// Absolute accumulated damage, written only by SetDamage.
    /// </summary>
    public int CarDamage
    {
        get;
        private set;
    }

    /// <summary>
    /// Damage at which the car dies, set from CarResistance by Init.
    /// </summary>
    public int CarMaxDamage
    {
        get;
        protected set;
    }

    /// <summary>
    /// Raised once per life, on the damage call that kills the car.
    /// </summary>
    public event Action OnDeath;

    public event Action OnInit;

    /// <summary>
    /// Receives the change in damage, which is negative if SetDamage lowers CarDamage.
    /// </summary>
    public event OnCarDamagedHandler OnCarDamaged;

    public delegate void OnCarDamagedHandler(bool friendlyFire, int damage);

    public delegate void CarDestroyedHandler(EnemyManager.Enemy car);

    /// <summary>
    /// Static, so a single subscription hears about every enemy's destruction.
    /// </summary>
    public static event CarDestroyedHandler CarDestroyed;

    public delegate void CarApproachHandler(EnemyManager.Enemy car, float sqrDistance);

    /// <summary>
    /// Raised every frame for each live car with its squared distance to the player.
    /// </summary>
    public static event CarApproachHandler EnemyTypeApproached;

    /// <summary>
    /// Caches the material so Init can restore it after Explode swaps in the exploded one; the car
    /// stays dead until Init runs.
    /// </summary>
    protected void Awake()
    {
        carDefaultMaterial = Renderer.sharedMaterial;
        IsDead = true;
    }

    public void PUpdate()
    {
        if (!IsDead)
        {
            // Stun counts down only while alive; the multiplier is restored on the frame it
            // reaches zero.
            if (stunnedTimer > 0.0f)
            {
                stunnedTimer -= Time.deltaTime;
                if (stunnedTimer <= 0.0f)
                {
                    CarController.MaxSpeedMultiplier = 1.0f;
                }
            }

            // A frozen car (from CarStop or a stay collision) is released after it has accumulated
            // more than one second of frozen time; the accumulator restarts on release.
            if (!DisableConstraintChanges)
            {
                if (Rigidbody.constraints != RigidbodyConstraints.None)
                {
                    stopForSecondsTimer += Time.deltaTime;
                    if (stopForSecondsTimer > 1.0f)
                    {
                        Rigidbody.constraints = RigidbodyConstraints.None;
                        stopForSecondsTimer = 0.0f;
                    }
                }
            }

            // Stops counting just past one second, which is enough to unlock crash sounds.
            if (soundCounter <= 1.0f)
            {
                soundCounter += Time.deltaTime;
            }

            //RPM------------------------------------------------
            actualSpeed = Rigidbody.velocity.magnitude;
            // Lerp clamps speed/36 to 0..1, so with a 0.2 to 0.6 range a speed of 18 gives pitch
            // 0.4 and 36 or more gives 0.6.
            if (engineSound)
            {
                engineSound.pitch = Mathf.Lerp(minPitch, maxPitch, actualSpeed / 36.0f);
            }
            //reverseening timer--------------------------------
            if (!CarController.WheelsEnabled && CarAIControl.enabled)
            {
                // Grows only while the wheels are disabled and the AI is enabled; any other frame
                // resets it.
                reverseCarTimer += Time.deltaTime;
            }
            else
            {
                reverseCarTimer = 0.0f;
            }
            if (reverseCarTimer > 1.5f)
            {
                // Adds 999 on every frame the timer stays above 1.5 seconds; OnDeath still fires
                // only once.
                AddDamage(999, true);
            }

            if (insideAcidPool)
            {
                // Deals periodic damage while at least one acid pool contains the car.
                AcidPool();
            }

            if (EnemyTypeApproached != null)
            {
                // Listeners receive the squared distance to the player.
                EnemyTypeApproached(carId, (transform.position - CarScript.Instance.transform.position).sqrMagnitude);
            }
        }
        else
        {
            // Clears timers while dead so a revived car starts with fresh sound and wheel timers.
            soundCounter = 0.0f;
            reverseCarTimer = 0.0f;
        }

        // Runs whether alive or dead, so wrecks left far away or out of bounds also get
        // teleported.
        if (TeleportCar)
        {
            //decrement teleport timer
            if (teleportTimer > 0.0f)
            {
                teleportTimer -= Time.deltaTime;
            }

            //check player distance
            Vector3 enemyPosition = transform.position;
            float sqrCarDistance = (enemyPosition - CarScript.Instance.transform.position).sqrMagnitude;
            // With the default 120 the threshold is 14400, which avoids a square root.
            float sqrTeleportDist = TeleportDistance * TeleportDistance;
            if (sqrCarDistance > sqrTeleportDist)
            {
                RequestTeleport();
            }

            //check height limits
            if (enemyPosition.y < -10.0F || enemyPosition.y > 30.0F)
            {
                // Outside the -10..30 height band the request is forced, bypassing the cooldown,
                // so it repeats every frame until the car is moved.
                RequestTeleport(true);
            }
        }
    }

    /// <summary>
    /// Finds the script for an enabled car's GameObject; returns false for anything not registered.
    /// </summary>
    public static bool GetCar(GameObject go, out EnemyCar script)
    {
        return activeCars.TryGetValue(go, out script);
    }

    /// <summary>
    /// Shifts every registered car by the negative of offset.
    /// </summary>
    public static void MoveAllCars(Vector3 offset)
    {
        foreach (KeyValuePair<GameObject, EnemyCar> pair in activeCars)
        {
            pair.Value.transform.position -= offset;
        }
    }

    /// <summary>
    /// Registers the car for lookups and per-frame updates, and rebuilds wheel particles if the
    /// scene changed.
    /// </summary>
    protected void OnEnable()
    {
        activeCars.Add(gameObject, this);
        DefaultPUpdate.AddDynamicPUpdate(this);
        SetLevelEffect();

        // Null on the first enable because Start, which fetches the AudioSource, runs after
        // OnEnable.
        if (engineSound != null)
        {
            engineSound.Play();
        }
    }

    /// <summary>
    /// Start runs only once per component, so after a re-enable the car stays inert until Init is
    /// called again.
    /// </summary>
    protected void OnDisable()
    {
        activeCars.Remove(gameObject);
        DefaultPUpdate.RemoveDynamicPUpdate(this);
        IsDead = true;
        if (engineSound != null)
        {
            engineSound.Stop();
        }
    }

    /// <summary>
    /// Resolves per-car effects and sound, then revives the car via Init.
    /// </summary>
    protected void Start()
    {
        whiteSmokeParticle = Singleton<ParticleManager>.Instance.SmokeParticles(ParticleManager.Type.CarWhiteSmoke,
            gameObject);
        blackSmokeParticle = Singleton<ParticleManager>.Instance.SmokeParticles(ParticleManager.Type.CarBlackSmoke,
            gameObject);
        deathSmokeParticle = Singleton<ParticleManager>.Instance.SmokeParticles(ParticleManager.Type.CarDeathSmoke,
            gameObject);
        engineSound = GetComponent<AudioSource>();

        // Ids not listed keep whatever clip the AudioSource already has.
        switch (carId)
        {
            case EnemyManager.Enemy.DeathBuggy:
            case EnemyManager.Enemy.FireWall:
            case EnemyManager.Enemy.DeathBuggyAlt:
            case EnemyManager.Enemy.CommonA:
            case EnemyManager.Enemy.CommonB:
                // Index into GameManager.engineSound, paired with a pitch range for this group of
                // cars.
                engineSound.clip = Singleton<GameManager>.Instance.engineSound[3];
                minPitch = 0.2f;
                maxPitch = 0.6f;
                break;
            case EnemyManager.Enemy.BossFoot:
            case EnemyManager.Enemy.GiftCar:
                engineSound.clip = Singleton<GameManager>.Instance.engineSound[14];
                minPitch = 0.2f;
                maxPitch = 0.7f;
                break;
            case EnemyManager.Enemy.SoundBarrier:
                engineSound.clip = Singleton<GameManager>.Instance.engineSound[5];
                minPitch = 0.4f;
                maxPitch = 0.9f;
                break;
            case EnemyManager.Enemy.PeaceBringer:
                engineSound.clip = Singleton<GameManager>.Instance.engineSound[10];
                minPitch = 0.3f;
                maxPitch = 0.7f;
                break;
            case EnemyManager.Enemy.Leviathan:
                engineSound.clip = Singleton<GameManager>.Instance.engineSound[19];
                minPitch = 0.3f;
                maxPitch = 0.7f;
                break;
        }
        engineSound.volume = 0.1f;
        engineSound.maxDistance = 500.0f;
        engineSound.loop = true;
        engineSound.Play();
        Init();
    }

    /// <summary>
    /// Revives the car, and is safe to call again after death; CarMaxDamage is set before
    /// SetDamage(0) so health works out to (R-0)/R = 1.
    /// </summary>
    public void Init()
    {
        CarAIControl.SetTarget(Singleton<EnemyManager>.Instance.GetRandomSocket());
        IsDead = false;
        CarMaxDamage = CarResistance;
        SetDamage(0, true);
        // Set directly as well, because SetDamage only recomputes health during play.
        health = 1.0f;
        reverseCarTimer = 0.0f;

        // Hides both smoke trails and clears the death smoke left from the previous life.
        ShowParticleSystem(whiteSmokeParticle, false);
        ShowParticleSystem(blackSmokeParticle, false);
        PlayParticleSystem(deathSmokeParticle, false);

        if (_enemyGear)
            _enemyGear.SetActive(true);

        if (_secondEnemyGear)
            _secondEnemyGear.SetActive(true);
        Renderer.sharedMaterial = carDefaultMaterial;
        insideAcidPool = false;
        // Pool counters restart at zero so pools entered before death do not carry over.
        icePoolsCounter = 0;
        acidPoolsCounter = 0;
        CarController.SetGrip(true);
        CarAIControl.confused = false;
        CarAIControl.randomMovement = false;
        // Unfreezes a car that was stopped when it died.
        CarStart();
        if (OnInit != null)
        {
            OnInit();
        }
    }

    /// <summary>
    /// Removes all constraints, unless constraint changes are disabled.
    /// </summary>
    public void CarStart()
    {
        if (!DisableConstraintChanges)
        {
            Rigidbody.constraints = RigidbodyConstraints.None;
        }
    }

    /// <summary>
    /// Freezes X/Z position and Z rotation; PUpdate lifts the freeze after more than one second.
    /// </summary>
    public void CarStop()
    {
        if (!DisableConstraintChanges)
        {
            Rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ |
                                    RigidbodyConstraints.FreezeRotationZ;
        }
    }

    /// <summary>
    /// Takes absolute damage; e.g. with max 200, damage 120 gives health 0.4 and white smoke, 160
    /// gives 0.2 and black smoke instead, and 200 kills the car.
    /// </summary>
    public void SetDamage(int damage, bool friendlyFire)
    {
        if (Invulnerabile)
        {
            return;
        }

        // The delta is computed before overwriting, so listeners get the change and not the total.
        int damageDiff = damage - CarDamage;
        CarDamage = damage;

        // Outside the During state damage is recorded, but health, smoke, death and events are
        // skipped.
        if (GameManager.gameStatus == GameManager.GameStatus.During)
        {
            // Dividing by CarMaxDamage/1.0f makes the division floating point instead of integer.
            health = (CarMaxDamage - CarDamage) / (CarMaxDamage / 1.0f);
            if (health < 0.5f)
            {
                ShowParticleSystem(whiteSmokeParticle, true);
            }
            if (health < 0.25f)
            {
                ShowParticleSystem(whiteSmokeParticle, false);
                ShowParticleSystem(blackSmokeParticle, true);
            }
            // OnDeath fires once, on the damage call that kills the car.
            if (CarDamage >= CarMaxDamage)
            {
                ShowParticleSystem(blackSmokeParticle, false);
                CarStop();
                // Read before Explode, which sets IsDead, so OnDeath can tell a kill from extra
                // damage on a wreck.
                bool wasDead = IsDead;
                Explode();

                if (OnDeath != null && !wasDead)
                {
                    OnDeath();
                }
            }
            if (OnCarDamaged != null)
            {
                OnCarDamaged(friendlyFire, damageDiff);
            }
        }
    }

    /// <summary>
    /// Relative form of SetDamage; friendlyFire defaults to false.
    /// </summary>
    public void AddDamage(int damage, bool friendlyFire = false)
    {
        SetDamage(CarDamage + damage, friendlyFire);
    }

    /// <summary>
    /// Toggles only emission, so particles already emitted fade out naturally.
    /// </summary>
    public void ShowParticleSystem(ParticleSystem ps, bool show)
    {
        if (ps != null)
        {
            if (show)
            {
                ParticleSystem.EmissionModule emission = ps.emission;
                emission.enabled = true;
            }
            else
            {
                ParticleSystem.EmissionModule emission = ps.emission;
                emission.enabled = false;
            }
        }
    }

    /// <summary>
    /// Stopping also clears live particles, unlike ShowParticleSystem.
    /// </summary>
    public void PlayParticleSystem(ParticleSystem ps, bool play)
    {
        if (ps != null)
        {
            if (play)
            {
                ps.Play();
            }
            else
            {
                ps.Clear();
                ps.Stop();
            }
        }
    }

    /// <summary>
    /// Acts only while alive and sets IsDead at the end, so repeat calls do nothing; CarDestroyed
    /// listeners still see IsDead false.
    /// </summary>
    public void Explode()
    {
        if (!IsDead)
        {
            CarController.SetGrip(true);
            // Gargantua deals area damage; Man uses its own particle with no sound or death smoke.
            if (carId == EnemyManager.Enemy.Gargantua)
            {
                GargantuaExplosion();
            }
            else if (carId == EnemyManager.Enemy.Man)
            {
                Singleton<ParticleManager>.Instance.
                    NewParticle(ParticleManager.Type.HomoExplosion, transform.position);
            }
            else
            {
                Singleton<ParticleManager>.Instance.NewParticle(
                    ParticleManager.Type.CarExplosion, transform.position, gameObject);
                Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Explosion, 0.75f, transform.position);
            }
            Renderer.sharedMaterial = Singleton<GameManager>.Instance.explodedMaterial;

            if (carId != EnemyManager.Enemy.Man)
            {
                PlayParticleSystem(deathSmokeParticle, true);
            }

            if (_enemyGear)
                _enemyGear.SetActive(false);

            if (_secondEnemyGear)
                _secondEnemyGear.SetActive(false);

            // An id beyond CarScore's length throws IndexOutOfRangeException here.
            int carIndex = (int)carId;
            Singleton<GameManager>.Instance.playerScore += CarScore[carIndex];
            if (CarDestroyed != null)
            {
                CarDestroyed(carId);
            }
            Singleton<UnlockableManager>.Instance.EnemyDestructionTrigger((int)carId);
            IsDead = true;
        }
    }

    /// <summary>
    /// A later call overwrites both the time and the multiplier; the countdown runs only while
    /// alive.
    /// </summary>
    public void StunFor(float time, float maxSpeedMultiplier = 0.5f)
    {
        CarController.MaxSpeedMultiplier = maxSpeedMultiplier;
        stunnedTimer = time;
    }

    /// <summary>
    /// Ignored on a dead car; the freeze ends after the given seconds or earlier through PUpdate's
    /// one-second release.
    /// </summary>
    public void StopFor(float seconds)
    {
        if (!IsDead)
        {
            StartCoroutine(StopForSeconds(seconds));
        }
    }

    /// <summary>
    /// The IsDead check happens when the delay ends, not when this is called.
    /// </summary>
    public void StopForDelayed(float seconds, float delay)
    {
        Utils.CallDelayCoroutine(() =>
        {
            if (!IsDead)
            {
                StartCoroutine(StopForSeconds(seconds));
            }
        }, delay);
    }

    /// <summary>
    /// Slip adds random movement and two seconds of zero angular drag; confusion lasts the given
    /// seconds either way.
    /// </summary>
    public void ChangeDir(float seconds, bool slip)
    {
        if (!IsDead)
        {
            if (slip)
            {
                CarAIControl.randomMovement = true;
                StartCoroutine(ReduceAdherence(2.0f));
            }
            else
            {
                CarAIControl.randomMovement = false;
            }
            StartCoroutine(ChangeDirection(seconds));
        }
    }

    /// <summary>
    /// Freezes only X/Z position; with seconds above one, PUpdate's accumulator releases the car
    /// first.
    /// </summary>
    public IEnumerator StopForSeconds(float seconds)
    {
        if (!IsDead && !DisableConstraintChanges)
        {
            Rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
        }
        yield return new WaitForSeconds(seconds);
        if (!IsDead && !DisableConstraintChanges)
        {
            Rigidbody.constraints = RigidbodyConstraints.None;
        }
    }

    /// <summary>
    /// With overlapping calls, the first to finish clears confused for all of them.
    /// </summary>
    public IEnumerator ChangeDirection(float seconds)
    {
        CarAIControl.confused = true;
        yield return new WaitForSeconds(seconds);
        CarAIControl.confused = false;
    }

    public IEnumerator ReduceAdherence(float seconds)
    {
        // The saved drag is stored on the instance; an overlapping call keeps the drag saved by the
        // earlier one instead of the zero it set.
        if (Rigidbody.angularDrag != 0.0f)
        {
            oldAngularDrag = Rigidbody.angularDrag;
        }
        Rigidbody.angularDrag = 0.0f;
        yield return new WaitForSeconds(seconds);
        Rigidbody.angularDrag = oldAngularDrag;
    }

    /// <summary>
    /// Gargantua takes 80 extra damage from the player or, with FriendlyFire, from enemies, flagged
    /// as friendly fire only for enemies.
    /// </summary>
    protected void OnCollisionEnter(Collision collision)
    {
        int layer = collision.collider.gameObject.layer;
        if (carId == EnemyManager.Enemy.Gargantua)
        {
            if (layer == GameLayers.CarsLayer.Value || (FriendlyFire && layer == GameLayers.EnemyCarsLayer.Value))
            {
                AddDamage(80, layer == GameLayers.EnemyCarsLayer.Value);
            }

            if (GameManager.gameStatus == GameManager.GameStatus.Finish)
                Explode();
        }

        // Terrain layers are excluded, so ground contact deals no damage and plays no sound.
        if ((GameManager.gameStatus == GameManager.GameStatus.During)
            && (layer != GameLayers.TerrainRampLayer.Value)
            && (layer != GameLayers.TerrainLayer.Value)
            && (layer != GameLayers.TerrainWalkLayer.Value))
        {
            float mass;
            var attachedRigidbody = collision.collider.attachedRigidbody;
            if (attachedRigidbody)
            {
                // Mass is scaled per thousand, so a 1500 kg body gives 1.5; a collider without a
                // Rigidbody counts as 1.
                mass = attachedRigidbody.mass / 1000;
            }
            else
            {
                mass = 1;
            }
            if (layer == GameLayers.CarsLayer.Value)
            {
                // E.g. relative speed 20, carBaseDamage 10, mass 1.5 and multiplier 1 give
                // round(45) = 45 damage.
                AddDamage(Mathf.RoundToInt((collision.relativeVelocity.magnitude + CarScript.Instance.carBaseDamage) *
                                           mass * GameParams.impactMultiplier), false);
                // A slow player pins the car in place until PUpdate releases it.
                if (CarScript.Instance.actualSpeed < 10.0f)
                {
                    CarStop();
                }
            }
            else if (layer == GameLayers.DefaultLayer.Value || layer == GameLayers.UndestructableLayer.Value)
            {
                if (DamageWithWall)
                {
                    AddDamage(Mathf.RoundToInt(collision.relativeVelocity.magnitude * mass * GameParams.impactMultiplier),
                        true);
                }
            }
            else
            {
                // Any other non-terrain layer, such as other enemies, hurts only with
                // FriendlyFire.
                if (FriendlyFire)
                {
                    AddDamage(Mathf.RoundToInt(collision.relativeVelocity.magnitude * mass * GameParams.impactMultiplier),
                        true);
                }
            }

            // Above a relative speed of 35 a quieter big-crash sound plays instead of the normal
            // crash.
            if (soundCounter > 1.0f)
            {
                if (collision.relativeVelocity.magnitude > 35.0f)
                {
                    Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.BigCrash, 0.25f, transform.position);
                }
                else
                {
                    Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Crash, 0.5f, transform.position);
                }
            }
        }
    }

    /// <summary>
    /// Re-freezes on every physics step of contact with a slow player, so the one-second release
    /// keeps being undone while contact lasts.
    /// </summary>
    protected void OnCollisionStay(Collision collision)
    {
        int layer = collision.collider.gameObject.layer;
        if (!IsDead && layer == GameLayers.CarsLayer.Value && CarScript.Instance.actualSpeed < 10.0f)
        {
            if (!DisableConstraintChanges)
            {
                Rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
            }
        }
    }

    #region AI

    /// <summary>
    /// Impulse with a radius of 10 and no upward modifier, centred on the explosive.
    /// </summary>
    public void ExplosiveTriggered(Explosive explosive)
    {
        AddDamage(GameParams.barrelDamage, false);
        Rigidbody.AddExplosionForce(GameParams.barrelForce, explosive.transform.position, 10.0f, 0.0f, ForceMode.Impulse);
    }

    #endregion

    #region POWERUPS

    /// <summary>
    /// Every entry is counted, but the smoke appears only on the first.
    /// </summary>
    public void EnterInAcidPool(AcidPool acidPool)
    {
        acidPoolsCounter++;
        if (!insideAcidPool)
        {
            Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.DamageWhiteSmoke, transform.position,
                gameObject);
            insideAcidPool = true;
        }
    }

    /// <summary>
    /// Clamped at zero so extra exits never leave the counter negative.
    /// </summary>
    public void ExitAcidPool(AcidPool acidPool)
    {
        acidPoolsCounter--;
        if (acidPoolsCounter <= 0)
        {
            acidPoolsCounter = 0;
            insideAcidPool = false;
        }
    }

    /// <summary>
    /// Pushes each collider within 15 units with a 50000 impulse away from the centre; a car with
    /// several colliders is hit once per collider.
    /// </summary>
    private void GargantuaExplosion()
    {
        Collider[] hitColliders = Physics.OverlapSphere(transform.position, 15.0f);
        Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.CarBigExplosion, transform.position);
        Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.GargantuaExplosion, 0.2f, transform.position, true);
        for (int i = 0; i < hitColliders.Length; i++)
        {
            GameObject go = hitColliders[i].gameObject;
            int layer = go.layer;

            EnemyCar enemyCarScript;

            if ((layer == GameLayers.EnemyCarsLayer.Value) && (go != gameObject))
            {

                if (GetCar(go, out enemyCarScript))
                {
                    // Other Gargantuas are pushed but not damaged.
                    if (enemyCarScript.carId != EnemyManager.Enemy.Gargantua)
                    {
                        enemyCarScript.AddDamage(20, true);
                    }
                    Vector3 carForceDir = go.transform.position - transform.position;
                    Vector3 forceOfCar = carForceDir.normalized * 50000.0f;
                    enemyCarScript.Rigidbody.AddForce(forceOfCar, ForceMode.Impulse);
                }
            }
            else if (layer == GameLayers.CarsLayer.Value)
            {
                CarScript player;
                if (CarScript.GetCar(go, out player))
                {
                    // Player damage goes to GameManager.carDamage, not through a script method.
                    Singleton<GameManager>.Instance.carDamage += 20;
                    Vector3 carForceDir = go.transform.position - transform.position;
                    Vector3 forceOfCar = carForceDir.normalized * 50000.0f;
                    player.Rigidbody.AddForce(forceOfCar, ForceMode.Impulse);
                }
            }
        }
    }

    /// <summary>
    /// When the timer passes one second it deals damage and resets to zero, dropping any excess
    /// time.
    /// </summary>
    private void AcidPool()
    {
        acidPoolTimer += Time.deltaTime;
        if (acidPoolTimer > 1.0f)
        {
            AddDamage(GameParams.acidPoolDamage, true);
            acidPoolTimer = 0.0f;
        }
    }

    /// <summary>
    /// Replaces the current velocity instead of adding to it.
    /// </summary>
    public void CarThrust()
    {
        Rigidbody.velocity = transform.forward * CarStartThrust;
    }
    #endregion

    #region Teleport

    //check car status and create new teleport request
    //cannot request teleport till the timer doesn't reach 0.0f

    public void RequestTeleport(bool forceTeleport = false)
    {
        // A request starts a MinTeleportRequestTime cooldown; forced requests ignore the cooldown
        // but still restart it.
        if ((teleportTimer <= 0.0f) || forceTeleport)
        {
            teleportTimer = MinTeleportRequestTime;
            // A far car requests at most once per cooldown, while a car out of the height band
            // requests every frame.
            Singleton<EnemyManager>.Instance.RequestTeleport(this);
        }
    }
    #endregion

    /// <summary>
    /// Grip is removed only on the first overlapping ice pool.
    /// </summary>
    public void EnterIcePool(IcePool icePool)
    {
        if (icePoolsCounter == 0)
        {
            CarController.SetGrip(false);
        }

        icePoolsCounter++;
    }

    /// <summary>
    /// Grip returns once the last pool is left; the counter is clamped at zero.
    /// </summary>
    public void ExitIcePool(IcePool icePool)
    {
        icePoolsCounter--;
        if (icePoolsCounter <= 0)
        {
            icePoolsCounter = 0;
            CarController.SetGrip(true);
        }
    }

    /// <summary>
    /// Rebuilds only when the loaded scene differs from the one last used; Winter and Clean use
    /// snow, every other scene sand.
    /// </summary>
    private void SetLevelEffect()
    {
        //change particles when level is changed
        if (GameManager.LoadedGameScene != loadedEffectScene)
        {
            loadedEffectScene = GameManager.LoadedGameScene;
            //remove previous particles
            if (particles != null)
            {
                Destroy(particles.gameObject);
            }

            //assign new particles
            if (UseParticles)
            {
                ParticleManager.Type effectType;
                switch (loadedEffectScene)
                {
                    case GameManager.GameScene.Desert:
                        effectType = ParticleManager.Type.CarSand;
                        break;
                    case GameManager.GameScene.Winter:
                        effectType = ParticleManager.Type.CarSnow;
                        break;
                    case GameManager.GameScene.Clean:
                        effectType = ParticleManager.Type.CarSnow;
                        break;
                    default:
                        effectType = ParticleManager.Type.CarSand;
                        break;
                }
                particles = Singleton<ParticleManager>.Instance.WheelParticles(effectType, gameObject);
            }
            // Every wheel with WheelEffects gets the current particles and the shared trail
            // prefab.
            if (CarController.m_WheelColliders != null)
            {
                for (int i = 0; i < CarController.m_WheelColliders.Length; i++)
                {
                    WheelCollider wheelCollider = CarController.m_WheelColliders[i];
                    if (wheelCollider != null)
                    {
                        WheelEffects wheelEffects = wheelCollider.GetComponent<WheelEffects>();
                        if (wheelEffects != null)
                        {
                            wheelEffects.skidParticles = particles;
                            wheelEffects.SkidTrailPrefab = Singleton<ParticleManager>.Instance.pCarTrails.transform;
                        }
                    }
                }
            }
        }
    }
}

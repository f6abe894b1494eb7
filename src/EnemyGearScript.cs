/*
 * Runs an enemy-mounted weapon as a three-state loop that PUpdate advances each frame while the
 * game is in progress. The distance to the player car decides the state: out of range the gear
 * stays in Search, and in range it cycles between Cooling, which waits out the cooldown, and
 * Firing, which delivers the weapon's effect. Hitscan weapons cast a fan of rays once per second
 * and add damage to GameManager. The RPG launcher spawns a projectile object, and mines spawn a
 * copy of the particle object. The timers are shared across states, so a reset in one state
 * changes how the next one behaves.
 */
using UnityEngine;

public class EnemyGearScript : MonoBehaviour, IPUpdate
{
    public SubCategory subCategory;
    public GearDamageType gearDamageType;
    public GearRate gearRate;

    public int damage;
    public int distance;
    public float cooldown;

    /// <summary>
    /// Effective range, used both for the state switch and for the raycast length; Start sets it to
    /// twice distance, so distance 20 gives 40.
    /// </summary>
    private float _distance;

    public int fireRadius;
    public int fireBullets;

    public bool penetrate;
    public float persistence;

    public AudioSource sound;

    public GameObject particle;
    public GameObject secondParticle;

    public GameObject target;
    public Transform targetTransform;
    
    private GameObject[] targets;
    private Transform[] targetsTransform;


    private GameObject car;
    private Transform carSocketPos;

    private Transform _gearSocketPos;

    private Vector3 sideSocketL;
    private Vector3 sideSocketR;

    private float _distanceFromCar;

    /// <summary>
    /// Current state; it starts at Search, the enum's first value, and changes only inside PUpdate.
    /// </summary>
    private FireSequence fireSequence;

	private GearMoveTowardsPlayer gmtp;

    /// <summary>
    /// Seconds a Firing phase lasts before the gear returns to Cooling, set in Start from gearRate;
    /// NA, Permanent and Continuous leave it at 0, so for those Firing ends after a single frame.
    /// </summary>
    private float _gearRate;

    /// <summary>
    /// Time spent in the current Firing phase, compared against _gearRate.
    /// </summary>
    private float fireRateTimer;
    /// <summary>
    /// Limits volleys to one per second of Firing; Cooling presets it to 0.99, so the first volley
    /// comes on the first Firing frame whose deltaTime exceeds 0.01 s.
    /// </summary>
    private float shotRateTimer;
    /// <summary>
    /// Counts toward cooldown and also grows during Search, so a gear that waited out of range can
    /// fire as soon as it comes back into range.
    /// </summary>
    private float cooldownTimer;

    private float shotPos;
    private Vector3 castFrom;
    private Vector3 raycastDir;
    private Quaternion spreadAngle;
    private RaycastHit[] hits;
    private RaycastHit hit;
    private Vector3 _dir;

    /// <summary>
    /// Set on the first Flamethrower Firing frame so its sound and effect start only once per
    /// phase; Cooling clears it.
    /// </summary>
    private bool shotOnce;

    private float laserFade = 0.4f;

    /// <summary>
    /// Raises shot and projectile origins 0.75 units above the gear's pivot.
    /// </summary>
    private Vector3 adjustment = new Vector3(0, 0.75f, 0);

    private float enemyCarMass;
    private EnemyCar _targetEnemyScript;
    private GameObject mine;

    public enum GearDamageType
    {
        NA,
        Contact,
        PerSecond,
        Hit,
        HitArea,
        HitContactArea,
        Electrical
    }

    public enum GearRate
    {
        NA,
        Permanent,
        SingleShot,
        Continuous,
        OneSec,
        ThreeSecs,
        FiveSecs
    }

    public enum SubCategory
    {
        NA,
        SMG,
        RPGLauncher,
        Flamethrower,
        Shotgun,
        Mines
    }

    public enum FireSequence
    {
        Search,
        Firing,
        Cooling,
    }

    protected void OnEnable()
    {
        DefaultPUpdate.AddDynamicPUpdate(this);
    }

    protected void OnDisable()
    {
        DefaultPUpdate.RemoveDynamicPUpdate(this);
    }

    protected void Start()
    {
        _distance = distance * 2;

        // Maps gearRate to the Firing duration in seconds; values with no case here keep _gearRate
        // at 0.
        switch (gearRate)
        {
            case GearRate.SingleShot: _gearRate = 0.5f; break;
            case GearRate.OneSec: _gearRate = 1f; break;
            case GearRate.ThreeSecs: _gearRate = 3f; break;
            case GearRate.FiveSecs: _gearRate = 5f; break;
        }

        // The target is the player car singleton; PUpdate takes it again if the reference becomes
        // null.
        target = CarScript.Instance.gameObject;

        switch (subCategory)
        {
            // Effect-based weapons start with their effect hidden until their first Firing phase.
            case SubCategory.Flamethrower: HideParticle(); break;
            case SubCategory.SMG: HideParticle(); break;
            case SubCategory.Shotgun: HideParticle(); break;
        }
    }

    public void PUpdate()
    {
        // Outside active play both effects are hidden and no timer advances, so the state resumes
        // unchanged when play continues.
        if (GameManager.gameStatus != GameManager.GameStatus.During)
        {
            HideParticle();
            HideSecondParticle();
            return;
        }

        if (!target)
        {
            target = CarScript.Instance.gameObject;
        }

        // With no player object, _distanceFromCar keeps its last value and the state logic below
        // uses that value.
        if (target)
        {
            _distanceFromCar = (transform.position - target.transform.position).magnitude;
        }

        // Coming into range moves Search to Cooling rather than to Firing, so every attack first
        // passes the cooldown check; going out of range drops either active state back to Search.
        if (_distanceFromCar < _distance)
        {
            if (fireSequence == FireSequence.Search) { fireSequence = FireSequence.Cooling; }
        }
        else if (fireSequence == FireSequence.Firing || fireSequence == FireSequence.Cooling)
        {
            fireSequence = FireSequence.Search;
        }

        switch (fireSequence)
        {
            case FireSequence.Search:
                cooldownTimer += Time.deltaTime;
                HideSecondParticle();
                switch (subCategory)
                {
                    case SubCategory.RPGLauncher: break;
                    // The flamethrower's volley timer is zeroed while the gear is out of range.
                    case SubCategory.Flamethrower: shotRateTimer = 0; break;
                    case SubCategory.SMG: HideParticle(); break;
                    default: HideParticle(); break;
                }
                break;

            case FireSequence.Firing:

                HideSecondParticle();

                // Mines drop one object and switch to Cooling, but the rest of this case still
                // runs in the same frame, including the timers and the effect switch below.
                if (subCategory == SubCategory.Mines)
                {
                    DropGear();

                    cooldownTimer = 0;
                    fireSequence = FireSequence.Cooling;
                }

                fireRateTimer += Time.deltaTime;
                shotRateTimer += Time.deltaTime;


                // The RPG launcher is left out of the volley because its shot is made in the
                // switch further down.
                if (shotRateTimer > 1f)
                {
                    if (target && subCategory != SubCategory.RPGLauncher)
                    {
                        switch (subCategory)
                        {
                            case SubCategory.SMG: SfxManager.Instance.PlaySFXAt(SfxManager.Type.SMG, 0.5f, transform.position, true, true); break;
                            case SubCategory.Shotgun: SfxManager.Instance.PlaySFXAt(SfxManager.Type.Shotgun, 0.1f, transform.position, true, true); break;
                        }

                        for (int j = 0; j < fireBullets; j++)
                        {
                            // Spreads fireBullets rays across fireRadius degrees in integer steps;
                            // fireRadius 30 and 3 bullets give angles -15, -5 and 5. With
                            // fireBullets 0 the loop body never runs, so the division is never
                            // reached.
                            shotPos = -fireRadius / 2 + j * (fireRadius / fireBullets);

                            castFrom = transform.position + adjustment;
                            // The aim direction is measured from the pivot, while the ray itself
                            // starts 0.75 units higher.
                            raycastDir = target.transform.position - transform.position;

                            spreadAngle = Quaternion.AngleAxis(shotPos, Vector3.up);
                            _dir = spreadAngle * raycastDir;

                            // The ray reaches as far as the weapon's range; the hit is counted only
                            // when it strikes a collider tagged Player.
                            if (Physics.Raycast(castFrom, _dir, out hit, _distance))
                            {
                                GameObject newTarget;
                                if (hit.collider.gameObject.CompareTag("Player"))
                                {
                                    Singleton<GameManager>.Instance.carDamage += damage;
                                    newTarget = hit.collider.gameObject;
                                }
                                else
                                {
                                    newTarget = null;
                                }

                                // An impact effect is spawned at every hit point and is passed the
                                // player object when the player was hit, or null otherwise.
                                switch (subCategory)
                                {
                                    case SubCategory.Flamethrower: Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.DamageFlamethrower, hit.point, newTarget, true); break;
                                    default: Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.DamageExplosion, hit.point, newTarget, true); break;
                                }
                            }
                        }
                    }

                    shotRateTimer = 0;
                }

                // Once the phase has lasted longer than _gearRate, the gear returns to Cooling
                // with both timers reset; ThreeSecs therefore allows about three volleys per
                // phase.
                if (fireRateTimer > _gearRate)
                {
                    cooldownTimer = 0;
                    shotRateTimer = 0;

                    fireSequence = FireSequence.Cooling;
                }

                switch (subCategory)
                {
                    // One projectile is spawned each time Firing is entered, and the gear leaves
                    // for Cooling on the same frame.
                    case SubCategory.RPGLauncher:
                        GameObject newParticle = Instantiate(particle, transform.position + adjustment, Quaternion.identity);

                        // Aims the projectile horizontally at the player, at the launch height.
                        newParticle.transform.LookAt(new Vector3(target.transform.position.x, transform.position.y + adjustment.y, target.transform.position.z));

                        newParticle.SetActive(true);

                        // gmtp is used without a null check, so the spawned object must already
                        // have an entry in GMTPRef at this point.
                        GearMoveTowardsPlayer.GMTPRef.TryGetValue(newParticle, out gmtp);
                        gmtp.damage = damage;
                        gmtp.TargetLayer = GameLayers.CarsLayer.Value;

                        SfxManager.Instance.PlaySFXAt(SfxManager.Type.RPG, 0.3f, transform.position, false, true);

                        cooldownTimer = 0;
                        shotRateTimer = 0;

                        fireSequence = FireSequence.Cooling;

                        break;

                    case SubCategory.Flamethrower:

                        if (!shotOnce)
                        {
                            SfxManager.Instance.PlaySFXAt(SfxManager.Type.Flamethrower, 0.8f, transform.position, false, true);

                            // Hiding the effect before showing it restarts one that was still
                            // active.
                            if (particle.activeSelf) { HideParticle(); }
                            ShowParticle();

                            // Counted once per flamethrower phase because of the shotOnce guard.
                            Singleton<UnlockableManager>.Instance.flametHit += 1;
                            shotOnce = true;
                        }

                        if (target != null)
                        {
                            // Keeps the gear turned toward the player for the whole phase.
                            transform.LookAt(target.transform.position);
                        }

                        break;

                    default:
                        ShowParticle();

                        if (target != null)
                        {
                            transform.LookAt(target.transform.position);
                        }

                        break;
                }

                break;

            case FireSequence.Cooling:

                cooldownTimer += Time.deltaTime;

                // When the cooldown is over, the Firing timers are reset for a new phase.
                if (cooldownTimer > cooldown)
                {
                    fireRateTimer = 0;
                    shotRateTimer = .99f;

                    fireSequence = FireSequence.Firing;
                }

                // The second effect shows during the last second of the cooldown; with a cooldown
                // under 1 s it shows from the first Cooling frame.
                if (cooldownTimer > (cooldown - 1))
                {
                    ShowSecondParticle();
                }

                switch (subCategory)
                {
                    case SubCategory.RPGLauncher: break;
                    case SubCategory.Flamethrower: break;
                    case SubCategory.SMG: HideParticle(); break;
                    default: HideParticle(); break;
                }

                shotOnce = false;

                break;
        }
    }

    /// <summary>
    /// Activates the main effect if it is inactive and, for SMGs, unmutes the sound, so the SMG
    /// sound follows the effect's visibility.
    /// </summary>
    private void ShowParticle()
    {
        if (particle)
        {
            if (!particle.activeSelf)
            {
                particle.SetActive(true);
            }
            if (subCategory == SubCategory.SMG)
            {
                sound.mute = false;
            }
        }
    }

    /// <summary>
    /// Mirror of ShowParticle: deactivates the effect and mutes the SMG sound.
    /// </summary>
    private void HideParticle()
    {
        if (particle)
        {
            if (particle.activeSelf)
            {
                particle.SetActive(false);
            }

            if (subCategory == SubCategory.SMG)
            {
                sound.mute = true;
            }
        }
    }

    private void ShowSecondParticle()
    {
        if (secondParticle)
        {
            if (!secondParticle.activeSelf)
            {
                secondParticle.SetActive(true);
            }
        }
    }

    private void HideSecondParticle()
    {
        if (secondParticle)
        {
            if (secondParticle.activeSelf)
            {
                secondParticle.SetActive(false);
            }
        }
    }

    void SetAlpha(Material material, float value)
    {
        Color color = material.color;
        color.a = value;
        material.color = color;
    }

    /// <summary>
    /// Spawns an active copy of particle at the gear's position, named EnemyMine; subcategories
    /// other than Mines do nothing here.
    /// </summary>
    void DropGear()
    {
        switch (subCategory)
        {
            case SubCategory.Mines:
                if (particle != null)
                {
                    mine = Instantiate(particle, transform.position, Quaternion.identity);

                    if (mine != null)
                    {
                        mine.name = "EnemyMine";
                        mine.SetActive(true);

                        // The mine sound is requested at the world origin, not at the gear's
                        // position.
                        SfxManager.Instance.PlaySFXAt(SfxManager.Type.Mines, 0.25f, Vector3.zero, true, false);
                    }
                }

                break;
        }
    }
}

/*
 * Mounts one piece of gear on the player's car and runs its behaviour each tick through PUpdate,
 * which this component gets by registering with DefaultPUpdate while enabled. On Start it parents
 * itself to a car socket chosen by gearSocketPos. Contact gear also adds its protection and damage
 * to CarScript. PUpdate then runs a Search, Cooling and Firing state machine per category: Fire
 * gear chases the closest enemy from EnemyManager and casts spread rays in one-second volleys,
 * Drop gear spawns copies of its particle object after each cooldown, and Nitro toggles
 * CarScript.nitroEnabled. EMP and nuclear blasts happen only through TriggerEmp and
 * TriggerNuclear, and ResetEmp rearms them. CarScript.Instance must exist before Start, and Awake
 * must cache the line renderers before PUpdate draws beams.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class GearScript : MonoBehaviour, IPUpdate
{
    /// <summary>
    /// Reused for every rocket; the GMTPRef lookup refills it for each newly spawned rocket before
    /// its damage, speed and layer are set.
    /// </summary>
    GearMoveTowardsPlayer gmtp;
    /// <summary>
    /// Each Awake overwrites this, so with several gear objects it points to whichever one woke
    /// last.
    /// </summary>
    public static GearScript Instance { get; private set; }

    /// <summary>
    /// Caches the line renderers from both particle objects when they are assigned. The laser draws
    /// with lineRenderer and the sniper rifle with secondLineRenderer, so either stays null when
    /// its particle is unassigned.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        if (this.particle != null)
            lineRenderer = particle.GetComponent<LineRenderer>();
        if (this.secondParticle != null)
            secondLineRenderer = secondParticle.GetComponent<LineRenderer>();
    }

    /// <summary>
    /// Chooses the branch taken in AttachSockets and PUpdate: Contact only attaches and adds stats,
    /// Fire runs targeting and raycasts, Drop spawns objects, and Trigger handles Nitro each tick.
    /// </summary>
    public enum Category
    {
        Contact,
        Drop,
        Fire,
        Trigger
    }

    /// <summary>
    /// Chooses per-weapon behaviour inside the category branches; values that no switch names, such
    /// as NA, fall to the default cases.
    /// </summary>
    public enum SubCategory
    {
        NA,
        Laser,
        RPGLauncher,
        SniperRifle,
        Flamethrower,
        Oil,
        Fallout,
        Smoke,
        Mines,
        Barrel,
        EMP,
        Nitro,
        SMG,
        Shotgun,
        Nuclear,
        Waterlauncher
    }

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
    /// <summary>
    /// Each value except NA maps in order to car.sockets[0] through car.sockets[5] in
    /// AttachSockets.
    /// </summary>
    public enum GearSocketPos
    {
        NA,
        Front,
        SideL,
        SideR,
        Rear,
        Center,
        Top
    }

    /// <summary>
    /// AttachSockets turns this into _gearRate, the length of a firing window in seconds:
    /// SingleShot 0.5, OneSec 1, ThreeSecs 3, FourSecs 4, FiveSecs 5, EightSecs 8. NA, Permanent
    /// and Continuous leave _gearRate at 0.
    /// </summary>
    public enum GearRate
    {
        NA,             //this is mine and others
        Permanent,      //permenant effect such as sideblades, frontsaw, flammenwerfer
        SingleShot,     //gargantua
        Continuous,     //lasergun
        OneSec,         //enemy leaves oil splat behind every second
        ThreeSecs,      //enemy/enemy car leaves smoke every 3 seconds
        FiveSecs,       //RPG
        FourSecs,       //Mauser
        EightSecs       //Gargantua
    }

    public Category category;
    public SubCategory subCategory;
    public GearDamageType gearDamageType;
    public GearRate gearRate;
    public GearSocketPos gearSocketPos;
    /// <summary>
    /// Added to CarScript.carBaseDamage for Contact gear, applied per ray hit for Fire gear, and
    /// handed to rockets and dropped objects.
    /// </summary>
    public int damage;
    public int protection; // how much protection
    /// <summary>
    /// Doubled into _distance in Start; that doubled value is both the engage range and the ray
    /// length.
    /// </summary>
    public int distance;    // how close to detect
    public float cooldown;  // cooldown time from fire rate EX: 1 sec, 3sec ..
    /// <summary>
    /// Worked value: distance 10 gives 20 world units of range.
    /// </summary>
    float _distance;
    /// <summary>
    /// Total spread in degrees shared by fireBullets rays. Integer division is used when the angles
    /// are computed.
    /// </summary>
    public int fireRadius;
    public int fireBullets;
    /// <summary>
    /// True makes each ray damage everything along it through RaycastAll; false stops at the first
    /// collider. It also changes where the sniper tracer ends.
    /// </summary>
    public bool penetrate;
    /// <summary>
    /// Passed unchanged to GearDrop or GearDropPhysics on each spawned object.
    /// </summary>
    public float persistence;
    /// <summary>
    /// Copied to each rocket; values above 1.6 also switch the launch sound.
    /// </summary>
    public float projectileSpeed; 
    public bool smokeDuringCooldown;
    public AudioSource sound;
    /// <summary>
    /// Serves as the visible muzzle or beam effect for Fire gear and as the template that RPG
    /// rockets and every Drop object are cloned from.
    /// </summary>
    public GameObject particle;
    /// <summary>
    /// The laser moves this to the car's RearSocket and shows it during the last second of cooling;
    /// the sniper's tracer line is drawn on it.
    /// </summary>
    public GameObject secondParticle;
    /// <summary>
    /// Enemy currently engaged; null sends Fire gear back to searching through FindClosestTarget.
    /// </summary>
    public GameObject target;
    /// <summary>
    /// Refreshed every tick while a target exists; rockets aim at it.
    /// </summary>
    public Vector3 lastTargetPos;
    public Transform targetTransform;

    GameObject[] targets;   //target list
    Transform[] targetsTransform;   //targetList for transform
    CarScript car; //use the instance of CarScript
    Transform carSocketPos; // attach to this socket
    /// <summary>
    /// Child 0 of this gear; only Contact gear sets it, and its local offset is used to centre the
    /// gear on the socket.
    /// </summary>
    Transform _gearSocketPos; // attach spot for the gear 
    Vector3 sideSocketL;
    Vector3 sideSocketR;
    /// <summary>
    /// Measured from this gear's own position, not the car's centre.
    /// </summary>
    float _distanceFromCar;

    /// <summary>
    /// Starts at Search, the first enum value.
    /// </summary>
    public FireSequence fireSequence;
    /// <summary>
    /// Length of the firing window in seconds for Fire gear. Left at 0, Firing lasts a single tick
    /// because fireRateTimer passes 0 on its first increment.
    /// </summary>
    float _gearRate; 
    /// <summary>
    /// Time spent in the current firing window; Nitro uses it as the boost timer.
    /// </summary>
    public float fireRateTimer = 0f;
    /// <summary>
    /// Paces volleys: a volley fires when it passes 1. Entering Cooling sets it to 0.99 so the
    /// first Firing tick after cooldown fires almost at once.
    /// </summary>
    public float shotRateTimer = 0f;
    /// <summary>
    /// Also grows while searching, and Search-to-Cooling does not reset it, so search time counts
    /// toward the first cooldown.
    /// </summary>
    public float cooldownTimer = 0f;
    float ricochetTimer;
    /// <summary>
    /// Duration in seconds of the DOTween alpha fades on the laser and sniper lines.
    /// </summary>
    float laserFade = 0.4f;
    Vector3 adjustment = new Vector3(0f, .75f, 0f);  // adjust the projectile to spawn right in front of car
    /// <summary>
    /// Rotated by the gear's rotation in DropGear, so barrels spawn 2 units outward from each side
    /// socket whichever way the car faces.
    /// </summary>
    Vector3 adjustmentL = new Vector3(-2f, 0f, 0f);  // adjust the projectile to spawn right in front of car
    Vector3 adjustmentR = new Vector3(2f, 0f, 0f);  // adjust the projectile to spawn right in front of car
    /// <summary>
    /// Lifts oil slicks 0.01 units so they sit just above the ground.
    /// </summary>
    Vector3 adjustmentOil = new Vector3(0f, 0.01f, 0f);
    float shotPos;
    Vector3 castFrom;    //cast ray from the gun's position
    Vector3 raycastDir;  //ray cast direction
    Quaternion spreadAngle;   //angle of spread for the shotgun or fire cone
    RaycastHit[] hits;
    RaycastHit hit;
    Vector3 _dir;
    /// <summary>
    /// Latch so one-time effects (sound, fade, particle restart) happen once per Firing phase;
    /// Cooling clears it every tick.
    /// </summary>
    bool shotOnce;
    bool playSfxOnce;
    bool playLaserSoundOnce;
    /// <summary>
    /// Stops the Nitro sound from repeating within one boost.
    /// </summary>
    bool playNitroSoundOnce;
    float enemyCarMass;
    Vector3 firePosition;
    /// <summary>
    /// End point of the laser and sniper lines. Set to the ray hit point on each volley, and while
    /// fadeTween is playing the tracking step leaves it alone so the fading beam stays on the hit.
    /// </summary>
    public Vector3 lastFireDestination;

    EnemyCar targetEnemyScript;
    bool empTriggered;
    bool nuclearTriggered;
    bool flamethrowerActive;
    bool waterLauncherActive;
    /// <summary>
    /// Most recent laser or sniper fade; its playing state decides whether lastFireDestination
    /// follows the target.
    /// </summary>
    Tween fadeTween;
    LineRenderer lineRenderer;
    LineRenderer secondLineRenderer;

    /// <summary>
    /// Search looks for an enemy in range, Cooling counts down cooldown, Firing runs the weapon
    /// until its window ends.
    /// </summary>
    public enum FireSequence
    {
        Search,
        Firing,
        Cooling
    }

    /// <summary>
    /// Runs after every Awake, so CarScript.Instance and the cached renderers are already set when
    /// the gear attaches.
    /// </summary>
    void Start()
    {
        _distance = distance * 2; // find distance
        AttachSockets();    // check which socket point to pick up

        // hides second particle on start
        if (subCategory == SubCategory.Laser)
        {
            // Laser's second particle stays hidden until Cooling shows it in the last second
            // before firing.
            HideSecondParticle();
        }

        // hide particle on start
        if (subCategory == SubCategory.Flamethrower)
        {
            // Stream effects start hidden; Firing shows them when a shot begins.
            HideParticle();
        }

        // hide particle on start
        if (subCategory == SubCategory.Waterlauncher)
        {
            HideParticle();
        }
        
        if (subCategory == SubCategory.SniperRifle)
        {
            HideParticle();
        }

        if (subCategory == SubCategory.SMG)
        {
            HideParticle();
        }
    }

    /// <summary>
    /// Registers this gear with DefaultPUpdate while enabled and removes it in OnDisable; PUpdate,
    /// the IPUpdate member, holds the per-tick logic.
    /// </summary>
    protected void OnEnable()
    {
        DefaultPUpdate.AddDynamicPUpdate(this);
    }

    protected void OnDisable()
    {
        DefaultPUpdate.RemoveDynamicPUpdate(this);
    }


    /// <summary>
    /// Picks the car socket, attaches the gear, and sets per-category state. Reads car.sockets with
    /// fixed indices 0 to 5, so the car's socket array order must match the GearSocketPos order.
    /// </summary>
    private void AttachSockets()
    {
        car = CarScript.Instance;   // reference to CarScript

        #region gearSocketPos Sockets
        // select which socket is it
        switch (gearSocketPos)
        {
            case GearSocketPos.Front:
                carSocketPos = car.sockets[0];
                break;
            case GearSocketPos.SideL:
                carSocketPos = car.sockets[1];
                break;
            case GearSocketPos.SideR:
                carSocketPos = car.sockets[2];
                break;
            case GearSocketPos.Rear:
                carSocketPos = car.sockets[3];
                break;
            case GearSocketPos.Center:
                carSocketPos = car.sockets[4];
                break;
            case GearSocketPos.Top:
                carSocketPos = car.sockets[5];
                break;
        }
        #endregion

        switch (category)
        {
            case Category.Contact:
                // Sets the protection of the effect
                _gearSocketPos = transform.GetChild(0).transform;    // sets the right attach position ex) FrontSaw.Saw
                // Contact gear adds its stats straight to the car; zero or negative values are
                // skipped.
                if(protection > 0)
                {
                    CarScript.Instance.carResistance += protection;
                }

                if(damage > 0)
                {
                    CarScript.Instance.carBaseDamage += damage;
                }
                AttachContactGear();
                break;
            case Category.Fire:
                // Generate and assign the delay between fire
                
                AttachFireWeapon();

                // Only Fire gear gets a window length; Drop and Trigger gear never read _gearRate.
                switch (gearRate)
                {
                    case GearRate.SingleShot:
                        _gearRate = 0.5f;
                        break;
                    case GearRate.OneSec:
                        _gearRate = 1.0f;
                        break;
                    case GearRate.ThreeSecs:
                        _gearRate = 3f;
                        break;
                    case GearRate.FourSecs:
                        _gearRate = 4f;
                        break;
                    case GearRate.FiveSecs:
                        _gearRate = 5f;
                        break;
                    case GearRate.EightSecs:
                        _gearRate = 8f;
                        break;
                }

                if (subCategory == SubCategory.Laser)
                {
                    // FindChild looks up a direct child of the car by name; the laser's second
                    // particle is moved onto the RearSocket point once, at attach time.
                    secondParticle.transform.position = car.transform.FindChild("RearSocket").transform.position;
                }

                break;
            case Category.Drop:
                AttachFireWeapon();

                break;
            case Category.Trigger:
                AttachFireWeapon();

                break;
        }
    }

    /// <summary>
    /// Parents without keeping world position, then shifts the gear back by the child's local
    /// offset so the child, not the gear origin, lands on the socket. Example with no rotation or
    /// scale: socket at (5,0,0), child at local (0,0,1), gear goes to (5,0,-1), child ends at
    /// (5,0,0).
    /// </summary>
    private void AttachContactGear()
    {
        transform.SetParent(car.transform, false);
        transform.position = carSocketPos.transform.position - _gearSocketPos.transform.localPosition;
        // attach to socket but center
    }

    /// <summary>
    /// Puts the gear's own origin on the socket point.
    /// </summary>
    private void AttachFireWeapon()
    {
        transform.SetParent(car.transform, false);
        transform.position = carSocketPos.transform.position;
    }

    /// <summary>
    /// Asks EnemyManager for the nearest enemy. Finding one only sets target and leaves
    /// fireSequence as it is; finding none clears target and forces Search.
    /// </summary>
    private void FindClosestTarget()
    {

        targetEnemyScript = EnemyManager.Instance.ClosestEnemyFromPlayer();

        if (targetEnemyScript != null)
        {
            target = targetEnemyScript.gameObject;
        }
        else
        {
            fireSequence = FireSequence.Search;
            target = null;
        }
    }

    /// <summary>
    /// Retargets only when the current enemy is dead; a missing script reference leaves things
    /// unchanged.
    /// </summary>
    private void CheckIfTargetIsDead()
    {
        if (targetEnemyScript != null && targetEnemyScript.IsDead)
        {
            FindClosestTarget();
        }
    }

    /// <summary>
    /// Shows the particle for 1, 3 or 5 seconds by gearRate (other rates hide it in the same
    /// frame), hides it, waits cooldown, then starts a fresh copy of itself unless gearRate is
    /// SingleShot, so it loops until the object stops its coroutines.
    /// </summary>
    IEnumerator FireAnimation()
    {

        particle.SetActive(true);
        switch (gearRate)
        {
            case GearRate.OneSec:
                yield return new WaitForSeconds(1f);
                break;
            case GearRate.ThreeSecs:
                yield return new WaitForSeconds(3f);
                break;
            case GearRate.FiveSecs:
                yield return new WaitForSeconds(5f);
                break;
        }
        
        particle.SetActive(false);
        yield return new WaitForSeconds(cooldown);

        if (gearRate != GearRate.SingleShot)
        {
            StartCoroutine(FireAnimation());
        }
    }

    /// <summary>
    /// Outside the During game state both particles are hidden and the method returns early, so no
    /// timer advances and no state changes.
    /// </summary>
    public void PUpdate()
    {
        if (GameManager.gameStatus != GameManager.GameStatus.During)
        {
            HideParticle();
            HideSecondParticle();
            return;
        }

        #region keep track of target
        if (target)
        {
            lastTargetPos = target.transform.position;
            // The destination follows the target only when no fade has run yet or the last fade
            // has ended.
            if (fadeTween == null)
            {
                lastFireDestination = target.transform.position;
            }
            else if (!fadeTween.IsPlaying())
            {
                lastFireDestination = target.transform.position;
            }
        }
        #endregion

        if (category == Category.Fire)
        {
            #region Check the status and set the statuses respectively
            #region fireSequence = SEARCH
            // Range check decides state changes: in range, Search moves to Cooling rather than
            // Firing, so a cooldown always comes first; out of range, any active state falls back
            // to Search.
            if (target)
            {
                _distanceFromCar = (transform.position - target.transform.position).magnitude;  // get distance from the car
                if (_distanceFromCar < _distance)
                {
                    if (fireSequence == FireSequence.Search)
                    {
                        fireSequence = FireSequence.Cooling;
                    }
                }
                else
                {
                    if(fireSequence == FireSequence.Firing || fireSequence == FireSequence.Cooling)
                    {
                        fireSequence = FireSequence.Search;
                    }
                }
            }
            else
            {
                // No target: look for one. The flamethrower's particle is left as it is; every
                // other weapon's particle is hidden.
                FindClosestTarget();

                if (subCategory != SubCategory.Flamethrower)
                {
                    HideParticle();
                }
            }
            #endregion

            #region fireSequence = FIRING
            switch (fireSequence)
            {
                case FireSequence.Search:
                    // This time is kept when the state moves to Cooling, so a long search can make
                    // the first shot come as soon as the enemy is in range.
                    cooldownTimer += Time.deltaTime;

                    switch (subCategory)
                    {
                        case SubCategory.Laser:
                            // Laser beam is made fully transparent while searching.
                            SetAlpha(lineRenderer.material, 0);
                            HideSecondParticle();
                            break;
                        case SubCategory.Flamethrower:
                            // Resetting this means the first volley after a search waits a full
                            // second.
                            shotRateTimer = 0;
                            break;
                        case SubCategory.Waterlauncher:
                            shotRateTimer = 0;
                            break;
                        case SubCategory.RPGLauncher:
                            break;
                        case SubCategory.SniperRifle:
                            break;
                        case SubCategory.SMG:
                            HideParticle();
                            break;
                        default:
                            HideParticle();
                            break;
                    }

                    // Searches every tick, and then checks whether the enemy just found is already
                    // dead.
                    FindClosestTarget();
                    CheckIfTargetIsDead();

                    break;
                case FireSequence.Firing:
                    fireRateTimer += Time.deltaTime;     // fire rate timer
                    shotRateTimer += Time.deltaTime;     // for shot rates (don't get confused with fireRate) for instance a shotgun wolud fire whole 10 shells within 1 sec, and do a Random.Range(1~2) sec, cooldown and fire again    
                    CheckIfTargetIsDead();

                    if (subCategory == SubCategory.SMG)
                    {
                        // Random.Range with int bounds excludes 40, so this plays on about 1 in 40
                        // ticks while firing.
                        if(Random.Range(0, 40) == 0)
                        {
                            SfxManager.Instance.PlaySFXAt(SfxManager.Type.SMG, 0.1f, transform.position, true, true);
                        }
                    }

                    #region firing delay
                    // A volley fires when shotRateTimer passes 1 second, and the timer is reset
                    // even when there was no target, so missed volleys are not saved up.
                    if (shotRateTimer > 1)     // In 1 sec we shoot til RandomRange of the last cooldown
                    {
                        // RPG is left out here because it launches its rocket in the gun-type
                        // switch below.
                        if (target && subCategory != SubCategory.RPGLauncher)
                        {
                            switch (subCategory)
                            {
                                case SubCategory.Shotgun:
                                    SfxManager.Instance.PlaySFXAt(SfxManager.Type.Shotgun, 0.1f, transform.position, true, true);
                                    break;
                            }

                            for (int i = 0; i < fireBullets; i++)
                            {
                                // Spreads rays evenly from -fireRadius/2 in integer steps of
                                // fireRadius/fireBullets. Example: fireRadius 20, fireBullets 5
                                // gives -10, -6, -2, 2, 6 degrees; fireRadius 10, fireBullets 3
                                // gives -5, -2, 1. With fireBullets 0 the loop body never runs, so
                                // the division is never reached.
                                shotPos = (-fireRadius / 2) + i * (fireRadius / fireBullets);    //how far the shots spread
                                
                                castFrom = transform.position + adjustment; //adjustment is slightly increase the y value so don't get ground
                                // Direction is from the gear to the target. The spread below turns
                                // it around the world up axis, so rays fan out flat.
                                raycastDir = target.transform.position - transform.position;    // direction of ray cast
                                spreadAngle = Quaternion.AngleAxis(shotPos, new Vector3(0, 1, 0));  // angle the direction of projectile direction
                                _dir = spreadAngle * raycastDir;    // spread the cast's direction

                                if (!penetrate)
                                {
                                    // Only the first collider within _distance counts. Damage
                                    // applies only when it is on the enemy-car layer and GetCar
                                    // finds the car, but an impact particle spawns at the hit
                                    // point for any collider.
                                    if (Physics.Raycast(castFrom, _dir, out hit, _distance))
                                    {
                                        GameObject go = null;
                                        GameObject hitCarObject = hit.collider.gameObject;
                                        EnemyCar enemyCar;
                                        if ((hitCarObject.layer == GameLayers.EnemyCarsLayer.Value) && EnemyCar.GetCar(hitCarObject, out enemyCar))
                                        {
                                            enemyCar.AddDamage(damage);
                                            // StopEnemyCar acts on the current target, not
                                            // necessarily on the car this ray hit.
                                            if (subCategory == SubCategory.SniperRifle)
                                            {
                                                StopEnemyCar();
                                            }
                                            // Impact particle gets the hit car as its object; it
                                            // stays null when something else was hit.
                                            go = hitCarObject; 
                                        }

                                        // Feeds the laser and sniper line end points drawn later
                                        // in this tick.
                                        lastFireDestination = hit.point;
                                        switch (subCategory)
                                        {
                                            case SubCategory.Flamethrower:
                                                ParticleManager.Instance.NewParticle
                                                   (ParticleManager.Type.DamageFlamethrower, hit.point, go);
                                                break;
                                            case SubCategory.Waterlauncher:
                                                ParticleManager.Instance.NewParticle
                                                    (ParticleManager.Type.DamageWater, hit.point, go);
                                                break;
                                            case SubCategory.Laser:
                                                ParticleManager.Instance.NewParticle
                                                    (ParticleManager.Type.DamageSmoke, hit.point, go);
                                                break;
                                            default:
                                                ParticleManager.Instance.NewParticle
                                                    (ParticleManager.Type.DamageExplosion, hit.point, go);
                                                break;
                                        }
                                    }
                                }
                                else
                                {
                                    // Every collider along the ray within _distance is processed;
                                    // each matching enemy collider takes damage and triggers
                                    // StopEnemyCar on the current target, whatever the
                                    // subcategory.
                                    hits = Physics.RaycastAll(castFrom, _dir, _distance);
                                    for (int t = 0; t < hits.Length; t++)
                                    {
                                        GameObject hitCarObject = hits[t].collider.gameObject;
                                        EnemyCar enemyCar;
                                        if ((hitCarObject.layer == GameLayers.EnemyCarsLayer.Value) && EnemyCar.GetCar(hitCarObject, out enemyCar))
                                        {
                                            enemyCar.AddDamage(damage);
                                            StopEnemyCar();
                                        }

                                        ParticleManager.Instance.NewParticle 
                                            (ParticleManager.Type.DamageExplosion, hits[t].point);
                                        // does penetrate everything within line
                                    }
                                }
                            }
                        }
                        shotRateTimer = 0;
                    }
                    #endregion


                    #region check gun is done firing
                    // Ends the firing window. Example: _gearRate 3 with short frames fires volleys
                    // about a second apart until fireRateTimer passes 3. The gun-type switch below
                    // still runs on the tick that switches to Cooling.
                    if (fireRateTimer > _gearRate) // if gun is done firing then go to cooldown mode
                    {
                        cooldownTimer = 0;
                        shotRateTimer = 0.99f;
                        fireSequence = FireSequence.Cooling;
                    }
                    #endregion


                    #region gun type checker
                    switch (subCategory)
                    {
                        case SubCategory.Laser:
                            ShowParticle();
                            HideSecondParticle();

                            // Beam jumps to full alpha and fades to 0 over laserFade, with one
                            // sound per Firing phase.
                            if (!shotOnce) //check if gun talks once
                            {
                                SetAlpha(lineRenderer.material, 1f);
                                fadeTween = lineRenderer.material.DOFade(0, laserFade);
                                SfxManager.Instance.PlaySFXAt(SfxManager.Type.Laser, 0.5f, transform.position, true, true);
                                playLaserSoundOnce = false;
                                shotOnce = true; //lock when take a shot
                            }
                        break;
                        case SubCategory.RPGLauncher:
                            // Leads the car's motion: at a velocity of 20 units per second the
                            // rocket spawns 2 units ahead of the gear.
                            firePosition = transform.position + car.Rigidbody.velocity / 10;
                            // Rocket is a clone of the particle object, aimed at the last target
                            // position at launch height so it flies level.
                            GameObject rpg = Instantiate(particle, firePosition + adjustment, Quaternion.identity);
                            rpg.transform.LookAt(new Vector3(lastTargetPos.x, transform.position.y + adjustment.y, lastTargetPos.z));
                            rpg.SetActive(true);

                            // GMTPRef is keyed by the spawned GameObject; gmtp is filled from that
                            // lookup before the rocket's values are set.
                            GearMoveTowardsPlayer.GMTPRef.TryGetValue(rpg, out gmtp);

                            gmtp.damage = damage;
                            gmtp.speed = projectileSpeed;
                            gmtp.TargetLayer = GameLayers.EnemyCarsLayer.Value;
                            if (projectileSpeed > 1.6f)
                            {
                                SfxManager.Instance.PlaySFXAt(SfxManager.Type.Oneofivemm, 1f, transform.position, false, true);
                            }
                            else
                            {
                                SfxManager.Instance.PlaySFXAt(SfxManager.Type.RPG, 0.3f, transform.position, false, true);
                            }
                            // RPG skips the firing window: one rocket per Firing entry, then
                            // straight to Cooling with the same timer values as a normal window
                            // end.
                            cooldownTimer = 0;
                            shotRateTimer = 0.99f; // initialize it to the firing part const
                            fireSequence = FireSequence.Cooling; //switch to cooling mode
                        break;
                        case SubCategory.SniperRifle:
                            if (!shotOnce) //check if gun talks once
                            {
                                // Toggles the particle off and back on within the same tick.
                                // DOTween's From() makes the tracer fade from alpha 1 to its
                                // current alpha.
                                HideParticle();
                                ShowParticle();
                                SfxManager.Instance.PlaySFXAt(SfxManager.Type.Sniper, 0.5f, transform.position, true, true);
                                fadeTween = secondLineRenderer.material.DOFade(1, laserFade).From();
                                // Counts each sniper Firing phase, whether or not anything was
                                // hit.
                                Singleton<UnlockableManager>.Instance.sniperDestroy++;
                                shotOnce = true; //lock when take a shot
                            }

                            if (target != null)
                            {
                                transform.LookAt(target.transform.position);
                            }
                        break;
                        case SubCategory.Flamethrower:
                            if (!shotOnce)
                            {
                                SfxManager.Instance.PlaySFXAt(SfxManager.Type.Flamethrower, 0.5f, transform.position, true, true);
                                // Stream is toggled off and on once per Firing phase; Search does
                                // not hide it while a target exists.
                                if (particle.activeSelf)
                                {
                                    HideParticle();
                                }
                                ShowParticle();
                                shotOnce = true;
                            }

                            if (target != null)
                            {
                                transform.LookAt(target.transform.position);
                            }
                        break;
                        case SubCategory.Waterlauncher:
                            if (!shotOnce)
                            {
                                SfxManager.Instance.PlaySFXAt(SfxManager.Type.Waterlauncher, 0.33f, transform.position, true, true);
                                if (particle.activeSelf)
                                {
                                    HideParticle();
                                }
                                ShowParticle();
                                shotOnce = true;
                            }

                            if (target != null)
                            {
                                transform.LookAt(target.transform.position);
                            }
                        break;
                        // Other weapons show their particle and face the target on every Firing
                        // tick.
                        default:
                            ShowParticle();

                            if (target != null)
                            {
                                transform.LookAt(target.transform.position);
                            }
                        break;
                    }
                    #endregion

                break;
                case FireSequence.Cooling:
                    cooldownTimer += Time.deltaTime;
                    CheckIfTargetIsDead();

                    // Cooldown done: a fresh firing window starts.
                    if (cooldownTimer > cooldown)
                    {
                        fireRateTimer = 0;  // reset the fire rate timer
                        fireSequence = FireSequence.Firing;
                    }

                    // Second particle appears once cooling is within a second of finishing.
                    // Example: cooldown 3 shows it from 2 s; a cooldown under 1 shows it from the
                    // first tick.
                    if(cooldownTimer > cooldown - 1f)
                    {
                        ShowSecondParticle();
                    }

                    // visual effects when in cooling mode if necessary
                    switch (subCategory)
                    {
                        case SubCategory.Laser:
                            SetAlpha(lineRenderer.material, 0f);
                            break;
                        case SubCategory.RPGLauncher:
                            break;
                        case SubCategory.SniperRifle:
                            // Sniper re-picks the nearest enemy on every cooling tick, so it can
                            // switch targets between shots.
                            FindClosestTarget();
                            break;
                        case SubCategory.Flamethrower:
                            break;
                        case SubCategory.Waterlauncher:
                            break;
                        case SubCategory.SMG:
                            HideParticle();
                            break;
                        default:
                            HideParticle();
                            break;
                    }

                    // Cleared on every cooling tick so the next Firing phase replays its one-time
                    // effects.
                    shotOnce = false; // all other mode have to initialize this
                    playSfxOnce = false;
                    break;
            }
            #endregion
            #endregion

            #region Laser Points
            if (target)
            {
                // Lines start at the car's centre, not the gear. A penetrating sniper ends its
                // tracer at full range along _dir from the last volley; otherwise both lines end
                // at lastFireDestination.
                if (subCategory == SubCategory.SniperRifle || subCategory == SubCategory.Laser)
                {
                    switch(subCategory)
                    {
                        case SubCategory.SniperRifle:
                            secondLineRenderer.SetPosition(0, car.transform.position);
                            if(!penetrate)
                            secondLineRenderer.SetPosition(1, lastFireDestination);
                            else
                                secondLineRenderer.SetPosition(1, car.transform.position + _dir.normalized * _distance);
                            break;
                        case SubCategory.Laser:
                            lineRenderer.SetPosition(0, car.transform.position);
                            lineRenderer.SetPosition(1, lastFireDestination);
                            break;
                    }
                }
            }
            #endregion
        }

        // Drop gear uses the same range gating as Fire gear, but its particle is a template and is
        // never shown or hidden here.
        if (category == Category.Drop)
        {
            #region Check the status and set the statuses respectively
            #region fireSequence = SEARCH
            if (target != null)
            {
                _distanceFromCar = (transform.position - target.transform.position).magnitude;  // get distance from the car
                if (_distanceFromCar < _distance)
                {
                    if (fireSequence == FireSequence.Search)
                    {
                        fireSequence = FireSequence.Cooling;
                    }
                }
                else
                {
                    if (fireSequence == FireSequence.Firing || fireSequence == FireSequence.Cooling)
                    {
                        fireSequence = FireSequence.Search;
                    }
                }
            }
            else
            {
                FindClosestTarget();
            }
            #endregion

            #region fireSequence = FIRING
            switch (fireSequence)
            {
                case FireSequence.Search:
                    cooldownTimer += Time.deltaTime;   

                    FindClosestTarget();

                    break;
                case FireSequence.Firing:
                    // Exactly one drop per Firing entry, then a full cooldown before the next.
                    DropGear();

                    cooldownTimer = 0;

                    fireSequence = FireSequence.Cooling;

                    break;
                case FireSequence.Cooling:
                    cooldownTimer += Time.deltaTime;    // increase the cooling time to measure cooling time

                    if (cooldownTimer > cooldown)  //if it's done cooling then go to firing mode
                    {
                        fireSequence = FireSequence.Firing;
                    }

                    break;
            }
            #endregion
        }

            #endregion

        #region KPI
        // EMP does nothing per tick; it fires only through TriggerEmp. Nitro needs no target:
        // Search goes straight to Cooling.
        if (category == Category.Trigger)
        {
            switch (subCategory)
            {
                case SubCategory.EMP:
                    break;
                case SubCategory.Nitro:
                    switch (fireSequence)
                    {
                        case FireSequence.Search:
                            fireSequence = FireSequence.Cooling;
                            break;
                        case FireSequence.Firing:
                            ShowParticle();
                            // Boost lasts while fireRateTimer stays at or below 3 seconds; the
                            // sound plays once after 0.7 s of it.
                            fireRateTimer += Time.deltaTime;

                            if (!playNitroSoundOnce && fireRateTimer > 0.7f)
                            {
                                SfxManager.Instance.PlaySFXAt(SfxManager.Type.Nitro, 0.5f, Vector3.zero, true, true);
                                playNitroSoundOnce = true;
                            }
                            //this has to happen one time
                            if (fireRateTimer > 3f)
                            {
                                CarScript.Instance.nitroEnabled = false;
                                CarScript.Instance.ChangeSpeed();
                                playNitroSoundOnce = false;
                                cooldownTimer = 0;
                                fireSequence = FireSequence.Cooling;
                            }
                            break;
                        case FireSequence.Cooling:
                            // Hidden at the start of each cooling tick and shown again once within
                            // a second of cooldown ending, so the effect is only visible for that
                            // last second.
                            HideParticle();
                            cooldownTimer += Time.deltaTime;

                            if (cooldownTimer + 1f > cooldown)
                            {
                                ShowParticle();
                            }

                            if (cooldownTimer > cooldown)
                            {
                                // Nitro is switched on only when a boost starts, and
                                // CarScript.ChangeSpeed is called on both edges to apply the
                                // change.
                                CarScript.Instance.nitroEnabled = true;
                                CarScript.Instance.ChangeSpeed();
                                fireRateTimer = 0;  // reset the fire rate timer
                                fireSequence = FireSequence.Firing;
                            }
                            break;
                    }
                    break;
            }
        }
        #endregion
    }

    /// <summary>
    /// Clones particle per subcategory, sets GearDrop flags, and plays a sound. Every clone is
    /// configured before the common tail activates it; barrels are the exception and get
    /// GearDropPhysics values and activation in their own case.
    /// </summary>
    void DropGear()
    {
        GameObject myDrop;
        GameObject myDropR;
        GearDrop myDropScript;
        switch (subCategory)
        {
            case SubCategory.Oil:
                // Oil is rotated 90 degrees on X so it lies flat, and lifted by adjustmentOil.
                myDrop = Instantiate(particle, transform.position + adjustmentOil, Quaternion.Euler(new Vector3(90, 270, 0)));

                myDropScript = myDrop.GetComponent<GearDrop>();
                myDropScript.randomMovement = true;
                myDropScript.showSmoke = false;
                SfxManager.Instance.PlaySFXAt(SfxManager.Type.Oil, 0.5f, Vector3.zero, true, true);
                break;
            case SubCategory.Fallout:
                myDrop = Instantiate(particle, transform.position, Quaternion.identity);

                myDropScript = myDrop.GetComponent<GearDrop>();
                myDropScript.damageOnly = true;
                myDropScript.showSmoke = false;
                SfxManager.Instance.PlaySFXAt(SfxManager.Type.Fallout, 0.5f, transform.position, true, false);
                break;
            case SubCategory.Smoke:
                myDrop = Instantiate(particle, transform.position, Quaternion.identity);

                myDropScript = myDrop.GetComponent<GearDrop>();
                myDropScript.randomMovement = false;
                myDropScript.showSmoke = false;
                SfxManager.Instance.PlaySFXAt(SfxManager.Type.Smoke, 0.25f, transform.position, false, true);
                break;
            case SubCategory.Mines:
                myDrop = Instantiate(particle, transform.position, Quaternion.identity);

                myDropScript = myDrop.GetComponent<GearDrop>();
                myDropScript.damageOnly = true;
                myDropScript.explosion = true;
                SfxManager.Instance.PlaySFXAt(SfxManager.Type.Mines, 0.5f, Vector3.zero, true, false);
                break;
            case SubCategory.Barrel:
                // Barrels come from both side sockets at once and are thrown outward at 10 units
                // per second along the gear's left and right axes.
                sideSocketL = car.transform.FindChild("SideSocketL").transform.position;
                sideSocketR = car.transform.FindChild("SideSocketR").transform.position;
                myDrop = Instantiate(particle, sideSocketL +
                    transform.rotation * adjustmentL, Quaternion.identity);
                myDropR = Instantiate(particle, sideSocketR +
                    transform.rotation * adjustmentR, Quaternion.identity);

                myDrop.GetComponent<Rigidbody>().velocity = -transform.right * 10f;
                myDropR.GetComponent<Rigidbody>().velocity = transform.right * 10f;
                myDrop.GetComponent<GearDropPhysics>().damage = damage;
                myDrop.GetComponent<GearDropPhysics>().persistence = persistence;
                myDropR.GetComponent<GearDropPhysics>().damage = damage;
                myDropR.GetComponent<GearDropPhysics>().persistence = persistence;
                myDrop.SetActive(true);
                myDropR.SetActive(true);
                SfxManager.Instance.PlaySFXAt(SfxManager.Type.Nitroglycerin, 0.8f, Vector3.zero, true, true);
                break;
            default:
                myDrop = Instantiate(particle, transform.position, Quaternion.identity);

                myDropScript = myDrop.GetComponent<GearDrop>();
                myDropScript.randomMovement = false;
                myDropScript.showSmoke = true;
                SfxManager.Instance.PlaySFXAt(SfxManager.Type.Spikes, 0.4f, Vector3.zero, true, false);
                break;
        }

        //damage and persistence is being passes down for barrels because its physics gbjts in another script
        if (subCategory != SubCategory.Barrel)
        {
            // GearDrop is fetched again here because the Barrel case never assigns myDropScript.
            myDropScript = myDrop.GetComponent<GearDrop>();
            myDropScript.damage = damage;
            myDropScript.persistence = persistence;
            myDrop.SetActive(true);
        }

    }
    /// <summary>
    /// Shows only if hidden, so repeated calls do nothing more; for the SMG it also unmutes the
    /// looping sound that HideParticle mutes.
    /// </summary>
    void ShowParticle()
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

    void HideParticle()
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

    /// <summary>
    /// Safe to call every tick; only changes the active state when needed.
    /// </summary>
    void ShowSecondParticle()
    {
        if (secondParticle)
        {
            if (!secondParticle.activeSelf)
            {
                secondParticle.SetActive(true);
            }
        }
    }

    void HideSecondParticle()
    {
        if (secondParticle)
        {
            if (secondParticle.activeSelf)
            {
                secondParticle.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Blast of radius 10 around the gear. Each collider on the enemy-car layer that GetCar
    /// resolves is processed on its own and takes 60 damage, a delayed stop, and an impulse.
    /// </summary>
    void EMP()
    {
        Singleton<ParticleManager>.Instance.NewParticle
            (ParticleManager.Type.EmpExplosion, transform.position);
        SfxManager.Instance.PlaySFXAt(SfxManager.Type.Emp, 1f, transform.position, true, true);
        Collider[] colliders = Physics.OverlapSphere(transform.position, 10);

        for (int i = 0; i < colliders.Length; i++)
        {
            GameObject hitCarObject = colliders[i].gameObject;
            EnemyCar enemyCar;

            if ((hitCarObject.layer == GameLayers.EnemyCarsLayer.Value) && EnemyCar.GetCar(hitCarObject, out enemyCar))
            {
                float distanceToCar = (transform.position - colliders[i].transform.position).magnitude;
                Vector3 forceDir = hitCarObject.transform.position - transform.position; // Direction of the Force.

                // Push is forceDir times 300000/(1+d), so its size is 300000*d/(1+d). Example: d 4
                // gives 4*60000 = 240000, and it approaches 300000 at the edge of the blast.
                Vector3 _force = forceDir * (300000 / (1 + distanceToCar));
                
                ParticleManager.Instance.NewParticle
                        (ParticleManager.Type.DamageEmp, colliders[i].transform.position);
                
                enemyCar.AddDamage(60);
                enemyCar.StopForDelayed(3, .5f);

                // Velocity is zeroed first so the impulse replaces the car's motion instead of
                // adding to it.
                enemyCar.Rigidbody.velocity = Vector3.zero;
                enemyCar.Rigidbody.AddForce(_force, ForceMode.Impulse);
            }
        }
        empTriggered = true;
    }

    void Nuclear()
    {
       Singleton<CameraScript>.Instance.CameraShake();
       Singleton<CameraScript>.Instance.CameraFlash();
        // Drops the game to 8% speed and shrinks the physics step to match.
        Time.timeScale = 0.08f;
        Time.fixedDeltaTime = 0.0015f;

        ParticleManager.Instance.NewParticle
            (ParticleManager.Type.CarBigExplosion, transform.position);
        SfxManager.Instance.PlaySFXAt(SfxManager.Type.GargantuaExplosion, 0.2f, transform.position, true, true);
        // Radius 15. The push is forceDir times 3,000,000 with no distance falloff, so farther
        // cars get a larger impulse. Example: 10 units away gives 30,000,000. Gargantua enemies
        // are pushed but take no damage.
        Collider[] colliders = Physics.OverlapSphere(transform.position, 15);
        for (int i = 0; i < colliders.Length; i++)
        {
            GameObject hitCarObject = colliders[i].gameObject;
            EnemyCar enemyCar;
            if ((hitCarObject.layer == GameLayers.EnemyCarsLayer.Value) && EnemyCar.GetCar(hitCarObject, out enemyCar))
            {
                Vector3 forceDir = hitCarObject.transform.position - transform.position; // Direction of the Force.
                Vector3 _force = forceDir * 3000000;
                if (enemyCar.carId != EnemyManager.Enemy.Gargantua)
                {
                    enemyCar.AddDamage(200);
                }
                enemyCar.Rigidbody.velocity = Vector3.zero;
                enemyCar.Rigidbody.AddForce(_force, ForceMode.Impulse);
            }
        }
        nuclearTriggered = true;
    }

    /// <summary>
    /// Fires at most once until ResetEmp, and returns true only when this gear is the EMP and it
    /// was still armed; it also sets the car's BustedSensor timer to -5.
    /// </summary>
    public bool TriggerEmp()
    {
        if (subCategory == SubCategory.EMP && !empTriggered)
        {
            EMP();
            CarScript.Instance.BustedSensor.SetTimer(-5f);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same one-shot rule as TriggerEmp, without a result.
    /// </summary>
    public void TriggerNuclear()
    {
        if (subCategory == SubCategory.Nuclear && !nuclearTriggered)
        {
            Nuclear();
        }
    }

    /// <summary>
    /// Rearms both the EMP and the nuclear blast.
    /// </summary>
    public void ResetEmp()
    {
        empTriggered = false;
        nuclearTriggered = false;
    }

    /// <summary>
    /// Stops the current target for one second, whichever collider the ray actually hit.
    /// </summary>
    void StopEnemyCar()
    {
        EnemyCar enemyCar;
        if (EnemyCar.GetCar(target, out enemyCar))
        {
            enemyCar.StopFor(1f);
        }
    }

    /// <summary>
    /// Color is a struct, so the changed copy must be assigned back for the alpha to take effect.
    /// </summary>
    void SetAlpha(Material material, float value)
    {
        Color color = material.color;
        color.a = value;
        material.color = color;   //do this before calling laser
    }

    /// <summary>
    /// Only spawns an explosion at this gear's position when an enemy car enters its trigger;
    /// damage is handled elsewhere.
    /// </summary>
    void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject.layer == GameLayers.EnemyCarsLayer.Value)
        {
            ParticleManager.Instance.NewParticle 
                (ParticleManager.Type.DamageExplosion, transform.position);
        }
    }
}

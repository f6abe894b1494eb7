/*
 * Holds the one active car as a static Instance and caches its Rigidbody, CarController,
 * BustedSensor and CarUserControl in Awake. It keeps the inspector's resistance and damage as a
 * base that ResetCar restores before each run. While enabled it registers with DefaultPUpdate, and
 * each PUpdate reads the body's speed and counts how long the car stays below
 * GameParams.carBlockedSpeed during a run. Ice pools are counted, so grip changes only on the
 * first entry and the last exit. Nitro sets the top-speed multiplier through ChangeSpeed, and
 * CarStart and CarStop unfreeze or freeze the body along with player input.
 */
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

/// <summary>
/// The player's car: its sockets and stats, start and stop, ice pools, barrels and nitro.
/// </summary>
public class CarScript : MonoBehaviour, IPUpdate
{
    /// <summary>
    /// Index of each socket in sockets, in GearScript's socket order.
    /// </summary>
    public enum Sockets
    {
        Front,
        SideL,
        SideR,
        Rear,
        Center,
        Top
    }

    public static CarScript Instance { get; private set; }

    public Transform[] sockets;
    [HideInInspector]
    public CarController CarController;
    [HideInInspector]
    public Rigidbody Rigidbody;
    [HideInInspector]
    public BustedSensor BustedSensor;

    public int carResistance = 100;
    public int carBaseDamage = 10;
    [HideInInspector]
    public float actualSpeed;
    /// <summary>
    /// Seconds the car has been nearly still during a run.
    /// </summary>
    [HideInInspector]
    public float carBlockedCounter;
    [HideInInspector]
    public bool nitroEnabled;

    private CarUserControl userControl;
    private int baseResistance;
    private int baseDamage;
    private int icePoolsCounter;

    protected void Awake()
    {
        // A later car's Awake replaces this one, so GetCar only ever matches the newest car.
        Instance = this;
        CarController = GetComponent<CarController>();
        Rigidbody = GetComponent<Rigidbody>();
        BustedSensor = GetComponent<BustedSensor>();
        userControl = GetComponent<CarUserControl>();
        // Captured before any gear changes the public values, so ResetCar can copy them back.
        baseResistance = carResistance;
        baseDamage = carBaseDamage;
    }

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
        actualSpeed = Rigidbody.velocity.magnitude;

        if (GameManager.gameStatus == GameManager.GameStatus.During && actualSpeed < GameParams.carBlockedSpeed)
        {
            // Any faster frame, or any frame outside a run, zeroes the counter, so it measures one
            // unbroken stop: at 60 fps, 30 still frames give about 0.5 s.
            carBlockedCounter += Time.deltaTime;
        }
        else
        {
            carBlockedCounter = 0.0f;
        }
    }

    public static bool GetCar(GameObject go, out CarScript script)
    {
        // script is set even when the result is false, so callers must check the returned bool
        // before using it.
        script = Instance;
        return Instance != null && go == Instance.gameObject;
    }

    /// <summary>
    /// Back to the car's own stats before a new run's gear adds to them.
    /// </summary>
    public void ResetCar()
    {
        carResistance = baseResistance;
        carBaseDamage = baseDamage;
        CarController.AccelMultiplier = 1.0f;
        nitroEnabled = false;
        // This must run after nitroEnabled is cleared, so the multiplier goes back to 1.
        ChangeSpeed();
        icePoolsCounter = 0;
        CarController.SetGrip(true);
        carBlockedCounter = 0.0f;
    }

    public void ChangeSpeed()
    {
        CarController.MaxSpeedMultiplier = nitroEnabled ? GameParams.nitroSpeedMultiplier : 1.0f;
    }

    public void EnterIcePool(IcePool icePool)
    {
        // With two overlapping pools: enter A (0 to 1, grip off), enter B (1 to 2), leave A (2 to
        // 1, still off), leave B (1 to 0, grip back).
        if (icePoolsCounter == 0)
        {
            CarController.SetGrip(false);
        }

        icePoolsCounter++;
    }

    public void ExitIcePool(IcePool icePool)
    {
        icePoolsCounter--;
        // The clamp keeps an exit without a matching entry from leaving the counter negative, for
        // instance after ResetCar zeroed it inside a pool.
        if (icePoolsCounter <= 0)
        {
            icePoolsCounter = 0;
            CarController.SetGrip(true);
        }
    }

    public void ExplosiveTriggered(Transform explosive)
    {
        GameManager.Instance.carDamage += GameParams.barrelDamage;
        Rigidbody.AddExplosionForce(GameParams.barrelForce, explosive.position, 10.0f, 0.0f, ForceMode.Impulse);
    }

    public void CarStart()
    {
        Rigidbody.constraints = RigidbodyConstraints.None;
        userControl.enabled = true;
    }

    public void CarStop()
    {
        // Linear velocity is cleared before the freeze, and angular velocity is left as it is.
        Rigidbody.velocity = Vector3.zero;
        Rigidbody.constraints = RigidbodyConstraints.FreezeAll;
        userControl.enabled = false;
    }

    public void Explode()
    {
        ParticleManager.Instance.NewParticle(ParticleManager.Type.CarBigExplosion, transform.position, gameObject);
        SfxManager.Instance.PlaySFXAt(SfxManager.Type.Explosion, 0.75f, transform.position);
    }
}

// Stand-in for the engine maker's standard vehicle scripts (UnityStandardAssets.Vehicles.Car) as
// the game extended them. Plain and small: no wheel physics; Move sets the rigidbody's flat
// velocity from the top speed and the game's multipliers, and turns the car about its up axis.
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
    public class CarController : MonoBehaviour
    {
        public WheelCollider[] m_WheelColliders = new WheelCollider[4];
        public float m_Topspeed = 30f;
        // Seconds to reach top speed with full grip, and degrees turned per second at full steer.
        public float m_TimeToTopSpeed = 1.5f;
        public float m_TurnSpeed = 120f;
        [HideInInspector]
        public float MaxSpeedMultiplier = 1f;
        [HideInInspector]
        public float AccelMultiplier = 1f;

        private bool grip = true;
        private Rigidbody body;

        // The wheels touch the ground while the car is upright.
        public bool WheelsEnabled
        {
            get { return transform.up.y > 0.5f; }
        }

        public void SetGrip(bool hasGrip)
        {
            grip = hasGrip;
        }

        // steering and accel in -1..1.
        public void Move(float steering, float accel)
        {
            if (body == null)
            {
                body = GetComponent<Rigidbody>();
                if (body == null) { return; }
            }
            float dt = Time.fixedDeltaTime;
            steering = Mathf.Clamp(steering, -1f, 1f);
            accel = Mathf.Clamp(accel, -1f, 1f);
            if (grip && WheelsEnabled)
            {
                transform.rotation = transform.rotation * Quaternion.Euler(0f, steering * m_TurnSpeed * dt, 0f);
            }
            Vector3 forward = transform.forward;
            forward.y = 0f;
            Vector3 velocity = body.velocity;
            Vector3 flat = new Vector3(velocity.x, 0f, velocity.z);
            Vector3 change = forward.normalized * (accel * m_Topspeed * MaxSpeedMultiplier) - flat;
            // Without grip (ice) the car slides: its velocity changes slowly.
            float maxChange = m_Topspeed / m_TimeToTopSpeed * AccelMultiplier * (grip ? 1f : 0.1f) * dt;
            if (change.magnitude > maxChange)
            {
                change = change.normalized * maxChange;
            }
            flat += change;
            // Wheels on the ground hold the car there: no gravity lifts it back from a push down.
            body.velocity = new Vector3(flat.x, WheelsEnabled ? 0f : velocity.y, flat.z);
        }
    }

    public class CarAIControl : MonoBehaviour
    {
        public bool confused;
        public bool randomMovement;
        [SerializeField]
        private Transform m_Target;

        private CarController car;
        private float randomSteer;
        private float randomTimer;

        public void SetTarget(Transform target)
        {
            m_Target = target;
        }

        void FixedUpdate()
        {
            if (car == null)
            {
                car = GetComponent<CarController>();
                if (car == null) { return; }
            }
            if (confused || randomMovement)
            {
                randomTimer -= Time.fixedDeltaTime;
                if (randomTimer <= 0f)
                {
                    randomSteer = Random.Range(-1f, 1f);
                    randomTimer = 0.5f;
                }
                car.Move(randomSteer, 1f);
                return;
            }
            if (m_Target == null)
            {
                car.Move(0f, 0f);
                return;
            }
            Vector3 to = m_Target.position - transform.position;
            Vector3 fwd = transform.forward;
            // Signed angle (degrees) from forward to the target, positive to the right.
            float angle = Mathf.Atan2(fwd.z * to.x - fwd.x * to.z, fwd.x * to.x + fwd.z * to.z) * Mathf.Rad2Deg;
            car.Move(angle / 30f, 1f);
        }
    }

    public class CarUserControl : MonoBehaviour
    {
        private CarController car;
        private bool touchPressure;

        void Awake()
        {
            car = GetComponent<CarController>();
            RefreshSettings();
        }

        public void RefreshSettings()
        {
            touchPressure = PlayerPrefs.GetInt("TouchPressure", 1) == 1;
        }

        void FixedUpdate()
        {
            if (car == null) { return; }
            float h = (Input.GetKey(KeyCode.RightArrow) ? 1f : 0f) - (Input.GetKey(KeyCode.LeftArrow) ? 1f : 0f);
            float v = (Input.GetKey(KeyCode.UpArrow) ? 1f : 0f) - (Input.GetKey(KeyCode.DownArrow) ? 1f : 0f);
            car.Move(h, v);
        }
    }

    public class WheelEffects : MonoBehaviour
    {
        public ParticleSystem skidParticles;
        public Transform SkidTrailPrefab;
    }
}

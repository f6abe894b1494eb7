/*
 * A follow camera that trails the car from an offset above and beside it, pulling back as the car
 * speeds up, orbiting it slowly in Showoff status, and blending from the last orbit pose into the
 * follow pose over LerpTime. PUpdate moves the camera each tick once OnEnable registers this
 * object with DefaultPUpdate. Init and SetActiveScene, which is hooked to
 * GameManager.WillChangeScene, set the starting offset and which storm renderer is the active
 * effect. Shake and flash run as DOTween tweens that ignore time scale, and resuming from pause
 * stops any running shake.
 */
using DG.Tweening;
using UnityEngine;

public class CameraScript : Singleton<CameraScript>,IPUpdate
{
    protected void Awake()
    {
        _instance = this;
        ModalPause.ResumeGame += StopShake;
    }

    protected void OnDestroy()
    {
        ModalPause.ResumeGame -= StopShake;
        GameManager.WillChangeScene -= SetActiveScene;
    }

    public Camera _camera;
    protected MeshRenderer activeEffect;
    public float cameraShakeAmount;
    public bool cameraShakeEnabled;
    public GameObject car;
    [HideInInspector]
    public Rigidbody carRigidbody;
    private readonly float distMultiplier = 0.75f;
    /// <summary>
    /// Init replaces this value before the camera first moves.
    /// </summary>
    private Vector3 adjustment = new Vector3(25f, 50f, -25f);
    public float LerpTime = 0.5f;
    public bool debugMode;
    public float distance;
    private float distanceSpeed;
    protected Vector3 lastStartPosition;
    protected Quaternion lastStartRotation;
    protected float lerpTimer;
    public GameObject lightFlash;
    public CanvasGroup lightFlashCanvas;
    public MeshRenderer Sandstorm;
    public MeshRenderer Snowstorm;
    private float startDistance;
    public Sunshine sunshineScript;
    public Vector3 test;
    private Tweener shake;

    protected void Start()
    {
        Init();
    }

    protected void OnEnable()
    {
        DefaultPUpdate.AddConstantPUpdate(this);
    }

    protected void OnDisable()
    {
        DefaultPUpdate.RemoveConstantPUpdate(this);
    }

    public void Init()
    {
        // Removing the handler before adding it keeps one subscription when ResetCamera calls Init
        // again.
        GameManager.WillChangeScene -= SetActiveScene;
        GameManager.WillChangeScene += SetActiveScene;
        startDistance = 100f;
        distanceSpeed = 100f;
        // With startDistance 100 the offset is (66.7, 100, -66.7).
        adjustment = new Vector3(startDistance / 1.5f, startDistance, -startDistance / 1.5f);
        // With no car yet, only the offset is prepared and the camera stays where it is.
        if (CarScript.Instance == null)
        {
            return;
        }
        car = CarScript.Instance.gameObject;
        carRigidbody = CarScript.Instance.Rigidbody;
        _camera.transform.position = car.transform.position + adjustment;
        transform.LookAt(car.transform.position);
    }
    public void PUpdate()
    {
        if (CarScript.Instance == null)
        {
            return;
        }
        car = CarScript.Instance.gameObject;
        if (GameManager.gameStatus == GameManager.GameStatus.Showoff)
        {
            lerpTimer = 0f;
            transform.RotateAround(car.transform.position, -Vector3.up, 2f * Time.deltaTime);
            // The offset is stored relative to the car, so the later blend starts from the orbit
            // pose even if the car has moved.
            lastStartPosition = transform.position - car.transform.position;
            lastStartRotation = transform.rotation;
        }
        else
        {
            Quaternion rotation = transform.rotation;
            Vector3 position = transform.position;
            if (!debugMode)
            {
                // At a speed of 20, the target distance is 30 + 20 × 0.75 = 45.
                distance = 30f + carRigidbody.velocity.magnitude * distMultiplier;
            }
            else
            {
                distance = 100f + carRigidbody.velocity.magnitude * distMultiplier;
            }
            // Each tick moves the smoothed distance 5% of the way to the target, so zoom changes
            // gradually and depends on frame rate.
            distanceSpeed = Mathf.Lerp(distanceSpeed, distance, 0.05f);
            adjustment = new Vector3(distanceSpeed / 1.5f, distanceSpeed, -distanceSpeed / 1.5f);
            // Outside the height range -10 to 40 the target pose is not updated, so the camera
            // holds its current pose.
            if (car.transform.position.y > -10f)
            {
                if (car.transform.position.y < 40f)
                {
                    position = car.transform.position + adjustment;
                    rotation = Quaternion.LookRotation(car.transform.position - position);
                }
            }
            //If shaking
            if (cameraShakeAmount > 0)
                cameraShakeEnabled = true;
            else
                cameraShakeEnabled = false;
            // The shake offsets only x and z, and only while the game is in During status.
            if (cameraShakeEnabled && GameManager.gameStatus == GameManager.GameStatus.During)
                position += new Vector3(UnityEngine.Random.Range(-cameraShakeAmount, cameraShakeAmount), 0, UnityEngine.Random.Range(-cameraShakeAmount, cameraShakeAmount));
            // During the blend the position eases out along a Slerp; at half of LerpTime the blend
            // factor is √0.5 ≈ 0.71. The camera looks straight at the car here instead of using
            // the target rotation.
            if (lerpTimer < LerpTime)
            {
                lerpTimer = Mathf.Clamp(lerpTimer + Time.deltaTime, 0f, LerpTime);
                float time = lerpTimer / LerpTime;
                transform.position = Vector3.Slerp(lastStartPosition + car.transform.position, position, Mathf.Sqrt(time));
                transform.rotation = Quaternion.LookRotation(car.transform.position - transform.position);
            }
            else
            {
                transform.position = position;
                transform.rotation = rotation;
            }
        }
        // The light distance follows camera height. At y = 40 it is 100.
        sunshineScript.CustomLightDistance = transform.position.y * 2.5f;

    }

    public void SetCamera()
    {
        // The fade changes the shared material. ResetCamera restores full alpha and re-enables the
        // renderer.
        activeEffect.sharedMaterial.DOFade(0f, 2f).SetEase(Ease.InOutSine).OnComplete(delegate
        {
            activeEffect.enabled = false;
        });
    }

    public void ResetCamera()
    {
        if (activeEffect == null)
            SetActiveScene(GameManager.LoadedGameScene);

        // This undoes the fade left by SetCamera.
        activeEffect.sharedMaterial.color = new Color(1f, 1f, 1f, 1f);
        activeEffect.enabled = true;
        Init();
    }

    public void CameraShake()
    {
        // The shake starts at 6 and falls to 0 over 2.25 seconds, after a 0.25 second delay.
        CameraShake(6, 0, 2.25f, 0.25f);
    }

    public void CameraShake(float start, float end, float time, float delay)
    {
        // Killing the old tween first keeps two tweens from writing cameraShakeAmount at once.
        StopShake();
        shake = DOTween.To(x => cameraShakeAmount = x, start, end, time).SetDelay(delay).SetUpdate(true);
    }

    public void StopShake()
    {
        // The amount is zeroed only when a tween exists, so calling this again does nothing.
        if (shake != null)
        {
            shake.Kill();
            cameraShakeAmount = 0;
            shake = null;
        }
    }

    public void CameraFlash()
    {
        lightFlash.SetActive(true);
        lightFlashCanvas.alpha = 1;
        // The overlay stays fully opaque for 0.1 seconds, fades over 2 seconds, then is
        // deactivated.
        lightFlashCanvas.DOFade(0f, 2f).SetUpdate(true).SetDelay(0.1f).OnComplete(delegate
        {
            lightFlash.SetActive(false);
        });
    }

    protected void SetActiveScene(GameManager.GameScene scene)
    {
        // Both storms are switched off here, and only the chosen one is recorded. ResetCamera
        // turns it back on.
        Sandstorm.enabled = false;
        Snowstorm.enabled = false;

        switch (scene)
        {
            case GameManager.GameScene.Desert:
                activeEffect = Sandstorm;
                break;
            case GameManager.GameScene.Winter:
                activeEffect = Snowstorm;
                break;
            // The Clean scene also uses the Snowstorm renderer.
            case GameManager.GameScene.Clean:
                activeEffect = Snowstorm;
                break;
        }
    }
}

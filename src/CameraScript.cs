using DG.Tweening;
using System;
using UnityEngine;

public class CameraScript : Singleton<CameraScript>,IPUpdate
{
    public CameraScript()
    {
    }
    protected void Awake()
    {
        _instance = this;
        // Clears shake on resume so play never starts mid-shake.
        ModalPause.ResumeGame += new Action(this.StopShake);
    }

    protected void OnDestroy()
    {
        ModalPause.ResumeGame -= new Action(this.StopShake);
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
        this.Init();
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
        GameManager.WillChangeScene -= SetActiveScene;
        GameManager.WillChangeScene += SetActiveScene;
        this.startDistance = 100f;
        this.distanceSpeed = 100f;
        this.adjustment = new Vector3(this.startDistance / 1.5f, this.startDistance, -this.startDistance / 1.5f);
        if (CarScript.Instance == null)
        {
            return;
        }
        this.car = CarScript.Instance.gameObject;
        this.carRigidbody = CarScript.Instance.Rigidbody;
        this._camera.transform.position = (this.car.transform.position + this.adjustment);
        base.transform.LookAt(this.car.transform.position);
    }
    public void PUpdate()
    {
        if (CarScript.Instance == null)
        {
            return;
        }
        this.car = CarScript.Instance.gameObject;
        if (GameManager.gameStatus == GameManager.GameStatus.Showoff)
        {
            // Remembers the offset relative to the car, not the world position, so the blend start
            // still tracks the car as it moves.
            this.lerpTimer = 0f;
            base.transform.RotateAround(this.car.transform.position, -Vector3.up, 2f * Time.deltaTime);
            this.lastStartPosition = (base.transform.position - this.car.transform.position);
            this.lastStartRotation = base.transform.rotation;
        }
        else
        {
            Quaternion rotation = base.transform.rotation;
            Vector3 position = base.transform.position;
            if (!this.debugMode)
            {
                // Target distance grows with speed: at 40 units/s it is 30 + 40 * 0.75 = 60.
                this.distance = 30f + this.carRigidbody.velocity.magnitude * this.distMultiplier;
            }
            else
            {
                this.distance = 100f + this.carRigidbody.velocity.magnitude * this.distMultiplier;
            }
            // Eases 5% of the gap per frame toward the target, so distance changes smoothly and
            // the rate depends on frame rate, not time.
            this.distanceSpeed = Mathf.Lerp(this.distanceSpeed, this.distance, 0.05f);
            // Offset keeps a fixed direction above and behind: with 60 the camera sits at (40, 60,
            // -40) from the car.
            this.adjustment = new Vector3(this.distanceSpeed / 1.5f, this.distanceSpeed, -this.distanceSpeed / 1.5f);
            // Outside this height band the camera keeps its last position and rotation, so it
            // stops following a car that falls or flies away.
            if (this.car.transform.position.y > -10f)
            {
                if (this.car.transform.position.y < 40f)
                {
                    position = (this.car.transform.position + this.adjustment);
                    rotation = Quaternion.LookRotation(this.car.transform.position - position);
                }
            }
            //If shaking
            if (cameraShakeAmount > 0)
                cameraShakeEnabled = true;
            else
                cameraShakeEnabled = false;
            // Shake adds only horizontal jitter and applies only during play, even if an amount is
            // still set.
            if (cameraShakeEnabled && GameManager.gameStatus == GameManager.GameStatus.During)
                position += new Vector3(UnityEngine.Random.Range(-cameraShakeAmount, cameraShakeAmount), 0, UnityEngine.Random.Range(-cameraShakeAmount, cameraShakeAmount));
            // The intro orbit leaves lerpTimer at zero, so on leaving it the camera blends from
            // its last orbit offset to the follow position over LerpTime seconds.
            if (this.lerpTimer < this.LerpTime)
            {
                this.lerpTimer = Mathf.Clamp(this.lerpTimer + Time.deltaTime, 0f, this.LerpTime);
                float time = this.lerpTimer / this.LerpTime;
                // The square root front-loads the blend, so the camera moves fastest at the start;
                // at half time it has covered about 71%.
                base.transform.position = Vector3.Slerp((this.lastStartPosition + this.car.transform.position), position, Mathf.Sqrt(time));
                base.transform.rotation = Quaternion.LookRotation(this.car.transform.position - base.transform.position);
            }
            else
            {
                base.transform.position = position;
                base.transform.rotation = rotation;
            }
        }
        // Scales the light distance with camera height, so it grows as speed pulls the camera
        // back.
        this.sunshineScript.CustomLightDistance = base.transform.position.y * 2.5f;

    }

    public void SetCamera()
    {
        this.activeEffect.sharedMaterial.DOFade(0f, 2f).SetEase(Ease.InOutSine).OnComplete(delegate
        {
            this.activeEffect.enabled = false;
        });
    }

    public void ResetCamera()
    {
        if (this.activeEffect == null)
            this.SetActiveScene(GameManager.LoadedGameScene);

        this.activeEffect.sharedMaterial.color = new Color(1f, 1f, 1f, 1f);
        this.activeEffect.enabled = true;
        this.Init();
    }

    public void CameraShake()
    {
        CameraShake(6, 0, 2.25f, 0.25f);
    }

    public void CameraShake(float start, float end, float time, float delay)
    {
        // Kills any running shake so two tweens never write cameraShakeAmount at once.
        StopShake();
        // Independent update lets the shake run while time scale is zero.
        shake = DOTween.To(x => cameraShakeAmount = x, start, end, time).SetDelay(delay).SetUpdate(true);
    }

    public void StopShake()
    {
        if (shake != null)
        {
            shake.Kill();
            cameraShakeAmount = 0;
            shake = null;
        }
    }

    public void CameraFlash()
    {
        this.lightFlash.SetActive(true);
        lightFlashCanvas.alpha = 1;
        // Ignores time scale, so the flash fades even while the game is paused.
        this.lightFlashCanvas.DOFade(0f, 2f).SetUpdate(true).SetDelay(0.1f).OnComplete(delegate
        {
            this.lightFlash.SetActive(false);
        });
    }

    protected void SetActiveScene(GameManager.GameScene scene)
    {
        // Turns both effects off; for scenes not listed, activeEffect keeps its previous value.
        this.Sandstorm.enabled = false;
        this.Snowstorm.enabled = false;

        switch (scene)
        {
            case GameManager.GameScene.Desert:
                this.activeEffect = this.Sandstorm;
                break;
            case GameManager.GameScene.Winter:
                this.activeEffect = this.Snowstorm;
                break;
            case GameManager.GameScene.Clean:
                this.activeEffect = this.Snowstorm;
                break;
        }
    }
}

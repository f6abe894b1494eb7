using System;
using UnityEngine;

/// <summary>
/// Holds the run: its status, the loaded map, the player's damage, score, cash and stars, and the
/// gear; Init starts a new run.
/// </summary>
public class GameManager : Singleton<GameManager>, IPUpdate
{
    public enum GameStatus
    {
        None,
        Start,
        Showoff,
        During,
        Finish
    }

    public enum GameScene
    {
        Main,
        Desert,
        Winter,
        Clean
    }

    public static GameStatus gameStatus;
    public static GameScene LoadedGameScene;
    public static event Action<GameScene> WillChangeScene;
    public static Camera MainCamera;
    public static bool isMuted;
    public static int runsSinceGameOpened;

    public event Action RestoreSceneObjects;

    [HideInInspector]
    public int carDamage;
    [HideInInspector]
    public int playerCash;
    [HideInInspector]
    public int playerScore;
    [HideInInspector]
    public int playerStars;
    [HideInInspector]
    public bool batterySaver;
    public bool debugNoBusted;

    public SunshineCamera sunshineScript;
    public AudioClip[] engineSound;
    public Material explodedMaterial;

    /// <summary>
    /// Map roots indexed by GameScene; only the loaded one is active.
    /// </summary>
    public GameObject[] sceneRoots;
    /// <summary>
    /// Gear prefabs indexed by PlayerPrefs "ActiveGear"; an empty slot means no gear.
    /// </summary>
    public GameObject[] gearPrefabs;

    [HideInInspector]
    public GameObject activeCar;
    [HideInInspector]
    public GameObject activeGear;

    private int shownScore = -1;
    private int shownCash = -1;

    protected void Awake()
    {
        _instance = this;
        gameStatus = GameStatus.None;
        LoadedGameScene = GameScene.Desert;
        playerCash = PlayerPrefs.GetInt("PlayerCash", 0);
    }

    protected void Start()
    {
        // The first InGame entry comes from MainMenu and sets up no run, so the first one is made
        // here.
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
        MainCamera = Camera.main;
        playerScore = 0;
        carDamage = 0;
        playerStars = 0;

        if (RestoreSceneObjects != null)
        {
            RestoreSceneObjects();
        }
        RestoreSceneObjects = null;

        EnemyManager.Instance.ResetEnemies();

        CarScript car = CarScript.Instance;
        activeCar = car.gameObject;
        car.ResetCar();
        SpawnCarInRandomPosition();
        car.CarStop();

        // The gear is made anew, so its one-shot triggers are armed and its stats added once.
        if (activeGear != null)
        {
            Destroy(activeGear);
            activeGear = null;
        }
        int gearId = PlayerPrefs.GetInt("ActiveGear", 0);
        if (gearPrefabs != null && gearId >= 0 && gearId < gearPrefabs.Length && gearPrefabs[gearId] != null)
        {
            activeGear = Instantiate(gearPrefabs[gearId], car.transform.position, car.transform.rotation);
        }

        CameraScript.Instance.ResetCamera();

        Time.timeScale = 1.0f;
        Time.fixedDeltaTime = 0.02f;
    }

    public void ChangeScene(GameScene scene)
    {
        if (WillChangeScene != null)
        {
            WillChangeScene(scene);
        }
        LoadedGameScene = scene;

        // The old map goes first, so the new one's spawn points are the ones left registered.
        for (int i = 0; i < sceneRoots.Length; i++)
        {
            if (sceneRoots[i] != null && i != (int)scene)
            {
                sceneRoots[i].SetActive(false);
            }
        }
        if ((int)scene < sceneRoots.Length && sceneRoots[(int)scene] != null)
        {
            sceneRoots[(int)scene].SetActive(true);
        }

        ScreenManager.Instance.ChangeScreen(GameScreens.Reload);
    }

    public static void SpawnCarInRandomPosition()
    {
        CarScript car = CarScript.Instance;
        if (car == null)
        {
            return;
        }
        car.transform.position = SpawnPoints.GetRandomSpawnPosition();
        car.Rigidbody.velocity = Vector3.zero;
        car.Rigidbody.angularVelocity = Vector3.zero;
    }

    public void SaveScore()
    {
        PlayerPrefs.SetInt("PlayerScore", playerScore);
        if (playerScore > PlayerPrefs.GetInt("BestScore", 0))
        {
            PlayerPrefs.SetInt("BestScore", playerScore);
        }
    }

    public void PUpdate()
    {
        if (gameStatus == GameStatus.During)
        {
            playerStars = playerScore / GameParams.scorePerStar;

            if (carDamage >= CarScript.Instance.carResistance)
            {
                InGameScreen.Instance.TriggerWasted();
            }
        }

        if (playerScore != shownScore || playerCash != shownCash)
        {
            InGameScreen hud = InGameScreen.Instance;
            if (hud != null)
            {
                hud.UpdateValues();
                if (playerScore > shownScore && shownScore >= 0)
                {
                    hud.EnlargeScoreAnim();
                }
                if (playerCash > shownCash && shownCash >= 0)
                {
                    hud.EnlargeCashAnim();
                }
            }
            if (playerCash != shownCash)
            {
                PlayerPrefs.SetInt("PlayerCash", playerCash);
            }
            shownScore = playerScore;
            shownCash = playerCash;
        }
    }
}

using UnityEngine;

/// <summary>
/// Keeps the three current missions: their progress from destroyed enemy cars, completion and pay,
/// and a new set of three once all are done and the regeneration time has passed.
/// Progress is kept in PlayerPrefs.
/// </summary>
public class MissionManagerV2 : Singleton<MissionManagerV2>, IPUpdate
{
    public class Mission
    {
        public readonly string Text;
        /// <summary>
        /// The enemy type to destroy; EnemyManager.Enemy.SIZE stands for any.
        /// </summary>
        public readonly EnemyManager.Enemy Enemy;
        public readonly int Target;
        public readonly int Prize;
        public readonly int Difficulty;
        /// <summary>
        /// Must be done within one run: it fails when the run ends first and starts over the next.
        /// </summary>
        public readonly bool InOneRun;

        public Mission(string text, EnemyManager.Enemy enemy, int target, int prize, int difficulty, bool inOneRun = false)
        {
            Text = text;
            Enemy = enemy;
            Target = target;
            Prize = prize;
            Difficulty = difficulty;
            InOneRun = inOneRun;
        }
    }

    public class MissionStatus
    {
        public Mission Mission;
        public string Text;
        public int CurrentAmount;
        public int TargetAmount;
        public int Difficulty;
        public bool Completed;
        public bool Failed;
    }

    /// <summary>
    /// Sets of three in play order; set n is entries 3n..3n+2, and the sets wrap around.
    /// </summary>
    public static readonly Mission[] Missions =
    {
        new Mission("Destroy {0} cars", EnemyManager.Enemy.SIZE, 3, 50, 0),
        new Mission("Destroy {0} Death Buggies", EnemyManager.Enemy.DeathBuggy, 3, 100, 1),
        new Mission("Destroy {0} cars in one run", EnemyManager.Enemy.SIZE, 10, 200, 2, true),
        new Mission("Run over {0} pedestrians", EnemyManager.Enemy.Man, 5, 50, 0),
        new Mission("Destroy {0} Fire Walls", EnemyManager.Enemy.FireWall, 3, 100, 1),
        new Mission("Shoot down {0} helicopters", EnemyManager.Enemy.Helicopter, 3, 200, 2),
        new Mission("Destroy {0} Sound Barriers", EnemyManager.Enemy.SoundBarrier, 3, 50, 0),
        new Mission("Destroy {0} Gargantuas", EnemyManager.Enemy.Gargantua, 2, 100, 1),
        new Mission("Destroy {0} Leviathans in one run", EnemyManager.Enemy.Leviathan, 2, 200, 2, true),
    };

    /// <summary>
    /// Icons by enemy type; the last one (index EnemyManager.Enemy.SIZE) is for any enemy.
    /// </summary>
    public Sprite[] missionSprites;

    private MissionStatus[] statuses = new MissionStatus[3];
    private GameManager.GameStatus lastGameStatus;

    protected void Awake()
    {
        _instance = this;
        LoadMissions();
    }

    protected void OnEnable()
    {
        EnemyCar.CarDestroyed += OnCarDestroyed;
        DefaultPUpdate.AddConstantPUpdate(this);
    }

    protected void OnDisable()
    {
        EnemyCar.CarDestroyed -= OnCarDestroyed;
        DefaultPUpdate.RemoveConstantPUpdate(this);
    }

    public MissionStatus GetMissionStatus(int i)
    {
        return statuses[i];
    }

    public Sprite GetMissionSprite(int i)
    {
        return missionSprites[(int)statuses[i].Mission.Enemy];
    }

    public bool AllMissionCompleted()
    {
        return statuses[0].Completed && statuses[1].Completed && statuses[2].Completed;
    }

    /// <summary>
    /// Seconds until three new missions; the count starts once all are completed.
    /// </summary>
    public float TimeForMissionRegeneration
    {
        get
        {
            if (!AllMissionCompleted())
            {
                return GameParams.missionRegenerationTime;
            }

            var doneDate = new System.DateTime(long.Parse(PlayerPrefs.GetString("MissionsDoneDate", "0")));
            float passed = (float)(System.DateTime.UtcNow - doneDate).TotalSeconds;
            return Mathf.Max(0.0f, GameParams.missionRegenerationTime - passed);
        }
    }

    /// <summary>
    /// Completes the mission without paying its prize.
    /// </summary>
    public void SkipMission(int i)
    {
        Complete(i);
    }

    private void OnCarDestroyed(EnemyManager.Enemy car)
    {
        for (int i = 0; i < 3; i++)
        {
            var status = statuses[i];
            if (status.Completed || status.Failed || (status.Mission.Enemy != car && status.Mission.Enemy != EnemyManager.Enemy.SIZE))
            {
                continue;
            }

            status.CurrentAmount++;
            if (status.CurrentAmount >= status.TargetAmount)
            {
                GameManager.Instance.playerCash += status.Mission.Prize;
                Complete(i);
            }
            SaveMissions();
        }
    }

    private void Complete(int i)
    {
        statuses[i].Completed = true;
        PlayerPrefs.SetInt("TotalMissionsCompleted", PlayerPrefs.GetInt("TotalMissionsCompleted") + 1);

        if (AllMissionCompleted())
        {
            PlayerPrefs.SetString("MissionsDoneDate", System.DateTime.UtcNow.Ticks.ToString());
        }
        SaveMissions();
    }

    private void LoadMissions()
    {
        int set = PlayerPrefs.GetInt("MissionSet");
        for (int i = 0; i < 3; i++)
        {
            var mission = Missions[(set * 3 + i) % Missions.Length];
            statuses[i] = new MissionStatus
            {
                Mission = mission,
                Text = string.Format(mission.Text, mission.Target),
                CurrentAmount = PlayerPrefs.GetInt("MissionAmount" + i),
                TargetAmount = mission.Target,
                Difficulty = mission.Difficulty,
                Completed = PlayerPrefs.GetInt("MissionCompleted" + i) == 1
            };
        }
    }

    private void SaveMissions()
    {
        for (int i = 0; i < 3; i++)
        {
            PlayerPrefs.SetInt("MissionAmount" + i, statuses[i].CurrentAmount);
            PlayerPrefs.SetInt("MissionCompleted" + i, statuses[i].Completed ? 1 : 0);
        }
    }

    public void PUpdate()
    {
        if (AllMissionCompleted() && TimeForMissionRegeneration <= 0.0f)
        {
            PlayerPrefs.SetInt("MissionSet", PlayerPrefs.GetInt("MissionSet") + 1);
            for (int i = 0; i < 3; i++)
            {
                PlayerPrefs.SetInt("MissionAmount" + i, 0);
                PlayerPrefs.SetInt("MissionCompleted" + i, 0);
            }
            LoadMissions();
        }

        // One-run missions fail when a run finishes before they are done, and start over at the
        // next run.
        if (GameManager.gameStatus != lastGameStatus)
        {
            lastGameStatus = GameManager.gameStatus;
            for (int i = 0; i < 3; i++)
            {
                var status = statuses[i];
                if (status.Mission.InOneRun && !status.Completed)
                {
                    if (lastGameStatus == GameManager.GameStatus.During)
                    {
                        status.Failed = false;
                        status.CurrentAmount = 0;
                    }
                    else if (lastGameStatus == GameManager.GameStatus.Finish)
                    {
                        status.Failed = true;
                    }
                }
            }
        }
    }
}

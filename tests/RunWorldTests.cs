/*
 * Drives the whole game as a player would, clicking the start button, pressing keys and waiting
 * simulated time, then reads the singletons to assert outcomes. The internal static members at the
 * top are shared with RulesTests: Game, Car and Status read GameManager and CarScript afresh on
 * every call and cache nothing, while Quiet, UseGear, StartRun and Crawl prepare a run, and Spawn
 * and Parked place enemies relative to the player's car. UseGear must come before StartRun,
 * because it writes the ActiveGear preference and calls Game.Init.
 */
using System;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.Analytics;
using UnityStandardAssets.Vehicles.Car;
using Xunit;
using Enemy = EnemyManager.Enemy;
using Object = UnityEngine.Object;

/// <summary>
/// The run and the world, started as a player would.
/// </summary>
public class RunWorldTests : GameTest
{
    internal static GameManager Game { get { return GameManager.Instance; } }
    internal static CarScript Car { get { return CarScript.Instance; } }
    internal static GameManager.GameStatus Status { get { return GameManager.gameStatus; } }

    /// <summary>
    /// Clicks the start button by its path and waits a tenth of a second before the caller asserts
    /// on the new status.
    /// </summary>
    internal static void StartRun()
    {
        Host.Click("InGameScreen.StartGame");
        Host.Wait(0.1f);
    }

    /// <summary>
    /// No random spawns, so only the cars a test places are near.
    /// </summary>
    internal static void Quiet()
    {
        // FindObjectsOfType skips inactive objects, so only spawners on active objects are
        // disabled here.
        foreach (EnemyRandomSpawner s in Object.FindObjectsOfType<EnemyRandomSpawner>())
        {
            s.enabled = false;
        }
    }

    /// <summary>
    /// Drives on at a crawl: too slow to escape, too fast to count as blocked.
    /// </summary>
    internal static void Crawl()
    {
        // The up arrow is pressed and not released here, so the car keeps creeping until a test
        // releases it or the run ends.
        Car.CarController.m_Topspeed = 1.5f;
        Host.Press(KeyCode.UpArrow);
    }

    /// <summary>
    /// The next run with the gear prefab that matches, as the Shop picks it.
    /// </summary>
    internal static void UseGear(Func<GameObject, bool> match)
    {
        // Uses the index of the first non-null match, and that index is what ActiveGear stores, so
        // the order of gearPrefabs defines the ids; the assert fails the test instead of storing
        // -1 when nothing matches.
        int id = Array.FindIndex(Game.gearPrefabs, g => g != null && match(g));
        Assert.True(id >= 0);
        PlayerPrefs.SetInt("ActiveGear", id);
        Game.Init();
        Host.Wait(0.1f);
    }

    internal static bool Is(GameObject g, GearScript.SubCategory sub)
    {
        // Returns false for prefabs without a GearScript, so FindIndex can pass any gear prefab.
        GearScript s = g.GetComponent<GearScript>();
        return s != null && s.subCategory == sub;
    }

    /// <summary>
    /// An enemy placed at an offset from the player's car, as a trigger spawner places it.
    /// </summary>
    internal static EnemyCar Spawn(Enemy id, Vector3 offset)
    {
        // The new car is looked up afterwards as the last live car with that id; Last throws if
        // there is none, which fails the test.
        EnemyManager.Instance.InstantiateEnemy(id, Car.transform.position + offset, Quaternion.identity);
        return Object.FindObjectsOfType<EnemyCar>().Last(c => c.carId == id && !c.IsDead);
    }

    /// <summary>
    /// The same, standing still with its driver off.
    /// </summary>
    internal static EnemyCar Parked(Enemy id, Vector3 offset)
    {
        EnemyCar car = Spawn(id, offset);
        // The AI is switched off and the velocity zeroed, so the car stays where it was placed.
        car.CarAIControl.enabled = false;
        car.Rigidbody.velocity = Vector3.zero;
        return car;
    }

    /// <summary>
    /// The first enemy car to come into the world within 5 s (retried placements included).
    /// </summary>
    static EnemyCar NextCar()
    {
        // 300 waits of 1/60 s make the 5 s window; returns null if no car appears in that time.
        for (int i = 0; i < 300; i++)
        {
            Host.Wait(1.0f / 60.0f);
            EnemyCar car = Object.FindObjectsOfType<EnemyCar>().FirstOrDefault();
            if (car != null)
            {
                return car;
            }
        }
        return null;
    }

    internal static float Dist(Component a, Component b)
    {
        return (a.transform.position - b.transform.position).magnitude;
    }

    [Fact]
    public void ArrowKeyOrStartButtonStartsARunWithTheSettings()
    {
        // Holding the up arrow alone, with no click, must start a run.
        Host.Press(KeyCode.UpArrow);
        Host.Wait(0.2f);
        Host.Release(KeyCode.UpArrow);
        Assert.Equal(GameManager.GameStatus.During, Status);

        // Settings written before the reload must apply on the next load: mute sets the listener
        // volume to zero, battery saver turns the sunshine script off, and the status stays at
        // Start with user control off until the run begins.
        PlayerPrefs.SetInt("MuteOption", 1);
        PlayerPrefs.SetInt("BatterySaver", 1);
        PlayerPrefs.SetInt("ActiveGear", 11);
        ScreenManager.Instance.ChangeScreen(GameScreens.Reload);
        Host.Wait(0.2f);
        Assert.Equal(GameScreens.InGame, ScreenManager.Instance.currentScreen.screenType);
        Assert.True(GameManager.isMuted);
        Assert.Equal(0, AudioListener.volume);
        Assert.True(Game.batterySaver);
        Assert.False(Game.sunshineScript.enabled);
        Assert.Equal(GameManager.GameStatus.Start, Status);
        Assert.False(Car.GetComponent<CarUserControl>().enabled);

        // Events are cleared, so the StartGame event found later can only come from this click.
        Analytics.Clear();
        Host.Click("InGameScreen.StartGame");
        // 2.5 s lets the start finish before control, camera, music, drums, analytics and nitro
        // selection are checked.
        Host.Wait(2.5f);
        Assert.Equal(GameManager.GameStatus.During, Status);
        Assert.True(Car.GetComponent<CarUserControl>().enabled);
        Assert.False(CameraScript.Instance.Sandstorm.enabled);
        Assert.Equal(MusicManager.Track.Ingame, MusicManager.Instance.currentTrack);
        Assert.True(TribalDrumsManager.Instance.drums.isPlaying);
        Assert.Contains(Analytics.Events, e => e.name == "StartGame");
        Assert.Equal(1, UnlockableManager.Instance.nitroSelection);
    }

    [Fact]
    public void ScoreHudAndBlockedCar()
    {
        Quiet();
        StartRun();
        Host.Press(KeyCode.UpArrow);
        // Three seconds of driving must score between 7 and 10, and the HUD must show score and
        // cash as plain integers.
        Host.Wait(3.0f);
        Assert.InRange(Game.playerScore, 7, 10);
        Assert.Equal(Game.playerScore.ToString(), InGameScreen.Instance.scoreTxt.text);
        Game.playerCash += 25;
        Host.Wait(0.05f);
        Assert.Equal(Game.playerCash.ToString(), InGameScreen.Instance.cashTxt.text);

        // The icon must blink: over 40 frames of 1/60 s it must be seen both enabled and disabled.
        InGameScreen.Instance.showRadiactiveIcon = true;
        bool on = false, off = false;
        for (int i = 0; i < 40; i++)
        {
            Host.Wait(1.0f / 60.0f);
            on |= InGameScreen.Instance.radiactiveIcon.enabled;
            off |= !InGameScreen.Instance.radiactiveIcon.enabled;
        }
        Assert.True(on && off);

        // Once released, the car stands still; after 4 s the run goes on, and by 8 s the blocked
        // car has at least 999 damage and the run has ended.
        Host.Release(KeyCode.UpArrow);
        Host.Wait(4.0f);
        Assert.Equal(GameManager.GameStatus.During, Status);
        Host.Wait(4.0f);
        Assert.True(Game.carDamage >= 999);
        Assert.Equal(GameManager.GameStatus.Finish, Status);
    }

    [Fact]
    public void WastedBlastsTheNukeSavesTheScoreAndOpensTheResult()
    {
        Quiet();
        UseGear(g => Is(g, GearScript.SubCategory.Nuclear));
        StartRun();
        // A boss parked 8 units behind is within the nuke's reach when the run ends.
        EnemyCar near = Parked(Enemy.BossFoot, new Vector3(0, 0, -8));
        Host.Wait(1.0f);
        // Damage equal to carResistance ends the run; the score is saved under PlayerScore, the
        // wasted sprite is shown, the big explosion appears under the car and the boss dies.
        Game.carDamage = Car.carResistance;
        Host.Wait(0.05f);
        Assert.Equal(GameManager.GameStatus.Finish, Status);
        Assert.Equal(Game.playerScore, PlayerPrefs.GetInt("PlayerScore"));
        Assert.Same(InGameScreen.Instance.wastedSprite, InGameScreen.Instance.wastedImg.sprite);
        string blast = ParticleManager.Instance.particles[(int)ParticleManager.Type.CarBigExplosion].name + "(Clone)";
        Assert.Contains(Car.GetComponentsInChildren<ParticleSystem>(), p => p.name == blast);
        Assert.True(near.IsDead);
        // After 1.5 s the game runs in slow motion, with timeScale below 0.5, and about 3 s later
        // the Result screen opens.
        Host.Wait(1.5f);
        Assert.True(Time.timeScale < 0.5f);
        Host.Wait(3.0f);
        Assert.Equal(GameScreens.Result, ScreenManager.Instance.currentScreen.screenType);
    }

    [Fact]
    public void BustedAfterTheEmpsOneRescue()
    {
        Quiet();
        UseGear(g => Is(g, GearScript.SubCategory.EMP));
        StartRun();
        Crawl();
        // A car 8 units ahead of a crawling car; after the busted time plus half a second the run
        // goes on, because the EMP fires and leaves at least 60 damage on that car.
        EnemyCar first = Parked(Enemy.CommonA, new Vector3(0, 0, 8));
        Host.Wait(GameParams.bustedTime + 0.5f);
        Assert.Equal(GameManager.GameStatus.During, Status);
        Assert.True(first.CarDamage >= 60);

        // With a second car beside the player, the run survives the busted time plus 4 s but ends
        // within 2 more, with the busted sprite shown and the score saved.
        Parked(Enemy.CommonA, new Vector3(8, 0, 0));
        Host.Wait(GameParams.bustedTime + 4.0f);
        Assert.Equal(GameManager.GameStatus.During, Status);
        Host.Wait(2.0f);
        Assert.Equal(GameManager.GameStatus.Finish, Status);
        Assert.Same(InGameScreen.Instance.bustedSprite, InGameScreen.Instance.wastedImg.sprite);
        Assert.Equal(Game.playerScore, PlayerPrefs.GetInt("PlayerScore"));
        Host.Wait(4.5f);
        Assert.Equal(GameScreens.Result, ScreenManager.Instance.currentScreen.screenType);
    }

    [Fact]
    public void SpawnersPlaceCarsAheadTeleportAndReset()
    {
        Quiet();
        EnemyRandomSpawner spawner = Object.FindObjectOfType<EnemyRandomSpawner>();
        spawner.enabled = true;
        // The chance starts at zero and grows by 100 per attempt, one attempt per second, so no
        // car may exist at 1.2 s but one must appear within the next 5 s, 40 to 135 units away.
        spawner.SpawnOnce = true;
        spawner.SpawnAttemptTime = 1.0f;
        spawner.SpawnPercentage = 0.0f;
        spawner.SpawnPercentageIncreasePerAttempt = 100.0f;
        // The list is emptied and refilled with one CommonA, so every spawn is that kind.
        spawner.Enemies.Clear();
        spawner.Enemies.Add(new EnemyRandomSpawner.EnemySpawn { EnemyToSpawn = Enemy.CommonA });
        EnemyManager.Instance.ResetEnemies();
        StartRun();
        Crawl();
        Host.Wait(1.2f);
        Assert.Empty(Object.FindObjectsOfType<EnemyCar>());
        EnemyCar car = NextCar();
        Assert.InRange(Dist(car, Car), 40.0f, 135.0f);

        // Far away: taken back to the pool and placed ahead again.
        car.transform.position += new Vector3(300.0f, 0, 0);
        // Within 0.05 s the far car must be gone from the scene, then placed ahead again even
        // though SpawnOnce is set.
        Host.Wait(0.05f);
        Assert.Empty(Object.FindObjectsOfType<EnemyCar>());
        car = NextCar();
        Assert.InRange(Dist(car, Car), 40.0f, 135.0f);

        // ResetEnemies removes every car at once; then driving onto a trigger spawner must place
        // exactly as many cars as its Enemies list holds.
        EnemyManager.Instance.ResetEnemies();
        Assert.Empty(Object.FindObjectsOfType<EnemyCar>());
        EnemyTriggerSpawner trigger = Object.FindObjectOfType<EnemyTriggerSpawner>();
        Car.transform.position = trigger.transform.position;
        Host.Wait(0.1f);
        Assert.Equal(trigger.Enemies.Count, Object.FindObjectsOfType<EnemyCar>().Length);
    }

    [Fact]
    public void EnemyCarsTakeImpactsAndExplodeOnce()
    {
        Quiet();
        StartRun();
        // Driving into a DeathBuggy parked 8 units ahead must deal more than carBaseDamage.
        EnemyCar car = Parked(Enemy.DeathBuggy, new Vector3(0, 0, 8));
        Host.Press(KeyCode.UpArrow);
        Host.Wait(1.0f);
        Assert.True(car.CarDamage > Car.carBaseDamage);

        int destroyed = 0;
        EnemyCar.CarDestroyedHandler count = e => destroyed++;
        EnemyCar.CarDestroyed += count;
        int score = Game.playerScore;
        // Full damage and then 10 more: CarDestroyed fires once, the score rises by 55 once, and
        // the car takes the exploded material.
        car.AddDamage(car.CarMaxDamage);
        car.AddDamage(10);
        EnemyCar.CarDestroyed -= count;
        Assert.True(car.IsDead);
        Assert.Equal(1, destroyed);
        Assert.Equal(score + 55, Game.playerScore);
        Assert.Same(Game.explodedMaterial, car.Renderer.sharedMaterial);

        // A second freeze holds like the first; two slips in a row leave the grip as it was.
        EnemyCar other = Parked(Enemy.CommonA, new Vector3(20, 0, 0));
        Host.Wait(0.1f);
        float drag = other.Rigidbody.angularDrag;
        // The first freeze is released within 1.2 s; the second pair is still held at 0.5 s, and 2
        // s later the angular drag must equal the value read before the first slip.
        other.CarStop();
        other.ChangeDir(1.0f, true);
        Host.Wait(1.2f);
        Assert.Equal(RigidbodyConstraints.None, other.Rigidbody.constraints);
        other.CarStop();
        other.ChangeDir(1.0f, true);
        Host.Wait(0.5f);
        Assert.NotEqual(RigidbodyConstraints.None, other.Rigidbody.constraints);
        Host.Wait(2.0f);
        Assert.Equal(drag, other.Rigidbody.angularDrag);
    }

    [Fact]
    public void APedestrianFacesThePlayerAndDiesWhenHit()
    {
        Quiet();
        StartRun();
        // Spawned with its AI on, 6 units to the side and 6 ahead, the pedestrian must turn its
        // Graphics to within one degree of the player on the flat plane within 0.1 s.
        EnemyCar car = Spawn(Enemy.Man, new Vector3(6, 0, 6));
        Man man = car.GetComponent<Man>();
        Host.Wait(0.1f);
        Vector3 toPlayer = Car.transform.position - man.transform.position;
        toPlayer.y = 0;
        Assert.True(Vector3.Angle(man.Graphics.transform.forward, toPlayer) < 1.0f);

        // Putting the player's car on the pedestrian kills it, hides its graphics and plays the
        // Death effect.
        Car.transform.position = man.transform.position;
        Host.Wait(0.1f);
        Assert.True(car.IsDead);
        Assert.False(man.Graphics.activeSelf);
        Assert.True(man.Death.isPlaying);
    }

    [Fact]
    public void TheWormFollowsAttacksAndKills()
    {
        Quiet();
        Worm worm = Object.FindObjectOfType<Worm>();
        // A one-second reload keeps the waits short, and a counter is attached to the static
        // KaijuAttack event.
        worm.ReloadAttackTime = 1.0f;
        int attacks = 0;
        Action count = () => attacks++;
        Worm.KaijuAttack += count;
        StartRun();
        // In the worm's first area but without enough stars, the worm stays kinematic.
        Car.transform.position = worm.AreaTriggers[0].transform.position;
        Host.Wait(0.5f);
        Assert.True(worm.Rigidbody.isKinematic);

        Game.playerScore = worm.StairsRequiredToSpawn * GameParams.scorePerStar;
        Host.Wait(0.5f);
        Assert.False(worm.Rigidbody.isKinematic);
        // Within 3 s exactly one attack happens, the deadly trigger is on and the run ends.
        Host.Wait(3.0f);
        Assert.Equal(1, attacks);
        Assert.True(worm.DeadlyTrigger.TriggerEnabled);
        Assert.Equal(GameManager.GameStatus.Finish, Status);
        // Back to following, then the next attack (in the wasted slow motion).
        Host.Wait(25.0f);
        // The handler is removed before the assertion, so a failing count leaves no handler
        // attached to the static event.
        Worm.KaijuAttack -= count;
        Assert.Equal(2, attacks);
    }

    [Fact]
    public void TheHelicopterChasesAndTilts()
    {
        Quiet();
        StartRun();
        // A helicopter 60 units ahead must close to within 50 units in 3 s and tilt its Graphics
        // by more than a degree.
        EnemyCar heli = Spawn(Enemy.Helicopter, new Vector3(0, 0, 60));
        FlyingVeichle fly = heli.GetComponent<FlyingVeichle>();
        Quaternion start = fly.Graphics.transform.rotation;
        Host.Wait(3.0f);
        Assert.True(Dist(heli, Car) < 50.0f);
        Assert.True(Quaternion.Angle(start, fly.Graphics.transform.rotation) > 1.0f);
    }

    [Fact]
    public void EnemyGunsAndMinesHitThePlayer()
    {
        Quiet();
        StartRun();
        Crawl();
        // A Gargantua's rocket flies to the player's car from the side and hits it, not a wheel.
        EnemyCar launcher = Parked(Enemy.Gargantua, new Vector3(-29.8f, 0, 0));
        // Waiting the launcher's cooldown plus 3 s must raise carDamage by at least the launcher's
        // damage.
        EnemyGearScript rpg = launcher.GetComponentInChildren<EnemyGearScript>();
        int before = Game.carDamage;
        Host.Wait(rpg.cooldown + 3.0f);
        Assert.True(Game.carDamage >= before + rpg.damage);

        // After Host.StartGame, the spawners are silenced and a new run is started before the next
        // check.
        Host.StartGame();
        Quiet();
        StartRun();
        Crawl();
        // The index of the first enemyCarMesh prefab with an SMG, inactive children included, is
        // cast straight to Enemy for the spawn.
        int armed = Array.FindIndex(ItemManager.Instance.enemyCarMesh, p => p != null
            && p.GetComponentsInChildren<EnemyGearScript>(true).Any(g => g.subCategory == EnemyGearScript.SubCategory.SMG));
        Assert.True(armed >= 0);
        // Close beside the player, so the gun's shots must clear its own box.
        EnemyCar car = Parked((Enemy)armed, new Vector3(2.6f, 0, 0));
        EnemyGearScript gun = car.GetComponentInChildren<EnemyGearScript>();
        Host.Wait(gun.cooldown + 1.0f);
        Assert.True(Game.carDamage >= gun.damage);

        // A Leviathan drops a mine behind it; the player's car that runs into it takes its damage.
        car.gameObject.SetActive(false);
        EnemyCar layer = Parked(Enemy.Leviathan, new Vector3(0, 0, 30));
        Host.Wait(layer.GetComponentInChildren<EnemyGearScript>().cooldown + 1.0f);
        GameObject mine = GameObject.Find("EnemyMine");
        Assert.True(mine != null);
        before = Game.carDamage;
        Car.transform.position = mine.transform.position;
        Host.Wait(0.1f);
        Assert.True(Game.carDamage > before);

        // Both come in ordinary runs: the Leviathan on the Desert, the Gargantua on Winter.
        foreach (Enemy boss in new[] { Enemy.Leviathan, Enemy.Gargantua })
        {
            Host.StartGame();
            // Only the Gargantua needs the Winter scene; each pass drives for up to 90 s, checking
            // every second for the boss.
            if (boss == Enemy.Gargantua)
            {
                Game.ChangeScene(GameManager.GameScene.Winter);
                Host.Wait(1.0f);
            }
            StartRun();
            Host.Press(KeyCode.UpArrow);
            for (int i = 0; i < 90 && !Object.FindObjectsOfType<EnemyCar>().Any(c => c.carId == boss); i++)
            {
                Host.Wait(1.0f);
            }
            Assert.Contains(Object.FindObjectsOfType<EnemyCar>(), c => c.carId == boss);
        }
    }

    [Fact]
    public void PlayerGearFiresDropsAndBoosts()
    {
        Quiet();
        // A gun and a launcher, far from the world's origin: the rocket flies to the car it was
        // aimed at, off the car's axis, so it leaves over a wheel, and its blast pushes the car on.
        foreach (GearScript.SubCategory sub in new[] { GearScript.SubCategory.SMG, GearScript.SubCategory.RPGLauncher })
        {
            // Each pass starts a new run with the gear and moves the car 200 units along x; an
            // enemy 14 back and 14 to the side must take at least the gear's damage.
            UseGear(g => Is(g, sub));
            StartRun();
            Crawl();
            GearScript gun = GearScript.Instance;
            Assert.Same(Car.transform, gun.transform.parent);
            Car.transform.position += new Vector3(200, 0, 0);
            EnemyCar car = Parked(Enemy.CommonA, new Vector3(-14, 0, -14));
            Host.Wait(gun.cooldown + 1.5f);
            Assert.True(car.CarDamage >= gun.damage);
            // Only the launcher's blast is checked for pushing the target beyond 25 units; for the
            // SMG, the first term passes the assert.
            Assert.True(sub == GearScript.SubCategory.SMG || Dist(car, Car) > 25.0f);
        }

        // With an enemy behind, the Smoke gear must leave a GearDrop after one cooldown.
        UseGear(g => Is(g, GearScript.SubCategory.Smoke));
        StartRun();
        Parked(Enemy.CommonA, new Vector3(0, 0, -20));
        Host.Wait(GearScript.Instance.cooldown + 0.2f);
        Assert.NotEmpty(Object.FindObjectsOfType<GearDrop>());

        // Nitro sets the max speed multiplier to nitroSpeedMultiplier after its cooldown, and 3 s
        // later it is back to 1.
        UseGear(g => Is(g, GearScript.SubCategory.Nitro));
        StartRun();
        Host.Wait(GearScript.Instance.cooldown + 0.2f);
        Assert.Equal(GameParams.nitroSpeedMultiplier, Car.CarController.MaxSpeedMultiplier);
        Host.Wait(3.0f);
        Assert.Equal(1.0f, Car.CarController.MaxSpeedMultiplier);

        // A Gear wakes on the socket it names.
        GameObject stunner = Object.Instantiate(Game.gearPrefabs.First(g => g != null && g.GetComponent<StunnerGear>() != null));
        Assert.Same(Car.sockets[(int)CarScript.Sockets.Top], stunner.transform.parent);
    }

    [Fact]
    public void TheCarWrapsAtTheBordersAndEnemiesShift()
    {
        Quiet();
        StartRun();
        SceneBorders borders = Object.FindObjectOfType<SceneBorders>();
        // The car starts one unit short of the Forward border with an enemy 30 behind; both move 2
        // units on, so the car crosses the border by one unit.
        Car.transform.position = new Vector3(0, 0, borders.Forward.position.z - 1.0f);
        EnemyCar car = Parked(Enemy.CommonA, new Vector3(0, 0, -30));
        Car.transform.position += new Vector3(0, 0, 2.0f);
        car.transform.position += new Vector3(0, 0, 2.0f);
        Host.Wait(0.02f);
        // Within 0.02 s, the car's z must equal Back plus Offset and the enemy must shift with it,
        // keeping the -30 gap to one decimal place.
        Assert.Equal(borders.Back.position.z + borders.Offset, Car.transform.position.z, 1);
        Assert.Equal(-30.0f, car.transform.position.z - Car.transform.position.z, 1);
    }

    [Fact]
    public void WorldObjectsReactAndComeBackOnANewRun()
    {
        Quiet();
        StartRun();
        // Touching a PhysicalObject wakes its rigidbody; touching an Explosive adds exactly
        // barrelDamage and deactivates the barrel.
        PhysicalObject box = Object.FindObjectOfType<PhysicalObject>();
        Vector3 boxStart = box.transform.position;
        Car.transform.position = box.transform.position;
        Host.Wait(0.1f);
        Assert.False(box.Rigidbody.isKinematic);

        Explosive barrel = Object.FindObjectOfType<Explosive>();
        int damage = Game.carDamage;
        Car.transform.position = barrel.transform.position;
        Host.Wait(0.1f);
        Assert.Equal(damage + GameParams.barrelDamage, Game.carDamage);
        Assert.False(barrel.gameObject.activeSelf);

        // On ice the wheels lose their grip: the car gathers speed far slower.
        Car.transform.position = Object.FindObjectOfType<IcePool>().transform.position;
        Car.Rigidbody.velocity = Vector3.zero;
        Host.Press(KeyCode.UpArrow);
        Host.Wait(0.5f);
        Host.Release(KeyCode.UpArrow);
        // Half a second of throttle from rest on ice must leave the speed between 0.1 and 2.
        Assert.InRange(Car.Rigidbody.velocity.magnitude, 0.1f, 2.0f);

        AcidPool acid = Object.FindObjectOfType<AcidPool>();
        // An enemy is parked on the acid pool with the player kept 6 units off in x and z; after
        // 1.1 s its damage must equal acidPoolDamage exactly, and the icon flag must be on.
        EnemyCar car = Parked(Enemy.CommonA, acid.transform.position - Car.transform.position);
        Car.transform.position = acid.transform.position + new Vector3(6, 0, 6);
        Host.Wait(1.1f);
        Assert.Equal(GameParams.acidPoolDamage, car.CarDamage);
        Assert.True(InGameScreen.Instance.showRadiactiveIcon);

        // Game.Init must restore the barrel, the box's kinematic state and its starting position.
        Game.Init();
        Assert.True(barrel.gameObject.activeSelf);
        Assert.True(box.Rigidbody.isKinematic);
        Assert.Equal(boxStart, box.transform.position);
    }

    [Fact]
    public void TheCameraFollowsOrbitsShakesAndFlashes()
    {
        Quiet();
        StartRun();
        Host.Press(KeyCode.UpArrow);
        Host.Wait(2.0f);
        CameraScript cam = CameraScript.Instance;
        Vector3 off = cam.transform.position - Car.transform.position;
        // While driving, the camera sits 30 to 60 units above the car, with its x offset at two
        // thirds of the height: off.y 45 gives off.x 30.
        Assert.InRange(off.y, 30.0f, 60.0f);
        Assert.Equal(off.y / 1.5f, off.x, 1);

        Host.Release(KeyCode.UpArrow);
        // Showoff, set by hand, makes the camera move more than half a unit in a second; During is
        // restored afterwards.
        GameManager.gameStatus = GameManager.GameStatus.Showoff;
        Vector3 before = cam.transform.position;
        Host.Wait(1.0f);
        Assert.True((cam.transform.position - before).magnitude > 0.5f);
        GameManager.gameStatus = GameManager.GameStatus.During;

        // Shake and flash must both be on at 0.5 s and both gone by 3 s.
        cam.CameraShake();
        cam.CameraFlash();
        Host.Wait(0.5f);
        Assert.True(cam.cameraShakeAmount > 0);
        Assert.True(cam.lightFlash.activeSelf);
        Host.Wait(2.5f);
        Assert.Equal(0, cam.cameraShakeAmount);
        Assert.False(cam.lightFlash.activeSelf);
    }

    [Fact]
    public void SpawnPointsAreasAndIdentifiersFollowTheMap()
    {
        // Changing to Winter from the map screen must load it, put the car on one of its spawn
        // points under Winter's root, register the worm area, and switch the snowstorm on and the
        // sandstorm off.
        Host.Click("InGameScreen.OpenMapScreen");
        Game.ChangeScene(GameManager.GameScene.Winter);
        Host.Wait(0.2f);
        Assert.Equal(GameManager.GameScene.Winter, GameManager.LoadedGameScene);
        Assert.Contains(SpawnPoints.Instance.Transforms, t => t.position == Car.transform.position);
        Assert.True(SpawnPoints.Instance.transform.IsChildOf(Game.sceneRoots[(int)GameManager.GameScene.Winter].transform));
        Assert.NotNull(GameArea.GameAreas[(int)GameArea.Area.Worm]);
        Assert.True(CameraScript.Instance.Snowstorm.enabled);
        Assert.False(CameraScript.Instance.Sandstorm.enabled);

        ObjectIdentifier id = Object.FindObjectOfType<ObjectIdentifier>();
        // Each identifier is registered under its own collider, and its type must match the type
        // mapped from its tag.
        Assert.Same(id, ObjectIdentifier.ObjectsIdentifiers[id.Collider]);
        Assert.Equal(ObjectIdentifier.TypeFromTag(id.tag), id.ObjectType);
    }

    [Fact]
    public void WheelTrailsGrowWhileDriving()
    {
        Quiet();
        StartRun();
        Host.Press(KeyCode.UpArrow);
        Host.Wait(1.0f);
        // After a second of driving, the first mesh under the object named Trails must hold at
        // least 8 non-zero vertices.
        MeshFilter trail = GameObject.Find("Trails").GetComponentInChildren<MeshFilter>();
        Assert.True(trail.sharedMesh.vertices.Count(v => v != Vector3.zero) >= 8);
    }
}

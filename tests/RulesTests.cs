/*
 * Checks the game's rules inside a started run by driving the live scene: each fact silences
 * random spawners with Quiet, starts a run, then places enemies, moves the player's car or sets
 * score and damage directly, and advances time with Host.Wait before asserting. The helpers and
 * the Game, Car and Status properties come from RunWorldTests through the static using, so the
 * usual order is Quiet, then UseGear if a gear is needed, then StartRun, then placement.
 */
using System.Linq;
using Example;
using UnityEngine;
using Xunit;
using Enemy = EnemyManager.Enemy;
using Object = UnityEngine.Object;
using static RunWorldTests;

/// <summary>
/// The rules under the run and the world: damage and health thresholds, spawn placement, the
/// worm's state changes and the gear fire cycle.
/// </summary>
public class RulesTests : GameTest
{
    /// <summary>
    /// Finds the single particle system under the car named after the prefab for the given type
    /// plus the "(Clone)" suffix Unity gives instantiated copies, and reports whether its emission
    /// is on; Single throws if there is none or more than one, so the check cannot pass by matching
    /// the wrong system.
    /// </summary>
    static bool Emitting(EnemyCar car, ParticleManager.Type type)
    {
        string name = ParticleManager.Instance.particles[(int)type].name + "(Clone)";
        return car.GetComponentsInChildren<ParticleSystem>().Single(p => p.name == name).emission.enabled;
    }

    [Fact]
    public void DamageCountsOnlyInARunAndSmokeAndDeathFollowHealth()
    {
        Quiet();
        EnemyCar car = Parked(Enemy.DeathBuggy, new Vector3(0, 0, 30));
        Host.Wait(0.1f);
        // Before StartRun even a huge hit must leave the car alive, since damage only counts
        // during a run.
        car.AddDamage(100000);
        Assert.False(car.IsDead);

        StartRun();
        int max = car.CarMaxDamage;
        int deaths = 0;
        car.OnDeath += () => deaths++;
        // With max = 100 as an example: 50 damage shows no white smoke, 51 turns it on, 76 (max *
        // 3 / 4 + 1) turns white off and black on, and 99 still leaves the car alive.
        car.SetDamage(max / 2, false);
        Assert.False(Emitting(car, ParticleManager.Type.CarWhiteSmoke));
        car.AddDamage(1);
        Assert.True(Emitting(car, ParticleManager.Type.CarWhiteSmoke));
        car.SetDamage(max * 3 / 4 + 1, false);
        Assert.False(Emitting(car, ParticleManager.Type.CarWhiteSmoke));
        Assert.True(Emitting(car, ParticleManager.Type.CarBlackSmoke));
        car.SetDamage(max - 1, false);
        Assert.False(car.IsDead);
        int score = Game.playerScore;
        car.AddDamage(1);
        // The hit after death must not fire OnDeath again or add score again, which the single
        // death and the one gain of 55 confirm.
        car.AddDamage(1);
        Assert.True(car.IsDead);
        Assert.False(Emitting(car, ParticleManager.Type.CarBlackSmoke));
        Assert.Equal(1, deaths);
        Assert.Equal(score + 55, Game.playerScore);

        EnemyCar shielded = Spawn(Enemy.CommonA, new Vector3(30, 0, 0));
        // With Invulnerabile set, a huge hit is expected to leave CarDamage at zero.
        shielded.Invulnerabile = true;
        shielded.AddDamage(100000);
        Assert.Equal(0, shielded.CarDamage);

        // The run ends exactly when carDamage reaches carResistance: one point short keeps the
        // status During, and the increment to the full value moves it to Finish within a short
        // wait.
        Game.carDamage = Car.carResistance - 1;
        Host.Wait(0.05f);
        Assert.Equal(GameManager.GameStatus.During, Status);
        Game.carDamage++;
        Host.Wait(0.05f);
        Assert.Equal(GameManager.GameStatus.Finish, Status);
    }

    [Fact]
    public void SpawnPointsAreOnTheGroundAwayFromCarsAndTriggerSpawnsAreSharedOnce()
    {
        Quiet();
        StartRun();
        // The search center is 60 units ahead along z, and a parked car sits exactly on it, so
        // every accepted point must keep more than 20 units from that car.
        Vector3 center = Car.transform.position + new Vector3(0, 0, 60);
        EnemyCar near = Parked(Enemy.CommonA, center - Car.transform.position);
        int placed = 0;
        // Placement returns a bool and may fail, so sixty tries are made and only one success is
        // needed; each success must face the player's car on the flat plane within one degree.
        for (int i = 0; i < 60; i++)
        {
            Vector3 p;
            Quaternion r;
            if (EnemyManager.Instance.WalkablePointToSpawn(center, Car.transform, out p, out r))
            {
                placed++;
                Assert.True((p - near.transform.position).magnitude > 20.0f);
                Vector3 look = Car.transform.position - p;
                look.y = 0;
                Assert.True(Vector3.Angle(r * Vector3.forward, look) < 1.0f);
            }
        }
        Assert.True(placed > 0);
        Vector3 q;
        Quaternion qr;
        // A center far off the map, with no transform to face, must return false.
        Assert.False(EnemyManager.Instance.WalkablePointToSpawn(new Vector3(100000, 0, 0), null, out q, out qr));

        EnemyTriggerSpawner first = Object.FindObjectOfType<EnemyTriggerSpawner>();
        first.SpawnOnce = true;
        // SpawnOnce is set before cloning, so the copy 40 units on carries it; crossing both must
        // still yield only one set of enemies.
        EnemyTriggerSpawner second = Object.Instantiate(first.gameObject, first.transform.position + new Vector3(0, 0, 40), Quaternion.identity).GetComponent<EnemyTriggerSpawner>();
        EnemyManager.Instance.ResetEnemies();
        Car.transform.position = first.transform.position;
        Host.Wait(0.1f);
        Car.transform.position = second.transform.position;
        Host.Wait(0.1f);
        Assert.Equal(first.Enemies.Count, Object.FindObjectsOfType<EnemyCar>().Length);
        // After a reset, the once-only spawner fires again, so ResetEnemies also rearms it.
        EnemyManager.Instance.ResetEnemies();
        Car.transform.position = first.transform.position;
        Host.Wait(0.1f);
        Assert.Equal(first.Enemies.Count, Object.FindObjectsOfType<EnemyCar>().Length);
    }

    [Fact]
    public void TheWormWaitsForStarsTeleportsWhenFarAndDropsOutOfTheArea()
    {
        Quiet();
        Worm worm = Object.FindObjectOfType<Worm>();
        StartRun();
        Car.transform.position = worm.AreaTriggers[0].transform.position;
        worm.transform.position = Car.transform.position + new Vector3(0, 0, 150);
        // One star short of StairsRequiredToSpawn, the worm stays kinematic and exactly where it
        // was put, 150 units away.
        Game.playerScore = (worm.StairsRequiredToSpawn - 1) * GameParams.scorePerStar;
        Host.Wait(0.3f);
        Assert.True(worm.Rigidbody.isKinematic);
        Assert.Equal(150.0f, Dist(worm, Car), 1);

        // At the full star count, the worm turns non-kinematic and is brought within 120 units of
        // the car.
        Game.playerScore = worm.StairsRequiredToSpawn * GameParams.scorePerStar;
        Host.Wait(0.3f);
        Assert.True(Dist(worm, Car) < 120.0f);
        Assert.False(worm.Rigidbody.isKinematic);

        // Moving 1000 units away takes the car out of the worm's area, and the worm turns
        // kinematic again.
        Car.transform.position += new Vector3(0, 0, 1000);
        Host.Wait(0.1f);
        Assert.True(worm.Rigidbody.isKinematic);
    }

    [Fact]
    public void GearFiresOnlyInRangeAndOnceACycle()
    {
        Quiet();
        UseGear(g => Is(g, GearScript.SubCategory.RPGLauncher));
        StartRun();
        GearScript rpg = GearScript.Instance;
        Crawl();
        // The target sits three ranges behind, out of reach, and is made invulnerable and
        // kinematic so it neither dies nor drifts while watched.
        EnemyCar car = Parked(Enemy.CommonA, new Vector3(0, 0, -rpg.distance * 3));
        car.Invulnerabile = true;
        car.Rigidbody.isKinematic = true;
        var rockets = new System.Collections.Generic.HashSet<GearMoveTowardsPlayer>();
        // Samples every 1/60 s and keeps every rocket ever seen, so a rocket that has already hit
        // and gone still counts once; two seconds, for example, means 120 waits.
        System.Action<float> watch = seconds =>
        {
            for (int i = 0; i < seconds * 60; i++)
            {
                Host.Wait(1.0f / 60.0f);
                rockets.UnionWith(Object.FindObjectsOfType<GearMoveTowardsPlayer>());
            }
        };
        // More than one cooldown with the target out of range must fire nothing and leave the gear
        // in Search.
        watch(rpg.cooldown + 0.5f);
        Assert.Empty(rockets);
        Assert.Equal(GearScript.FireSequence.Search, rpg.fireSequence);

        // After a long search the first rocket leaves at once, then one per cooldown.
        car.transform.position = Car.transform.position + new Vector3(0, 0, -rpg.distance);
        // Over 2.5 cooldowns, rockets leave at 0, 1 and 2 cooldowns, three in all; a fourth would
        // need a full 3.
        watch(rpg.cooldown * 2.5f);
        Assert.Equal(3, rockets.Count);

        // Back out of range, two more cooldowns add no rocket and the gear returns to Search.
        car.transform.position = Car.transform.position + new Vector3(0, 0, -rpg.distance * 3);
        watch(rpg.cooldown * 2.0f);
        Assert.Equal(3, rockets.Count);
        Assert.Equal(GearScript.FireSequence.Search, rpg.fireSequence);
    }
}

/*
 * Builds the first game scene entirely in code. Build creates each root object, then fills in the
 * fields its components read, using small helpers that each make one kind of thing: a socket, a
 * spawn point, a trigger zone, a solid box, a gear or enemy prefab, or a screen. Prefabs come from
 * EngineLoop.NewPrefab and are handed to managers as arrays whose indices carry meaning, such as
 * enemy enum values or gear ids. Screens collect into one list that reaches the ScreenManager only
 * after every screen is in it, and the modal and result prefabs are registered under Resources
 * paths. The only shared state is the Blank colour; everything else travels through return values
 * and the lists passed in.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using UnityStandardAssets.Vehicles.Car;
using Enemy = EnemyManager.Enemy;

namespace Example
{
    /// <summary>
    /// Scene 1, as its scene file would hold it: the managers, the player car, the ground, the two
    /// maps, the prefabs, the screens and the Resources prefabs. Objects are built inactive and
    /// wake root by root at the end, in the scene's order.
    /// </summary>
    public static class GameScene
    {
        /// <summary>
        /// White, used as the material colour for every Solid box the maps place.
        /// </summary>
        private static readonly Color Blank = Color.white;

        /// <summary>
        /// Roots are made first because later steps wire references between them: the maps go into
        /// GameManager.sceneRoots, and the camera's SunshineCamera goes to both GameManager and the
        /// in-game screen. Activation runs last, so no root is woken before its fields are set.
        /// </summary>
        public static void Build()
        {
            GameObject managers = Parts.Root("Managers");
            GameObject cameraGo = Parts.Root("Main Camera", typeof(Camera), typeof(AudioListener), typeof(SunshineCamera), typeof(Sunshine), typeof(CameraScript));
            GameObject car = Car();
            GameObject ground = Parts.Root("Ground", typeof(BoxCollider), typeof(ObjectIdentifier));
            // Both maps take the same five roles in order: common, often, rare, boss and
            // triggered. Desert's boss is Leviathan and Winter's is Gargantua, and EnemyPrefabs
            // gives both of them the heavier boss body.
            GameObject desert = Map("Desert", Enemy.CommonA, Enemy.Man, Enemy.DeathBuggy, Enemy.Leviathan, Enemy.FireWall);
            GameObject winter = Map("Winter", Enemy.CommonB, Enemy.Helicopter, Enemy.SoundBarrier, Enemy.Gargantua, Enemy.BossFoot);
            GameObject canvas = Parts.Root("Canvas", typeof(RectTransform));
            GameObject screens = Parts.Root("ScreenManager", typeof(ScreenManager));

            // Ground: a box on the Terrain layer whose top is y = 0.
            ground.layer = GameLayers.TerrainLayer.Value;
            ground.tag = "Terrain";
            BoxCollider groundBox = ground.GetComponent<BoxCollider>();
            // The box is 2 high with its centre at -1, so it spans y = -2 to 0. At 2000 across it
            // reaches 1000 each way from the origin, past the ±500 borders that each map sets.
            groundBox.size = new Vector3(2000f, 2f, 2000f);
            groundBox.center = new Vector3(0f, -1f, 0f);
            ground.GetComponent<ObjectIdentifier>().SetIdentifier();

            // Camera, with the weather effects in front of it.
            cameraGo.tag = "MainCamera";
            CameraScript cameraScript = cameraGo.GetComponent<CameraScript>();
            // Each of these references points at a component added by the Parts.Root call for the
            // camera, so changing that type list means changing these lines too.
            cameraScript._camera = cameraGo.GetComponent<Camera>();
            cameraScript.sunshineScript = cameraGo.GetComponent<Sunshine>();
            cameraScript.Sandstorm = Parts.Obj(cameraGo.transform, "Sandstorm", typeof(MeshRenderer)).GetComponent<MeshRenderer>();
            cameraScript.Sandstorm.sharedMaterial = Parts.Material("Sandstorm", new Color(0.9f, 0.7f, 0.4f, 1f));
            cameraScript.Snowstorm = Parts.Obj(cameraGo.transform, "Snowstorm", typeof(MeshRenderer)).GetComponent<MeshRenderer>();
            cameraScript.Snowstorm.sharedMaterial = Parts.Material("Snowstorm", Color.white);
            // LightFlash lives under the canvas, not the camera, and is switched off at once. It
            // therefore stays hidden even after the canvas root is woken at the end of Build.
            cameraScript.lightFlash = Parts.Ui(canvas.transform, "LightFlash", typeof(Image), typeof(CanvasGroup));
            cameraScript.lightFlashCanvas = cameraScript.lightFlash.GetComponent<CanvasGroup>();
            cameraScript.lightFlash.SetActive(false);

            // Managers, each on its own object; the EnemyManager last, as its pool wakes cars.
            GameManager gm = Manager<GameManager>(managers);
            gm.sunshineScript = cameraGo.GetComponent<SunshineCamera>();
            // Clips("Engine", 20) yields clips named Engine0 through Engine19.
            gm.engineSound = Clips("Engine", 20);
            gm.explodedMaterial = Parts.Material("Exploded", new Color(0.2f, 0.2f, 0.2f, 1f));
            // Slots 0 and 3 are null, Desert sits at 1 and Winter at 2, so code indexing this
            // array must use those positions. Winter is missing from the activation list at the
            // end, so Build never wakes it.
            gm.sceneRoots = new GameObject[] { null, desert, winter, null };
            gm.gearPrefabs = Gears();
            Manager<ItemManager>(managers).enemyCarMesh = EnemyPrefabs();
            ParticleManager particles = Manager<ParticleManager>(managers);
            // One particle prefab per ParticleManager.Type value, in the order Enum.GetValues
            // gives, which is sorted by value. The array index matches the value only when the
            // values run 0, 1, 2 without gaps.
            particles.particles = Prefabs<ParticleManager.Type>("Particle", typeof(ParticleSystem));
            particles.pCarTrails = EngineLoop.NewPrefab("CarTrails", typeof(ParticleSystem));
            SfxManager sfx = Manager<SfxManager>(managers);
            // The clip count follows the number of SfxManager.Type values, so adding a value adds
            // a clip named Sfx plus the new index.
            sfx.clips = Clips("Sfx", Enum.GetValues(typeof(SfxManager.Type)).Length);
            Parts.Fill(sfx);
            MusicManager music = Manager<MusicManager>(managers);
            music.tracks = Clips("Music", 3);
            Parts.Fill(music);
            Parts.Fill(Manager<TribalDrumsManager>(managers));
            Parts.Fill(Manager<AudioManager>(managers));
            Manager<UnlockableManager>(managers);
            Manager<GiftManager>(managers);
            Manager<NativeOSManager>(managers);
            // Prices are handed out in the key order of OilScreen.IdToData: the first key gets the
            // first price, the second key the next, and so on. With more than six keys,
            // prices[p++] throws IndexOutOfRangeException; with fewer, the later prices go unused.
            string[] prices = { "$0.99", "$1.99", "$3.99", "$7.99", "$14.99", "$24.99" };
            int p = 0;
            foreach (string id in OilScreen.IdToData.Keys)
            {
                AppStore.Store.SetCatalogPrice(id, prices[p++]);
            }
            // The array has one slot more than there are enemies. Slots 0 to SIZE-1 take the
            // sprite named after that enemy, and the extra last slot takes AnyEnemy. With three
            // enemies, slots 0, 1 and 2 are enemy sprites and slot 3 is AnyEnemy.
            var missionSprites = new Sprite[(int)Enemy.SIZE + 1];
            for (int i = 0; i < missionSprites.Length; i++)
            {
                missionSprites[i] = Parts.Sprite(i < (int)Enemy.SIZE ? ((Enemy)i).ToString() : "AnyEnemy");
            }
            Manager<MissionManagerV2>(managers).missionSprites = missionSprites;
            Manager<BundleManager>(managers);
            Manager<OilDrop>(managers);
            Manager<EveryplayManager>(managers);
            Manager<FPSDisplay>(managers);
            EnemyManager enemies = Manager<EnemyManager>(managers);
            // Sized by Enemy.SIZE, so every enemy type, including any added later, gets a count of
            // two.
            enemies.enemiesToInstantiate = new int[(int)Enemy.SIZE];
            for (int i = 0; i < enemies.enemiesToInstantiate.Length; i++)
            {
                enemies.enemiesToInstantiate[i] = 2;
            }

            // Screens under the canvas, inactive until shown; modals above them.
            var screenList = new List<ScreenManager.ScreenTypeToGameScreen>();
            InGame(canvas, screenList, cameraGo.GetComponent<SunshineCamera>());
            MapSelection(canvas, screenList);
            OilSelection(canvas, screenList);
            // Screen runs this lambda after the component exists but before Parts.Fill, so the
            // fields set here are already in place when Fill runs.
            Screen<FreeGiftScreen>(canvas, screenList, GameScreens.FreeGift, s =>
            {
                s.freeGiftPanel = Parts.Ui(s.transform, "freeGiftPanel").transform;
                s.oilDrop = EngineLoop.NewPrefab("OilDrop", typeof(RectTransform), typeof(Image));
                s.returnButton = Parts.Button(s.transform, "FreeGiftScreen.GoBack");
            });
            Screen<ShopScreen>(canvas, screenList, GameScreens.Shop, s =>
            {
                Parts.Button(s.transform, "ShopScreen.SelectGear 8");
                Parts.Button(s.transform, "ShopScreen.SelectGear 11");
                Parts.Button(s.transform, "ShopScreen.OilButton");
                Parts.Button(s.transform, "ShopScreen.BackButton");
            });
            Screen<SettingsScreen>(canvas, screenList, GameScreens.Settings, s =>
            {
                Parts.Button(s.transform, "SettingsScreen.ToggleMute");
                Parts.Button(s.transform, "SettingsScreen.ToggleBatterySaver");
                Parts.Button(s.transform, "SettingsScreen.BackButton");
            });
            // With a null wire, Screen skips the callback and only adds the component, fills it
            // and lists it.
            Screen<ReloadScreen>(canvas, screenList, GameScreens.Reload, null);
            ScreenManager sm = screens.GetComponent<ScreenManager>();
            sm.canvasRoot = canvas;
            // The Modals object is made after every screen, so it is their later sibling under the
            // same canvas.
            sm.modal = Parts.Ui(canvas.transform, "Modals");
            sm.Screens = screenList;
            ResourcePrefabs();

            // Roots wake in this fixed order: managers first, then camera, ground, car and the
            // Desert map, then the canvas and the ScreenManager. Winter and the Resources prefabs
            // are not in the list, so Build does not wake them.
            foreach (GameObject root in new[] { managers, cameraGo, ground, car, desert, canvas, screens })
            {
                root.SetActive(true);
            }
        }

        private static T Manager<T>(GameObject managers) where T : Component
        {
            // Each manager gets its own child of Managers, named after its type. The returned
            // component is the one just added, so callers can set its fields straight away.
            return Parts.Obj(managers.transform, typeof(T).Name, typeof(T)).GetComponent<T>();
        }

        private static AudioClip[] Clips(string name, int count)
        {
            // Names are the given name plus an index from 0: Clips("Music", 3) asks Parts.Clip for
            // Music0, Music1 and Music2. A count of 0 gives an empty array.
            var clips = new AudioClip[count];
            for (int i = 0; i < count; i++)
            {
                clips[i] = Parts.Clip(name + i);
            }
            return clips;
        }

        /// <summary>One placeholder prefab per value of an enum, named after it.</summary>
        private static GameObject[] Prefabs<TEnum>(string prefix, params Type[] components)
        {
            Array values = Enum.GetValues(typeof(TEnum));
            var prefabs = new GameObject[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                // The name joins the prefix with the enum value's name, for example Particle plus
                // the first Type name.
                prefabs[i] = EngineLoop.NewPrefab(prefix + values.GetValue(i), components);
            }
            return prefabs;
        }

        // ---- The player car ----

        private static GameObject Car()
        {
            GameObject car = Parts.Root("PlayerCar", typeof(Rigidbody), typeof(BoxCollider), typeof(CarController),
                typeof(CarUserControl), typeof(CarScript), typeof(BustedSensor));
            car.layer = GameLayers.CarsLayer.Value;
            car.tag = "Player";
            // The box is 2 wide, 1 high and 4 long with its centre at 0.5. It therefore spans y 0
            // to 1 and z -2 to 2 around the car's origin.
            car.GetComponent<Rigidbody>().mass = 1000f;
            BoxCollider box = car.GetComponent<BoxCollider>();
            box.size = new Vector3(2f, 1f, 4f);
            box.center = new Vector3(0f, 0.5f, 0f);
            Parts.Obj(car.transform, "CarMesh", typeof(MeshRenderer)).GetComponent<MeshRenderer>().sharedMaterial = Parts.Material("PlayerCar", Color.red);
            // The 3D name tag over the car, sized for the language.
            FontSizeFixes tag = Parts.Obj(car.transform, "NameTag", typeof(TextMesh), typeof(FontSizeFixes)).GetComponent<FontSizeFixes>();
            // Each language gets its own scale figure for the TextMesh label: 0.1 for European,
            // 0.08 for Russian and 0.12 for Chinese.
            tag.textLabel = tag.GetComponent<TextMesh>();
            tag.europeanFontSizeFix = 0.1f;
            tag.russianFontSizeFix = 0.08f;
            tag.chineseFontSizeFix = 0.12f;

            // Sockets go into CarScript.sockets in the order Front, SideL, SideR, Rear, Center,
            // Top. Front and Rear at ±2.2 sit just past the body's ±2 ends, and Top at 1.5 is 0.5
            // above the 1 m roof.
            var sockets = new[]
            {
                Socket(car, "FrontSocket", 0f, 0.8f, 2.2f), Socket(car, "SideSocketL", -1.2f, 0.8f, 0f),
                Socket(car, "SideSocketR", 1.2f, 0.8f, 0f), Socket(car, "RearSocket", 0f, 0.8f, -2.2f),
                Socket(car, "CenterSocket", 0f, 0.8f, 0f), Socket(car, "TopSocket", 0f, 1.5f, 0f),
            };
            car.GetComponent<CarScript>().sockets = sockets;

            CarController controller = car.GetComponent<CarController>();
            string[] wheels = { "WheelFL", "WheelFR", "WheelRL", "WheelRR" };
            // i % 2 picks the side and i < 2 picks the end. WheelFL (i = 0) lands at (-0.8, 0.3,
            // 1.3) and WheelRR (i = 3) at (0.8, 0.3, -1.3). The 0.4 wide trigger reaches x = 1.0
            // at most, and the 0.7 long one reaches z = 1.65, inside the 2 m half length.
            for (int i = 0; i < wheels.Length; i++)
            {
                GameObject wheel = Parts.Obj(car.transform, wheels[i], typeof(WheelCollider), typeof(BoxCollider), typeof(WheelEffects), typeof(WheelTrailRenderer));
                // Within the body's box, so a shot at the car meets the body before a wheel.
                wheel.transform.localPosition = new Vector3(i % 2 == 0 ? -0.8f : 0.8f, 0.3f, i < 2 ? 1.3f : -1.3f);
                BoxCollider trigger = wheel.GetComponent<BoxCollider>();
                trigger.isTrigger = true;
                trigger.size = new Vector3(0.4f, 0.7f, 0.7f);
                wheel.GetComponent<WheelTrailRenderer>().Material = Parts.Material("Trail", Color.black);
                // Assigns by index, so m_WheelColliders must already hold at least four slots,
                // taken in the order FL, FR, RL, RR.
                controller.m_WheelColliders[i] = wheel.GetComponent<WheelCollider>();
            }
            return car;
        }

        /// <summary>
        /// Uses localPosition, so a socket's offset is relative to the car and moves with it,
        /// unlike Point, which sets a world position.
        /// </summary>
        private static Transform Socket(GameObject car, string name, float x, float y, float z)
        {
            Transform t = Parts.Obj(car.transform, name).transform;
            t.localPosition = new Vector3(x, y, z);
            return t;
        }

        // ---- Maps ----

        private static GameObject Map(string name, Enemy common, Enemy often, Enemy rare, Enemy boss, Enemy triggered)
        {
            // One map root holds spawn points, borders, area triggers, three random spawners, a
            // trigger spawner, two pools, three props and the Worm. Enemy roles come in as
            // parameters, so both maps share this layout and differ only in enemies.
            GameObject map = Parts.Root(name);
            Transform t = map.transform;

            SpawnPoints spawn = Parts.Obj(t, "SpawnPoints", typeof(SpawnPoints)).GetComponent<SpawnPoints>();
            // Three spawn points at world (0, 0), (40, -30) and (-40, 20), all at ground height.
            spawn.Transforms = new[] { Point(spawn.transform, "Spawn0", 0f, 0f), Point(spawn.transform, "Spawn1", 40f, -30f), Point(spawn.transform, "Spawn2", -40f, 20f) };

            SceneBorders borders = Parts.Obj(t, "SceneBorders", typeof(SceneBorders)).GetComponent<SceneBorders>();
            // The four borders mark a square 1000 m across, centred on the origin and inside the
            // 2000 m ground.
            borders.Left = Point(borders.transform, "Left", -500f, 0f);
            borders.Right = Point(borders.transform, "Right", 500f, 0f);
            borders.Forward = Point(borders.transform, "Forward", 0f, 500f);
            borders.Back = Point(borders.transform, "Back", 0f, -500f);

            GameArea area = Parts.Obj(t, "GameArea", typeof(GameArea)).GetComponent<GameArea>();
            area.SelectedArea = GameArea.Area.Worm;
            // Two 60 m trigger zones at (150, 150) and (-150, 150). The Worm is later placed at
            // (150, 150), inside the first of them.
            area.AreaTriggers = new[] { Area(area.transform, "AreaTrigger0", 150f, 150f), Area(area.transform, "AreaTrigger1", -150f, 150f) };

            EnemyRandomSpawner randomSpawner = Parts.Obj(t, "EnemyRandomSpawner", typeof(EnemyRandomSpawner)).GetComponent<EnemyRandomSpawner>();
            // Across the three spawners, the attempt time grows from 3 to 8 to 15, and the
            // starting percentage falls from 60 to 50 to 30. Only this first spawner picks between
            // two enemies, the common and the often ones.
            randomSpawner.SpawnAttemptTime = 3f;
            randomSpawner.SpawnPercentage = 60f;
            randomSpawner.SpawnPercentageIncreasePerAttempt = 20f;
            randomSpawner.Enemies = new List<EnemyRandomSpawner.EnemySpawn>
            {
                new EnemyRandomSpawner.EnemySpawn { EnemyToSpawn = common }, new EnemyRandomSpawner.EnemySpawn { EnemyToSpawn = often },
            };
            EnemyRandomSpawner rareSpawner = Parts.Obj(t, "EnemyRandomSpawnerRare", typeof(EnemyRandomSpawner)).GetComponent<EnemyRandomSpawner>();
            // SpawnOnce is set only on the rare spawner; the other two keep the component's
            // default.
            rareSpawner.SpawnOnce = true;
            rareSpawner.SpawnAttemptTime = 8f;
            rareSpawner.SpawnPercentage = 50f;
            rareSpawner.SpawnPercentageIncreasePerAttempt = 25f;
            rareSpawner.Enemies = new List<EnemyRandomSpawner.EnemySpawn> { new EnemyRandomSpawner.EnemySpawn { EnemyToSpawn = rare } };
            EnemyRandomSpawner bossSpawner = Parts.Obj(t, "EnemyRandomSpawnerBoss", typeof(EnemyRandomSpawner)).GetComponent<EnemyRandomSpawner>();
            bossSpawner.SpawnAttemptTime = 15f;
            bossSpawner.SpawnPercentage = 30f;
            bossSpawner.SpawnPercentageIncreasePerAttempt = 20f;
            bossSpawner.Enemies = new List<EnemyRandomSpawner.EnemySpawn> { new EnemyRandomSpawner.EnemySpawn { EnemyToSpawn = boss } };

            // A 30 m square trigger at (0, 120). Its spawn target is made under the map, not under
            // the zone, 50 m further on at (0, 170).
            GameObject triggerGo = Zone(t, "EnemyTriggerSpawner", 0f, 120f, 30f, typeof(EnemyTriggerSpawner));
            EnemyTriggerSpawner triggerSpawner = triggerGo.GetComponent<EnemyTriggerSpawner>();
            triggerSpawner.Enemies = new List<EnemyTriggerSpawner.EnemySpawn>
            {
                new EnemyTriggerSpawner.EnemySpawn { EnemyToSpawn = triggered, Target = Point(t, "TriggerSpawnTarget", 0f, 170f) },
            };

            // A bitwise OR of the player-car and enemy-car layer masks, so the pools and props
            // below react to both kinds of car.
            int cars = GameLayers.CarsLayer.Mask | GameLayers.EnemyCarsLayer.Mask;
            IcePool ice = Zone(t, "IcePool", 60f, 0f, 20f, typeof(MeshRenderer), typeof(IcePool)).GetComponent<IcePool>();
            ice.Renderer = ice.GetComponent<MeshRenderer>();
            ice.InteractionMask = cars;
            // Only the acid pool gets an ObjectIdentifier; the ice pool has none, so it is left
            // out of the SetIdentifier loop below.
            AcidPool acid = Zone(t, "AcidPool", -60f, 30f, 20f, typeof(MeshRenderer), typeof(AcidPool), typeof(ObjectIdentifier)).GetComponent<AcidPool>();
            acid.Renderer = acid.GetComponent<MeshRenderer>();
            acid.InteractionMask = cars;
            acid.tag = "AcidPool";

            GameObject crate = Solid(t, "PhysicalObject", 30f, 60f, typeof(Rigidbody), typeof(PhysicalObject), typeof(ObjectIdentifier));
            crate.tag = "Destructable";
            // The crate starts kinematic, so physics does not move it until isKinematic is turned
            // off. Its PhysicalObject keeps the Rigidbody and renderer for that.
            crate.GetComponent<Rigidbody>().isKinematic = true;
            PhysicalObject physical = crate.GetComponent<PhysicalObject>();
            physical.Rigidbody = crate.GetComponent<Rigidbody>();
            physical.Renderer = crate.GetComponent<MeshRenderer>();
            physical.InteractionMask = cars;

            GameObject barrel = Solid(t, "Explosive", -30f, 70f, typeof(Explosive), typeof(ObjectIdentifier));
            barrel.tag = "Explosives";
            Explosive explosive = barrel.GetComponent<Explosive>();
            explosive.Renderer = barrel.GetComponent<MeshRenderer>();
            explosive.InteractionMask = cars;

            GameObject wall = Solid(t, "Wall", 90f, -90f, typeof(ObjectIdentifier));
            wall.tag = "Undestructable";
            // The wall has no behaviour component; only its tag and the Undestructable layer set
            // it apart.
            wall.layer = GameLayers.UndestructableLayer.Value;
            // SetIdentifier runs once for each of the four props, after their tags and layers are
            // set.
            foreach (ObjectIdentifier id in new[] { acid.GetComponent<ObjectIdentifier>(), crate.GetComponent<ObjectIdentifier>(), barrel.GetComponent<ObjectIdentifier>(), wall.GetComponent<ObjectIdentifier>() })
            {
                id.SetIdentifier();
            }

            // Called last, after the area triggers exist, because the Worm copies
            // area.AreaTriggers.
            Worm(t, area);
            return map;
        }

        private static Transform Point(Transform parent, string name, float x, float z)
        {
            Transform p = Parts.Obj(parent, name).transform;
            // Sets a world position with y = 0, so each point lies on the ground's top face
            // wherever its parent sits.
            p.position = new Vector3(x, 0f, z);
            return p;
        }

        /// <summary>A trigger box standing on the ground.</summary>
        private static GameObject Zone(Transform parent, string name, float x, float z, float size, params Type[] components)
        {
            // The BoxCollider is added first, then the extra components, so
            // GetComponent<BoxCollider> below finds this box.
            GameObject go = Parts.Obj(parent, name, typeof(BoxCollider));
            Parts.Add(go, components);
            go.transform.position = new Vector3(x, 0f, z);
            BoxCollider box = go.GetComponent<BoxCollider>();
            box.isTrigger = true;
            // The box is 2 high with its centre at 1.1, so it spans y = 0.1 to 2.1, clearing the
            // ground's top at 0 by 0.1. The size is the side of the square footprint: 20 gives 20
            // by 20.
            box.size = new Vector3(size, 2f, size);
            box.center = new Vector3(0f, 1.1f, 0f);
            return go;
        }

        /// <summary>A solid 2 m box standing on the ground.</summary>
        private static GameObject Solid(Transform parent, string name, float x, float z, params Type[] components)
        {
            GameObject go = Parts.Obj(parent, name, typeof(BoxCollider), typeof(MeshRenderer));
            Parts.Add(go, components);
            go.transform.position = new Vector3(x, 0f, z);
            BoxCollider box = go.GetComponent<BoxCollider>();
            // The same lift as Zone: y = 0.1 to 2.1, but solid rather than a trigger. Each box
            // gets its own material named after the object, all in Blank.
            box.size = new Vector3(2f, 2f, 2f);
            box.center = new Vector3(0f, 1.1f, 0f);
            go.GetComponent<MeshRenderer>().sharedMaterial = Parts.Material(name, Blank);
            return go;
        }

        private static AreaTrigger Area(Transform parent, string name, float x, float z)
        {
            // Every area trigger is a 60 m square zone.
            return Zone(parent, name, x, z, 60f, typeof(AreaTrigger)).GetComponent<AreaTrigger>();
        }

        private static void Worm(Transform map, GameArea area)
        {
            GameObject go = Parts.Obj(map, "Worm", typeof(Rigidbody), typeof(CapsuleCollider), typeof(Worm));
            go.transform.position = new Vector3(150f, 0f, 150f);
            Worm worm = go.GetComponent<Worm>();
            worm.Rigidbody = go.GetComponent<Rigidbody>();
            worm.Collider = go.GetComponent<CapsuleCollider>();
            // The NavMeshAgent lives on a child named Agent, not on the Worm's own object, which
            // carries the Rigidbody and capsule.
            worm.Agent = Parts.Obj(go.transform, "Agent", typeof(NavMeshAgent)).GetComponent<NavMeshAgent>();
            worm.Agent.speed = 20f;
            worm.Graphics = Parts.Obj(go.transform, "Graphics", typeof(Animator)).GetComponent<Animator>();
            worm.TrailParticles = Parts.Obj(go.transform, "TrailParticles", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            worm.AreaParticles = Parts.Obj(go.transform, "AreaParticles", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            GameObject deadly = Parts.Obj(go.transform, "DeadlyTrigger", typeof(BoxCollider), typeof(DeadlyTrigger));
            BoxCollider box = deadly.GetComponent<BoxCollider>();
            box.isTrigger = true;
            // The side is twice AttackArea, read from the Worm's field as it stands when the
            // component is added: with AttackArea 10 the box is 20 by 20. A height of 4 around a
            // centre of 2.1 spans y = 0.1 to 4.1.
            box.size = new Vector3(worm.AttackArea * 2f, 4f, worm.AttackArea * 2f);
            box.center = new Vector3(0f, 2.1f, 0f);
            worm.DeadlyTrigger = deadly.GetComponent<DeadlyTrigger>();
            // new List copies the elements, so later changes to the area.AreaTriggers array do not
            // reach the Worm's list.
            worm.AreaTriggers = new List<AreaTrigger>(area.AreaTriggers);
            // Fill runs after every explicit field is set.
            Parts.Fill(worm);
        }

        // ---- Prefabs ----

        /// <summary>An enemy prefab for every EnemyManager.Enemy, by index.</summary>
        private static GameObject[] EnemyPrefabs()
        {
            // One prefab per enum index from 0 to SIZE-1, so enemyCarMesh[(int)enemy] is that
            // enemy's prefab.
            var prefabs = new GameObject[(int)Enemy.SIZE];
            for (int i = 0; i < prefabs.Length; i++)
            {
                var id = (Enemy)i;
                // The boss flag drives mass, box size and resistance; only these three enemies
                // count as bosses.
                bool boss = id == Enemy.Gargantua || id == Enemy.Leviathan || id == Enemy.BossFoot;
                GameObject go = EngineLoop.NewPrefab("Enemy" + id, typeof(Rigidbody), typeof(BoxCollider), typeof(AudioSource),
                    typeof(CarController), typeof(CarAIControl), typeof(EnemyCar));
                go.layer = GameLayers.EnemyCarsLayer.Value;
                go.tag = "Enemy";
                go.GetComponent<Rigidbody>().mass = boss ? 3000f : 1000f;
                BoxCollider box = go.GetComponent<BoxCollider>();
                box.size = boss ? new Vector3(3f, 2f, 6f) : new Vector3(2f, 1f, 4f);
                // The centre is half the height, so the box's bottom sits at the origin: 0.5 for a
                // normal car, 1 for a boss.
                box.center = new Vector3(0f, box.size.y * 0.5f, 0f);
                Parts.Obj(go.transform, "CarMesh", typeof(MeshRenderer)).GetComponent<MeshRenderer>().sharedMaterial = Parts.Material("Enemy" + id, Color.grey);
                EnemyCar car = go.GetComponent<EnemyCar>();
                // Read as: boss → 150, otherwise Man → 1, otherwise 40.
                car.CarResistance = boss ? 150 : id == Enemy.Man ? 1 : 40;
                car.CarStartThrust = 0;
                car.DamageWithWall = true;

                if (id == Enemy.Man)
                {
                    // Man's box is a trigger, so it does not push cars physically. Its
                    // CarController is capped at a top speed of 3, and it neither uses particles
                    // nor teleports.
                    box.isTrigger = true;
                    Man man = Parts.Add(go, typeof(Man)).GetComponent<Man>();
                    man.Car = car;
                    man.PhysicCollider = box;
                    man.Graphics = Parts.Obj(go.transform, "Graphics");
                    go.GetComponent<CarController>().m_Topspeed = 3f;
                    Parts.Fill(man);
                    car.UseParticles = false;
                    car.TeleportCar = false;
                }
                else if (id == Enemy.Helicopter)
                {
                    FlyingVeichle heli = Parts.Add(go, typeof(FlyingVeichle)).GetComponent<FlyingVeichle>();
                    heli.Rigidbody = go.GetComponent<Rigidbody>();
                    heli.Agent = Parts.Obj(go.transform, "Agent", typeof(NavMeshAgent)).GetComponent<NavMeshAgent>();
                    heli.Graphics = Parts.Obj(go.transform, "Graphics");
                    heli.Agent.speed = 30f;
                    heli.Force = 40000f;
                    // The helicopter's CarAIControl is switched off; FlyingVeichle moves it
                    // instead, with an agent speed of 30 and a force of 40000.
                    go.GetComponent<CarAIControl>().enabled = false;
                    car.UseParticles = false;
                }
                else if (id == Enemy.FireWall)
                {
                    // FireWall's flamethrower has damage 1, distance 15 and a 2 s cooldown, with
                    // its own effect child because no particle is passed.
                    car._enemyGear = EnemyGear(go, EnemyGearScript.SubCategory.Flamethrower, 1, 15, 2f, null);
                }
                else if (id == Enemy.BossFoot)
                {
                    car._enemyGear = EnemyGear(go, EnemyGearScript.SubCategory.SMG, 2, 20, 1f, null);
                    // High over its long box, so shots aimed down at a car beside it clear the box.
                    car._enemyGear.transform.localPosition = new Vector3(0f, 6f, 0f);
                }
                else if (id == Enemy.Gargantua)
                {
                    // Gargantua's rocket has a 6 high trigger and a speed of 1, and is passed in
                    // as the clone prefab.
                    GameObject rocket = Rocket("EnemyRocket", 6f);
                    rocket.GetComponent<GearMoveTowardsPlayer>().speed = 1f;
                    car._enemyGear = EnemyGear(go, EnemyGearScript.SubCategory.RPGLauncher, 20, 30, 4f, rocket);
                }
                else if (id == Enemy.Leviathan)
                {
                    // The mine is a trigger with its centre at 0.6, damage 15, persistence 10 and
                    // explosion set.
                    GameObject mine = EngineLoop.NewPrefab("EnemyMineDrop", typeof(BoxCollider), typeof(EnemyGearDrop));
                    mine.GetComponent<BoxCollider>().isTrigger = true;
                    mine.GetComponent<BoxCollider>().center = new Vector3(0f, 0.6f, 0f);
                    mine.GetComponent<EnemyGearDrop>().damage = 15;
                    mine.GetComponent<EnemyGearDrop>().persistence = 10f;
                    mine.GetComponent<EnemyGearDrop>().explosion = true;
                    // Its own mines, dropped under it, leave it whole.
                    car.FriendlyFire = false;
                    car._enemyGear = EnemyGear(go, EnemyGearScript.SubCategory.Mines, 15, 25, 3f, mine);
                    // Raises the gear's persistence from EnemyGear's 5 to 10, matching the mine
                    // drop's own value.
                    car._enemyGear.GetComponent<EnemyGearScript>().persistence = 10f;
                }
                // Parts.Auto runs after every field of the prefab is set, once per enemy.
                Parts.Auto(car);
                prefabs[i] = go;
            }
            return prefabs;
        }

        /// <summary>
        /// A projectile whose trigger reaches down to the roofs of the cars it flies over; the
        /// player's flies lower, and its trigger stays above the player's own wheels.
        /// </summary>
        private static GameObject Rocket(string name, float height)
        {
            GameObject rocket = EngineLoop.NewPrefab(name, typeof(BoxCollider), typeof(GearMoveTowardsPlayer));
            BoxCollider box = rocket.GetComponent<BoxCollider>();
            box.isTrigger = true;
            // The centre is left at zero, so the trigger spans height/2 above and below the
            // rocket's origin: a height of 6 gives ±3, and 3 gives ±1.5.
            box.size = new Vector3(1f, height, 2f);
            return rocket;
        }

        private static GameObject EnemyGear(GameObject car, EnemyGearScript.SubCategory weapon, int damage, int distance, float cooldown, GameObject particle)
        {
            GameObject go = Parts.Obj(car.transform, "Enemy" + weapon, typeof(AudioSource), typeof(EnemyGearScript));
            // On the roof, high enough that its shots clear the car's own box.
            go.transform.localPosition = new Vector3(0f, car.GetComponent<BoxCollider>().size.y + 0.5f, 0f);
            EnemyGearScript gear = go.GetComponent<EnemyGearScript>();
            gear.subCategory = weapon;
            gear.gearRate = EnemyGearScript.GearRate.OneSec;
            gear.damage = damage;
            gear.distance = distance;
            gear.cooldown = cooldown;
            gear.fireRadius = 5;
            gear.fireBullets = 3;
            gear.persistence = 5f;
            gear.sound = go.GetComponent<AudioSource>();
            // Guns show and hide an effect of their own; launchers and droppers clone a prefab.
            gear.particle = particle != null ? particle : Parts.Obj(go.transform, weapon + "Effect", typeof(ParticleSystem));
            return go;
        }

        /// <summary>Gear prefabs at the ActiveGear ids (0: none).</summary>
        private static GameObject[] Gears()
        {
            // Of 22 slots, 0 means no gear, 1 to 19 are filled below, and 20 and 21 stay null.
            var gears = new GameObject[22];
            gears[1] = Gear("FrontSaw", GearScript.Category.Contact, GearScript.SubCategory.NA, GearScript.GearSocketPos.Front, 20, 0f);
            gears[1].GetComponent<GearScript>().protection = 50;
            gears[2] = Gear("Laser", GearScript.Category.Fire, GearScript.SubCategory.Laser, GearScript.GearSocketPos.Top, 5, 1f);
            gears[3] = Gear("RPG", GearScript.Category.Fire, GearScript.SubCategory.RPGLauncher, GearScript.GearSocketPos.Top, 30, 3f);
            gears[4] = Gear("Sniper", GearScript.Category.Fire, GearScript.SubCategory.SniperRifle, GearScript.GearSocketPos.Top, 40, 4f);
            gears[5] = Gear("Flamethrower", GearScript.Category.Fire, GearScript.SubCategory.Flamethrower, GearScript.GearSocketPos.Front, 2, 2f);
            gears[6] = Gear("Oil", GearScript.Category.Drop, GearScript.SubCategory.Oil, GearScript.GearSocketPos.Rear, 0, 3f);
            gears[7] = Gear("Mines", GearScript.Category.Drop, GearScript.SubCategory.Mines, GearScript.GearSocketPos.Rear, 30, 3f);
            gears[8] = Gear("Smoke", GearScript.Category.Drop, GearScript.SubCategory.Smoke, GearScript.GearSocketPos.Rear, 0, 3f);
            gears[9] = Gear("Fallout", GearScript.Category.Drop, GearScript.SubCategory.Fallout, GearScript.GearSocketPos.Rear, 5, 3f);
            gears[10] = Gear("Barrels", GearScript.Category.Drop, GearScript.SubCategory.Barrel, GearScript.GearSocketPos.Center, 30, 5f);
            gears[11] = Gear("Nitro", GearScript.Category.Trigger, GearScript.SubCategory.Nitro, GearScript.GearSocketPos.Rear, 0, 5f);
            gears[12] = Gear("Emp", GearScript.Category.Trigger, GearScript.SubCategory.EMP, GearScript.GearSocketPos.Top, 0, 0f);
            gears[13] = Gear("Nuclear", GearScript.Category.Trigger, GearScript.SubCategory.Nuclear, GearScript.GearSocketPos.Top, 100, 0f);
            gears[14] = Gear("SMG", GearScript.Category.Fire, GearScript.SubCategory.SMG, GearScript.GearSocketPos.Top, 3, 1f);
            gears[15] = Gear("Shotgun", GearScript.Category.Fire, GearScript.SubCategory.Shotgun, GearScript.GearSocketPos.Front, 8, 2f);
            gears[16] = Gear("Waterlauncher", GearScript.Category.Fire, GearScript.SubCategory.Waterlauncher, GearScript.GearSocketPos.Top, 1, 2f);
            gears[17] = Gear("Spikes", GearScript.Category.Drop, GearScript.SubCategory.NA, GearScript.GearSocketPos.Rear, 10, 3f);

            // The effect gears carry a plain GearScript too, as every gear the run's end asks for.
            GameObject stunner = Gear("Stunner", GearScript.Category.Contact, GearScript.SubCategory.NA, GearScript.GearSocketPos.Top, 0, 0f);
            Parts.Add(stunner, typeof(StunnerGear));
            stunner.GetComponent<BoxCollider>().isTrigger = true;
            stunner.GetComponent<BoxCollider>().size = new Vector3(30f, 4f, 30f);
            StunnerGear stun = stunner.GetComponent<StunnerGear>();
            stun.CarSocket = CarScript.Sockets.Top;
            stun.AudioClip = Parts.Clip("Stun");
            stun.Particles = Parts.Obj(stunner.transform, "Particles", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            gears[18] = stunner;

            // Also Contact, so its box stays enabled at the default size; the modifier adds speed
            // and acceleration ×1.3, resistance +20 and impact damage +10.
            GameObject stats = Gear("Engine", GearScript.Category.Contact, GearScript.SubCategory.NA, GearScript.GearSocketPos.Center, 0, 0f);
            Parts.Add(stats, typeof(CarStatsModifierGear));
            CarStatsModifierGear modifier = stats.GetComponent<CarStatsModifierGear>();
            modifier.CarSocket = CarScript.Sockets.Center;
            modifier.MaxSpeedMultiplier = 1.3f;
            modifier.AccelMultiplier = 1.3f;
            modifier.AdditiveResistance = 20;
            modifier.AdditiveImpactDamage = 10;
            gears[19] = stats;
            return gears;
        }

        private static GameObject Gear(string name, GearScript.Category category, GearScript.SubCategory sub, GearScript.GearSocketPos socket, int damage, float cooldown)
        {
            GameObject go = EngineLoop.NewPrefab(name, typeof(BoxCollider), typeof(AudioSource), typeof(GearScript));
            go.GetComponent<BoxCollider>().isTrigger = true;
            // Only contact gear touches with its box; on a gun it would burst the gun's own rockets.
            go.GetComponent<BoxCollider>().enabled = category == GearScript.Category.Contact;
            GearScript gear = go.GetComponent<GearScript>();
            gear.category = category;
            gear.subCategory = sub;
            gear.gearSocketPos = socket;
            gear.gearDamageType = GearScript.GearDamageType.Hit;
            gear.gearRate = GearScript.GearRate.OneSec;
            gear.damage = damage;
            gear.distance = 20;
            gear.cooldown = cooldown;
            gear.fireRadius = 20;
            gear.fireBullets = 3;
            gear.persistence = 5f;
            gear.projectileSpeed = 1f;
            gear.sound = go.GetComponent<AudioSource>();
            Parts.Obj(go.transform, name + "Mount");
            // Branch order: Drop gear clones a drop prefab, the RPG clones a 3 high rocket, and
            // every other non-Contact gear, including Trigger ones like Nitro, Emp and Nuclear,
            // gets two line effects. Contact gear gets no particle.
            if (category == GearScript.Category.Drop)
            {
                gear.particle = Drop(name, sub);
            }
            else if (sub == GearScript.SubCategory.RPGLauncher)
            {
                gear.particle = Rocket("Rocket", 3f);
            }
            else if (category != GearScript.Category.Contact)
            {
                // Each effect gets its own red material, named after the gear with a 2 added for
                // the second, so the two never share one.
                gear.particle = Parts.Obj(go.transform, name + "Effect", typeof(ParticleSystem), typeof(LineRenderer));
                gear.particle.GetComponent<LineRenderer>().material = Parts.Material(name, Color.red);
                gear.secondParticle = Parts.Obj(go.transform, name + "Effect2", typeof(ParticleSystem), typeof(LineRenderer));
                gear.secondParticle.GetComponent<LineRenderer>().material = Parts.Material(name + "2", Color.red);
            }
            return go;
        }

        /// <summary>A drop left by drop gear: trigger box, inactive until dropped.</summary>
        private static GameObject Drop(string name, GearScript.SubCategory sub)
        {
            GameObject drop;
            // Barrels drop as physics bodies with a Rigidbody and a solid box. Every other drop is
            // a 4 by 2 by 4 trigger with a particle system.
            if (sub == GearScript.SubCategory.Barrel)
            {
                drop = EngineLoop.NewPrefab(name + "Drop", typeof(Rigidbody), typeof(BoxCollider), typeof(GearDropPhysics));
                drop.GetComponent<GearDropPhysics>().Item = DropItem.Item.Barrel;
            }
            else
            {
                drop = EngineLoop.NewPrefab(name + "Drop", typeof(BoxCollider), typeof(ParticleSystem), typeof(GearDrop));
                drop.GetComponent<BoxCollider>().isTrigger = true;
                drop.GetComponent<BoxCollider>().size = new Vector3(4f, 2f, 4f);
                DropItem.Item item;
                // Parses the subcategory name into DropItem.Item, case-sensitively: Oil becomes
                // DropItem.Item.Oil if that name exists. Spikes pass NA, which becomes
                // default(DropItem.Item), the zero value, unless DropItem.Item has an NA member.
                drop.GetComponent<GearDrop>().Item = Enum.TryParse(sub.ToString(), out item) ? item : default(DropItem.Item);
            }
            // The prefab is left inactive, so clones start inactive too.
            drop.SetActive(false);
            return drop;
        }

        // ---- Screens ----

        private static T Screen<T>(GameObject canvas, List<ScreenManager.ScreenTypeToGameScreen> list, GameScreens type, Action<T> wire) where T : GameScreen
        {
            GameObject go = Parts.Ui(canvas.transform, typeof(T).Name);
            // Deactivated before the component is added, so Unity does not call its Awake while
            // the wiring is still incomplete.
            go.SetActive(false);
            T screen = Parts.Add(go, typeof(T)).GetComponent<T>();
            if (wire != null)
            {
                wire(screen);
            }
            Parts.Fill(screen);
            // Pairs the screen with its GameScreens value; the list order follows the order of the
            // Screen calls.
            list.Add(new ScreenManager.ScreenTypeToGameScreen { ScreenType = type, GameScreen = screen });
            return screen;
        }

        private static void InGame(GameObject canvas, List<ScreenManager.ScreenTypeToGameScreen> list, SunshineCamera sunshine)
        {
            Screen<InGameScreen>(canvas, list, GameScreens.InGame, s =>
            {
                // The same SunshineCamera instance that GameManager.sunshineScript holds.
                s.sunshineScript = sunshine;
                s.logo = Parts.Ui(s.transform, "logo", typeof(Image));
                s.startButtons = Parts.Ui(s.transform, "startButtons");
                // The start title is a localised label: its position and size follow the language.
                Text title = Parts.Ui<Text>(s.startButtons.transform, "titleTxt");
                FontFixes move = Parts.Add(title.gameObject, typeof(FontFixes)).GetComponent<FontFixes>();
                move.textRect = title.rectTransform;
                // The height shift per language is 0 for European, -4 for Russian and 6 for
                // Chinese; font sizes are 40, 34 and 44.
                move.europeanFontHeightFix = 0f;
                move.russianFontHeightFix = -4f;
                move.chineseFontHeightFix = 6f;
                FontSizeFixesUI size = Parts.Add(title.gameObject, typeof(FontSizeFixesUI)).GetComponent<FontSizeFixesUI>();
                size.textLabel = title;
                size.europeanFontSizeFix = 40;
                size.russianFontSizeFix = 34;
                size.chineseFontSizeFix = 44;
                Parts.Button(s.startButtons.transform, "InGameScreen.StartGame");
                // Keeps the Image of the map and cars buttons; the start, weapons and options
                // buttons are not stored.
                s.selectMapBtnImg = Parts.Button(s.startButtons.transform, "InGameScreen.OpenMapScreen").GetComponent<Image>();
                s.selectItemBtnImg = Parts.Button(s.startButtons.transform, "InGameScreen.OpenCarsScreen").GetComponent<Image>();
                Parts.Button(s.startButtons.transform, "InGameScreen.OpenWeaponsScreen");
                Parts.Button(s.startButtons.transform, "InGameScreen.OpenOptionsScreen");
                s.startMissions = Parts.Ui(s.transform, "startMissions", typeof(StartMissionsManager));
                Parts.Fill(s.startMissions.GetComponent<StartMissionsManager>());
                s.driveInfo = Parts.Ui(s.transform, "driveInfo");
                s.scoreTxt = Parts.Ui<Text>(s.driveInfo.transform, "scoreTxt");
                s.scoreRectTransform = s.scoreTxt.rectTransform;
                s.cashTxt = Parts.Ui<Text>(s.driveInfo.transform, "cashTxt");
                s.cashRectTransform = s.cashTxt.rectTransform;
                s.radiactiveIcon = Parts.Ui<Image>(s.driveInfo.transform, "radiactiveIcon");
                Parts.Button(s.driveInfo.transform, "InGameScreen.PauseButton");
                s.wastedScreen = Parts.Ui(s.transform, "wastedScreen");
                s.wastedBg = Parts.Ui<Image>(s.wastedScreen.transform, "wastedBg");
                s.wastedImg = Parts.Ui<Image>(s.wastedScreen.transform, "wastedImg");
                s.wastedTransform = s.wastedImg.transform;
                // The overlay colour runs from fully transparent black to dark red at 0.6 alpha.
                s.wastedStartColor = new Color(0f, 0f, 0f, 0f);
                s.wastedEndColor = new Color(0.5f, 0f, 0f, 0.6f);
                s.wastedSprite = Parts.Sprite("Wasted");
                s.bustedSprite = Parts.Sprite("Busted");
                s.wastedSpriteChinese = Parts.Sprite("WastedZh");
                s.bustedSpriteChinese = Parts.Sprite("BustedZh");
                s.inGameLayer = Parts.Ui(s.transform, "inGameLayer");
                s.oilDropFinalPos = Parts.Ui(s.inGameLayer.transform, "oilDropFinalPos").transform;
            });
        }

        private static void MapSelection(GameObject canvas, List<ScreenManager.ScreenTypeToGameScreen> list)
        {
            Screen<MapScreen>(canvas, list, GameScreens.MapSelection, s =>
            {
                s.DragTherehsold = 50;
                s.OffColor = new Color(0.5f, 0.5f, 0.5f, 1f);
                s.Background = Parts.Ui<Image>(s.transform, "Background");
                s.ScrollRect = Parts.Ui<ScrollRect>(s.transform, "ScrollRect");
                // The cast relies on Parts.Ui giving UI objects a RectTransform; the same panel
                // becomes the scroll content.
                s.Panel = (RectTransform)Parts.Ui(s.ScrollRect.transform, "Panel").transform;
                s.ScrollRect.content = s.Panel;
                // Elements keeps the order of Maps: Desert first, then Winter.
                s.Elements = new[] { Parts.Ui<Image>(s.Panel, "DesertElement"), Parts.Ui<Image>(s.Panel, "WinterElement") };
                s.PlayButton = Parts.Button(s.transform, "MapScreen.ButtonPressed");
                s.Maps = new List<MapScreen.MapData>
                {
                    new MapScreen.MapData { Name = "Desert", Description = "Sand, dunes and the worm", BackgroundColor = new Color(0.85f, 0.6f, 0.3f, 1f), Scene = GameManager.GameScene.Desert },
                    new MapScreen.MapData { Name = "Winter", Description = "Snow and ice", BackgroundColor = new Color(0.7f, 0.8f, 0.95f, 1f), Scene = GameManager.GameScene.Winter },
                };
            });
        }

        private static void OilSelection(GameObject canvas, List<ScreenManager.ScreenTypeToGameScreen> list)
        {
            Screen<OilScreen>(canvas, list, GameScreens.OilSelection, s =>
            {
                s.LayoutGroup = (RectTransform)Parts.Ui(s.transform, "LayoutGroup").transform;
                var elements = new List<OilScreen.OilElement>();
                // The same IdToData key order as the price loop in Build. elements.Count is read
                // before each Add, so buttons and price fields are numbered 0, 1, 2 and onward.
                foreach (string id in OilScreen.IdToData.Keys)
                {
                    Button buy = Parts.Button(s.LayoutGroup, "OilScreen.BuyOilButtonPressed " + elements.Count);
                    elements.Add(new OilScreen.OilElement { BundleId = id, PriceField = Parts.Ui<Text>(buy.transform, "price" + elements.Count) });
                }
                s.OilElements = elements.ToArray();
                Parts.Button(s.transform, "OilScreen.GoBackButton");
            });
        }

        /// <summary>Resources prefabs: the modals and the Result screen that ScreenManager loads.</summary>
        private static void ResourcePrefabs()
        {
            GameObject pause = EngineLoop.NewPrefab("ModalPause", typeof(RectTransform), typeof(ModalPause));
            ModalPause p = pause.GetComponent<ModalPause>();
            Transform pt = pause.transform;
            p.Buttons = new[]
            {
                Parts.Ui<Text>(Parts.Button(pt, "ModalPause.DismissButton").transform, "resumeLabel"),
                Parts.Ui<Text>(Parts.Button(pt, "ModalPause.RestartGame").transform, "restartLabel"),
            };
            // Buttons[0] is the resume label and Buttons[1] the restart label, matching their
            // order in the array.
            p.Buttons[0].text = "RESUME";
            p.Buttons[1].text = "RESTART";
            // Three skip buttons numbered 0 to 2, matching the three scroll rects and mission
            // texts below.
            p.missionsSkipBtn = new Button[3];
            for (int i = 0; i < 3; i++)
            {
                p.missionsSkipBtn[i] = Parts.Button(pt, "ModalPause.OpenSkipModal " + i);
            }
            p.modalSkip = Parts.Ui(pt, "modalSkip");
            p.skipModalWatchBtn = Parts.Button(p.modalSkip.transform, "ModalPause.SkipWatchingVideo");
            p.skipModalPayBtn = Parts.Button(p.modalSkip.transform, "ModalPause.SkipPayingCoins");
            Parts.Button(p.modalSkip.transform, "ModalPause.CloseSkipModal");
            p.costToSkipTxt = Parts.Ui<Text>(p.modalSkip.transform, "costToSkipTxt");
            // Hidden only after its buttons and text are built inside it.
            p.modalSkip.SetActive(false);
            p.ScrollRects = new ScrollRect[3];
            p.missionsText = new Text[3];
            for (int i = 0; i < 3; i++)
            {
                p.ScrollRects[i] = Parts.Ui<ScrollRect>(pt, "missionScroll" + i);
                p.missionsText[i] = Parts.Ui<Text>(p.ScrollRects[i].transform, "missionsText" + i);
                // Each scroll rect's content is its own mission text's RectTransform.
                p.ScrollRects[i].content = p.missionsText[i].rectTransform;
            }
            p.modalSoon = Parts.Ui(pt, "modalSoon");
            p.timeToNewMissionsTxt = Parts.Ui<Text>(p.modalSoon.transform, "timeToNewMissionsTxt");
            Parts.Fill(p);
            // Modals go under ModalScreens/ and the result screen under GameScreens/; these paths
            // are the keys the prefabs are fetched by.
            Resources.Register("ModalScreens/ModalPause", pause);

            GameObject share = EngineLoop.NewPrefab("ModalShare", typeof(RectTransform), typeof(ModalShare));
            ModalShare m = share.GetComponent<ModalShare>();
            m.btnFacebook = Parts.Button(share.transform, "ModalShare.ShareScreenshotOnFB");
            m.btnTwitter = Parts.Button(share.transform, "ModalShare.ShareScreenshotOnTwitter");
            // Three share buttons are stored; the dismiss button is made but not kept.
            m.btnEveryplay = Parts.Button(share.transform, "ModalShare.OpenEveryplayHud");
            Parts.Button(share.transform, "ModalShare.DismissButton");
            Resources.Register("ModalScreens/ModalShare", share);

            GameObject result = EngineLoop.NewPrefab("Result", typeof(RectTransform), typeof(ResultScreen));
            ResultScreen r = result.GetComponent<ResultScreen>();
            r.freeGiftButton = Parts.Button(result.transform, "ResultScreen.FreeGiftButton");
            Parts.Button(result.transform, "ResultScreen.RestartButton");
            Parts.Button(result.transform, "ResultScreen.ShareButton");
            // Fill runs after the gift button is assigned, as with the other screens.
            Parts.Fill(r);
            Resources.Register("GameScreens/Result", result);
        }
    }
}

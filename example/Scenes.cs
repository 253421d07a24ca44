/*
 * Builds the whole world the game's scripts run in, without scene files. Boot calls Register,
 * which names the three layers, registers the skin models as resources, creates the item and hole
 * prefabs into static fields, and registers BuildMainMenu and BuildCity as scene builders; it then
 * logs in with the given record and loads MainMenu. BuildCity reads those prefab fields, so
 * Register has to run before the City scene is loaded. Items and holes are built through
 * HolePrefab, MovingItemPrefab and StandingItemPrefab, which share Item and Sphere; scene objects
 * are plain GameObjects from Make with their components' fields set by hand.
 */
using System;
using System.Collections.Generic;
using Gravity;
using Gravity.ColorRoad;
using Gravity.DataBinding;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The project's settings, prefabs and the two scenes, built from the game's components with
/// their inspector values set as the scene files would.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Holes and their sensors go on HoleLayer, a hole's targetLayer is FallingLayer, and the east
    /// wall sits on WallLayer; SetLayerName gives each its name so LayerMask.LayerToName, as used
    /// by inspect, can show it.
    /// </summary>
    public const int WallLayer = 8;
    public const int HoleLayer = 9;
    public const int FallingLayer = 10;

    /// <summary>
    /// What happens before the main menu: the settings, prefabs and scenes are registered, the
    /// client logs in, the boot scene's reward record (kept across every scene load) is made and
    /// the main menu is loaded.
    /// </summary>
    public static void Boot(PlayerRecord record)
    {
        // Register comes first so the scene builders are known when LoadScene asks for MainMenu;
        // Login then fills PlayerCharacter and BagManager from the record through
        // ClientService.Apply. RewardGetter is made before any scene loads, and one Host step
        // follows the load before Main reads commands.
        Register();
        ClientService.Instance.Login(new GameServer(record));
        Make("RewardGetter").AddComponent<RewardGetter>();
        UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
        Host.Step();
    }

    static void Register()
    {
        Host.SetLayerName(WallLayer, "Wall");
        Host.SetLayerName(HoleLayer, "Hole");
        Host.SetLayerName(FallingLayer, "Falling");
        // Blank placeholder models of the hole skins: in a round and in the menu preview.
        for (int i = 0; i < 6; i++)
        {
            // Six avatar models, Avatar0 to Avatar5, each a prefab holding only a PlayerItem.
            Host.RegisterResource("BlackHoles/BlackHole/Avatar" + i, Host.CreatePrefab("Avatar" + i, go => go.AddComponent<PlayerItem>()));
        }
        foreach (var name in new[] { "Classic", "Flame", "Ocean", "Galaxy" })
        {
            // The four named skins are registered under BlackHoles/ with their own name, such as
            // BlackHoles/Flame.
            Host.RegisterResource("BlackHoles/" + name, Host.CreatePrefab(name, go => go.AddComponent<PlayerItem>()));
        }
        // Walkers, cars and standing items carry their assets' ids: a new player has not unlocked
        // the Runner, the Bus or the Pine.
        walkers = new[] { MovingItemPrefab("Walker", false, 1, 2, 1.5f, "person_01"), MovingItemPrefab("Runner", false, 1, 3, 2.5f, "person_02") };
        // The smallest items: even a level-1 EnemyController, which takes only what is below its level, takes walkers.
        walkers[0].GetComponent<ItemInfo>().eatLevel = 0;
        // Cars: Taxi at level 2 with score 5, Bus at level 2 with score 6; MovingItemPrefab gives
        // them a collider of radius 0.6 against 0.3 for walkers, and no Animator.
        cars = new[] { MovingItemPrefab("Taxi", true, 2, 5, 3f, "car_01"), MovingItemPrefab("Bus", true, 2, 6, 2.5f, "car_02") };
        // Trees are level 1 with score 3, and are handed only to StandingItemRevive in BuildCity.
        trees = new[] { StandingItemPrefab("Palm", "tree_01"), StandingItemPrefab("Pine", "tree_02") };
        // Only the player's hole gets a real Camera: a child 12 up and 10 back, tilted 50 degrees
        // down, tagged MainCamera and set as currentCamera.
        player = HolePrefab<PlayerController>("PlayerHole", "Player", hole =>
        {
            var camera = Make("Camera", hole.transform, 0, 12, -10);
            camera.tag = "MainCamera";
            camera.transform.localRotation = Quaternion.Euler(50, 0, 0);
            camera.AddComponent<Camera>();
            hole.currentCamera = camera;
        });
        // Robots get the rival HUD and a move speed of 3 from RobotParts; their ranges are given
        // as Vector2 pairs, such as targetLockRange (2, 4).
        normalRobot = HolePrefab<NormalRobot>("NormalRobot", "Enemy", robot =>
        {
            RobotParts(robot);
            robot.targetLockRange = new Vector2(2, 4);
            robot.attackWeight = 0.5f;
        });
        hardRobot = HolePrefab<HardRobot>("HardRobot", "Enemy", robot =>
        {
            RobotParts(robot);
            robot.targetLockRange = new Vector2(2, 4);
            robot.attackLockRange = new Vector2(2, 3);
            robot.lockPlayerRange = new Vector2(3, 5);
            robot.closeTargetWeight = 0.5f;
            robot.attackWeight = 0.5f;
        });
        // Because configure runs last in HolePrefab, these settings replace its defaults: the
        // enemy hole targets items, enemies and the player rather than items only. Its camera is a
        // bare object with no Camera component, and its search range is a trigger sphere whose
        // radius, 8, is also stored in searchRangeRadius; EnemySearchArea on that object passes
        // its trigger entries to the EnemyController.
        enemyHole = HolePrefab<EnemyController>("EnemyHole", "Enemy", enemy =>
        {
            RivalHud(enemy, out enemy.canvas, out enemy.enemyNameText, out enemy.iconBg, out enemy.iconStar);
            enemy.moveSpeed = 3f;
            enemy.currentCamera = Make("Camera", enemy.transform, 0, 12, -10);
            enemy.targetTags = new[] { "Item", "Enemy", "Player" };
            enemy.initTime = 2f;
            var range = Make("SearchRange", enemy.transform);
            enemy.searchRange = Sphere(range, enemy.searchRangeRadius = 8f, true);
            range.AddComponent<EnemySearchArea>();
        });
        // Scenes are built by these methods when loaded by name; loading City runs BuildCity with
        // the prefabs made above.
        Host.RegisterScene("MainMenu", BuildMainMenu);
        Host.RegisterScene("City", BuildCity);
    }

    /// <summary>
    /// Prefabs made once by Register and read by BuildCity; each is null until Register runs.
    /// </summary>
    static GameObject[] walkers, cars, trees;
    static GameObject player, normalRobot, hardRobot, enemyHole;

    /// <summary>
    /// SetParent with worldPositionStays false, then the position set afterwards, makes x, y and z
    /// local to the parent, or world values when there is none.
    /// </summary>
    public static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
        var go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    static SphereCollider Sphere(GameObject go, float radius, bool trigger)
    {
        var collider = go.AddComponent<SphereCollider>();
        collider.radius = radius;
        collider.isTrigger = trigger;
        return collider;
    }

    static T Graphic<T>(string name, Transform parent, float x, float y, float width, float height) where T : Graphic
    {
        var go = Make(name, parent, x, y);
        // The RectTransform is added before the Graphic and sized width by height; the position
        // goes through Make, so it is local to the parent.
        go.AddComponent<RectTransform>().sizeDelta = new Vector2(width, height);
        return go.AddComponent<T>();
    }

    static ParticleSystem Particles(string name, Transform parent)
    {
        return Make(name, parent).AddComponent<ParticleSystem>();
    }

    static void Audio(string name)
    {
        // Each call makes a new object with its own AudioSource and three empty clips known only
        // by their names.
        var audio = Make(name).AddComponent<GameAudioManager>();
        audio.audioSource = audio.gameObject.AddComponent<AudioSource>();
        audio.clips = Array.ConvertAll(new[] { "UnlockStory", "Upgrade", "MonsterBorn1" }, clip => new AudioClip { name = clip });
    }

    static void BuildMainMenu()
    {
        // The menu's screen-space canvas; its OptimizatedGraphicRaycaster is what the tap
        // command's raycast reaches.
        var canvas = Make("Canvas");
        canvas.AddComponent<RectTransform>();
        canvas.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
        canvas.AddComponent<OptimizatedGraphicRaycaster>();
        Graphic<Image>("Background", canvas.transform, 960, 540, 1920, 1080);
        Graphic<Image>("PlayButton", canvas.transform, 960, 200, 300, 100);
        Graphic<Text>("PlayLabel", canvas.transform, 960, 200, 300, 100).text = "Play";
        Graphic<Image>("SkinButton", canvas.transform, 150, 930, 150, 150);
        Graphic<Image>("SettingsButton", canvas.transform, 1820, 980, 100, 100);

        Make("MainMenu").AddComponent<MainMenuViewModel>();

        // The skin and assets menus start inactive and are not under the canvas; ScreenManagerEx
        // gets them with the settings box, in that order.
        var skinMenu = Make("SkinMenu");
        skinMenu.SetActive(false);
        skinMenu.AddComponent<AvatarViewModel>();
        var preview = Make("AvatarPreview", skinMenu.transform);
        // The preview takes its data from the source registered under AvatarViewModel.BindName,
        // and its child binder binds path AvatarName with its content set to its own transform.
        preview.AddComponent<DataContext>().sourceName = AvatarViewModel.BindName;
        var binder = Make("Model", preview.transform).AddComponent<PrefabInstantiateBinder>();
        binder.path = "AvatarName";
        binder.content = binder.transform;

        var assetsMenu = Make("GameAssetsMenu");
        assetsMenu.SetActive(false);
        assetsMenu.AddComponent<GameAssetsViewModel>();

        var settings = Make("SettingMessageBox", canvas.transform);
        settings.SetActive(false);
        Graphic<Image>("SettingsPanel", settings.transform, 960, 540, 600, 400);

        var boxes = new List<GameObject>();
        // Two message boxes, each an inactive object under the canvas holding a panel and a Text,
        // the hint's text left empty; MessageBoxManager gets them with ExitMessagebox first, and
        // the message command prints that Text.
        foreach (var name in new[] { "ExitMessagebox", "HintMessageBox" })
        {
            var box = Make(name, canvas.transform);
            box.SetActive(false);
            Graphic<Image>(name + "Panel", box.transform, 960, 540, 700, 400);
            Graphic<Text>(name + "Text", box.transform, 960, 600, 600, 100).text = name == "ExitMessagebox" ? "退出游戏?" : "";
            boxes.Add(box);
        }
        Make("MessageBoxManager").AddComponent<MessageBoxManager>().messageBoxes = boxes.ToArray();
        Make("ScreenManager").AddComponent<ScreenManagerEx>().screens = new[] { skinMenu, assetsMenu, settings };

        var fx = Make("ParticleController").AddComponent<ParticleController>();
        fx.goldFx = Particles("GoldFx", fx.transform);
        fx.expFx = Particles("ExpFx", fx.transform);
        fx.unlockAssetsFx = Particles("UnlockAssetsFx", fx.transform);
        fx.unlockFx = Particles("UnlockFx", fx.transform);
        Audio("GameAudioManager");
        // PrefabManager gets an empty array rather than null.
        Make("PrefabManager").AddComponent<PrefabManager>().prefabs = new GameObject[0];
    }

    /// <summary>
    /// A hole: the swallow area is the root's trigger; the pictures and sensors scale with the
    /// level; the camera (player only) looks down at it.
    /// </summary>
    public static GameObject HolePrefab<T>(string name, string tag, Action<T> configure) where T : PlayerController
    {
        // Every hole shares this build: a kinematic, gravity-free Rigidbody and a trigger sphere
        // of radius 1 on the root, on HoleLayer, then the hole script with defaults, then its
        // children. configure runs last, after HoleCanvas exists, so RivalHud can find it by name
        // and any setting it makes replaces the default here. Both sensors sit under BlackHolePic:
        // TargetSensor at its center with radius 1, DestroySensor one unit lower with radius 0.8.
        return Host.CreatePrefab(name, root =>
        {
            root.tag = tag;
            root.layer = HoleLayer;
            var body = root.AddComponent<Rigidbody>();
            body.isKinematic = true;
            body.useGravity = false;
            Sphere(root, 1f, true);
            var hole = root.AddComponent<T>();
            // Holes target only objects tagged Item, the tag Item gives the collider child of
            // every item.
            hole.targetTags = new[] { "Item" };
            hole.acceleration = 10f;
            hole.moveSpeed = 4f;
            hole.defaultLayer = 0;
            hole.targetLayer = FallingLayer;
            hole.deadTime = 3f;
            hole.scoreTextShowTime = 1f;
            var pic = Make("BlackHolePic", root.transform);
            hole.blackHolePic = pic;
            hole.targetSensor = Sensor("TargetSensor", pic.transform, 0f, 1f);
            hole.destroySensor = Sensor("DestroySensor", pic.transform, -1f, 0.8f);
            hole.pipe = Make("Pipe", root.transform).transform;
            Make("TargetPosition", root.transform);
            hole.directionFlag = Make("DirectionFlag", root.transform);
            hole.levelUpEffect = Particles(name + "LevelUp", root.transform);
            hole.avatarObj = Make("AvatarPivot", root.transform);
            hole.medalPivot = Make("MedalPivot", root.transform, 0, 2, 0).transform;
            // The HUD canvas floats 3 units above the hole in world space; its ExpImage is 2 by
            // 0.2, and RivalHud adds the name and icons under it.
            var hud = Make("HoleCanvas", root.transform, 0, 3, 0);
            hud.AddComponent<RectTransform>();
            hud.AddComponent<Canvas>().renderMode = RenderMode.WorldSpace;
            hole.expImage = Graphic<Image>("ExpImage", hud.transform, 0, 0, 2, 0.2f);
            configure(hole);
        });
    }

    static SensorController Sensor(string name, Transform parent, float y, float radius)
    {
        // Sensors share the hole's layer and are always triggers.
        var go = Make(name, parent, 0, y, 0);
        go.layer = HoleLayer;
        Sphere(go, radius, true);
        return go.AddComponent<SensorController>();
    }

    public static void RobotParts(BaseRobot robot)
    {
        RivalHud(robot, out robot.canvas, out robot.enemyNameText, out robot.iconBg, out robot.iconStar);
        robot.moveSpeed = 3f;
    }

    /// <summary>A rival hole's name and icons (one of each switched on at start) on its canvas.</summary>
    static void RivalHud(PlayerController hole, out Canvas canvas, out Text nameText, out GameObject[] iconBg, out GameObject[] iconStar)
    {
        // transform.Find looks for HoleCanvas among direct children, so this must run after
        // HolePrefab has made it; the three background and three star icons are all made inactive.
        var hud = hole.transform.Find("HoleCanvas");
        canvas = hud.GetComponent<Canvas>();
        nameText = Graphic<Text>("Name", hud, 0, 0.5f, 3, 0.5f);
        iconBg = new GameObject[3];
        iconStar = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            iconBg[i] = Make("IconBg" + i, hud);
            iconBg[i].SetActive(false);
            iconStar[i] = Make("IconStar" + i, hud);
            iconStar[i].SetActive(false);
        }
    }

    /// <summary>
    /// An item: the root carries the script, the body and the material switchers; the tagged
    /// collider is its child.
    /// </summary>
    static void Item(GameObject root, ItemInfo info, int level, int score, float radius, string itemId = null)
    {
        // The level is used for both eatLevel and robotRequireSize.
        info.eatLevel = level;
        info.score = score;
        info.robotRequireSize = level;
        info.itemId = itemId;
        // A default Rigidbody, unlike a hole's kinematic one.
        root.AddComponent<Rigidbody>();
        // The Mesh child and its single material, named after the root (Taxi gets TaxiPaint),
        // exist before the two material switchers are set up and their Init is called.
        var renderer = Make("Mesh", root.transform).AddComponent<MeshRenderer>();
        renderer.sharedMaterials = new[] { new Material(root.name + "Paint") };
        var locked = root.AddComponent<SetLockedItemMaterial>();
        locked.specialMaterial = new Material("Locked");
        locked.Init();
        var see = root.AddComponent<SetMaterial>();
        see.specialMaterial = new Material("SeeThrough");
        see.Init();
        // The tagged collider is a solid child sphere, not a trigger, so the Item tag is on the
        // child, not on the root.
        var collider = Make("Collider", root.transform);
        collider.tag = "Item";
        Sphere(collider, radius, false);
    }

    static GameObject MovingItemPrefab(string name, bool isCar, int level, int score, float speed, string itemId)
    {
        return Host.CreatePrefab(name, root =>
        {
            var info = root.AddComponent<RevivableItemInfo>();
            info.isCar = isCar;
            info.moveSpeed = speed;
            info.humanAnimator = isCar ? null : root.AddComponent<Animator>();
            Item(root, info, level, score, isCar ? 0.6f : 0.3f, itemId);
        });
    }

    static GameObject StandingItemPrefab(string name, string itemId)
    {
        return Host.CreatePrefab(name, root => { var info = root.AddComponent<StandingReviveItemInfo>(); root.AddComponent<Animator>(); Item(root, info, 1, 3, 0.4f, itemId); });
    }

    static Transform[] Points(Transform parent, string name, params float[] xz)
    {
        // Values are read as x, z pairs at height 0.3: Points(p, "Slot", -6, 0, -3, 0, 0, 0) makes
        // Slot0, Slot1 and Slot2 at local x -6, -3 and 0; an odd last value is dropped.
        var points = new Transform[xz.Length / 2];
        for (int i = 0; i < points.Length; i++)
        {
            points[i] = Make(name + i, parent, xz[2 * i], 0.3f, xz[2 * i + 1]).transform;
        }
        return points;
    }

    static void BuildCity()
    {
        var timer = Make("RoundTimer").AddComponent<RoundTimer>();
        // A 30-second round after 3 seconds of ready time, with alarms at 20 and 10.
        timer.oneRoundTime = 30f;
        timer.readyTime = 3f;
        timer.firstAlarmTime = 20f;
        timer.secondAlarmTime = 10f;
        timer.lenghtOfAlarmTimeMenuShow = 3f;
        timer.alarmAnimator = timer.gameObject.AddComponent<Animator>();

        var menu = Make("GameMenu").AddComponent<GameMenuViewModel>();
        menu.readyParticle = Particles("ReadyFx", menu.transform);
        menu.deathParticle = Particles("DeathFx", menu.transform);
        menu.alarmParticle = Particles("AlarmFx", menu.transform);
        Make("FollowBlackHoleMenu").AddComponent<FollowBlackHoleMenuViewModel>();
        Make("ScoreBoard").AddComponent<ScoreViewModel>();
        Make("InGameManager").AddComponent<InGameManager>();
        Make("LevelItemManager").AddComponent<LevelItemManager>().medal = Make("Medal");
        Make("ItemsDataInfoGetter").AddComponent<ItemsDataInfoGetter>();
        Make("GameInput").AddComponent<GameInput>();
        Audio("GameAudioManager");

        // Buildings on a grid; the last column carries ids the game data locks until unlocked.
        for (int row = 0; row < 4; row++)
        {
            for (int col = 0; col < 4; col++)
            {
                // Columns 0 to 3 sit at x -9, -3, 3 and 9 and rows 0 to 3 at z 6, 11, 16 and 21.
                // Level is 1 + row / 2 in integer division, so rows 0 and 1 are level 1 and rows 2
                // and 3 level 2; score runs 2, 4, 6, 8. Column 2 carries building_01 and column 3
                // building_03.
                var building = Make("Building" + row + col, null, -9 + col * 6, 0.5f, 6 + row * 5);
                var info = building.AddComponent<UnrevivableItemInfo>();
                Item(building, info, 1 + row / 2, 2 + row * 2, 0.5f, col == 3 ? "building_03" : col == 2 ? "building_01" : null);
                info.hangItem = new UnrevivableItemInfo[0];
                // Each column-1 building gets a small sign 0.8 to its right and 1 up, marked as
                // hung up and listed as the building's only hang item; every other hangItem is an
                // empty array.
                if (col == 1)
                {
                    var sign = Make("Sign" + row, null, -9 + col * 6 + 0.8f, 1f, 6 + row * 5);
                    var signInfo = sign.AddComponent<UnrevivableItemInfo>();
                    Item(sign, signInfo, 1, 1, 0.2f);
                    signInfo.hangItem = new UnrevivableItemInfo[0];
                    signInfo.isHangUp = true;
                    info.hangItem = new[] { signInfo };
                }
            }
        }

        // A tower taller than the rest, which hides what stands behind it from the camera.
        var tower = Make("Tower", null, 4, 2.5f, -16);
        var towerInfo = tower.AddComponent<UnrevivableItemInfo>();
        // Level 5 with score 30 and radius 2.5, above the highest building level of 2.
        Item(tower, towerInfo, 5, 30, 2.5f);
        towerInfo.hangItem = new UnrevivableItemInfo[0];

        // Up to two trees revive on three slots at world x -6, -3 and 0, z -6.
        var standing = Make("StandingItems", null, 0, 0, -6).AddComponent<StandingItemRevive>();
        standing.revivePositions = Points(standing.transform, "Slot", -6, 0, -3, 0, 0, 0);
        standing.itemPrefabs = trees;
        standing.maxCountOfHuman = 2;
        standing.reviveTime = 4f;

        var sidewalk = Make("Sidewalk", null, 0, 0, -3);
        var born = sidewalk.AddComponent<HumanBorn>();
        // P0 and P1, at x -12 and 12, are made as the sidewalk's children before
        // HumanRoadPositions is added; the returned array is not kept.
        Points(sidewalk.transform, "P", -12, 0, 12, 0);
        sidewalk.AddComponent<HumanRoadPositions>();
        born.itemPrefabs = walkers;
        born.maxCountOfHuman = 3;
        born.timeInterval = 1f;

        var park = Make("ParkPath", null, 0, 0, 2);
        // Four points make a rectangle spanning world z 2 to 5: (-4, 2), (4, 2), (4, 5), (-4, 5).
        Points(park.transform, "P", -4, 0, 4, 0, 4, 3, -4, 3);
        park.AddComponent<HumanRoadPositions>();
        var revive = park.AddComponent<HumanRevive>();
        revive.itemPrefabs = walkers;
        revive.maxCountOfHuman = 2;
        revive.reviveTime = 4f;

        var road = Make("Road", null, 0, 0, -10);
        Points(road.transform, "P", -14, 0, 14, 0);
        road.AddComponent<CarRoadPositions>();
        var carBorn = road.AddComponent<CarBorn>();
        carBorn.itemPrefabs = cars;
        carBorn.maxCountOfCars = 2;
        carBorn.timeInterval = 2f;

        // A trigger sphere of radius 1000 centered 1010 below: its top is at y -10, so it takes
        // what falls 10 units below ground level.
        var killZone = Make("KillZone", null, 0, -1010, 0);
        Sphere(killZone, 1000f, true);
        killZone.AddComponent<KillZone>();
        // The city's east edge: a sphere so large that its face is flat at a hole's scale.
        var wall = Make("Wall", null, 1016, 0, 0);
        // The center at x 1016 with radius 1000 puts the wall's face at x 16.
        wall.layer = WallLayer;
        Sphere(wall, 1000f, false);
        var holeCollider = Make("HoleCollider").AddComponent<HoleColliderController>();
        holeCollider.meshCollider = holeCollider.gameObject.AddComponent<MeshCollider>();
        holeCollider.pipes = new Transform[0];

        var creator = Make("BlackHoleCreater").AddComponent<BlackHoleCreater>();
        // Four enemies over six spawn points: (-12, 0), (12, 0), (-12, 20), (12, 20), (0, 26) and
        // (0, -14).
        creator.enemyCount = 4;
        creator.playerPrefab = player;
        creator.createPositions = Points(creator.transform, "Spawn", -12, 0, 12, 0, -12, 20, 12, 20, 0, 26, 0, -14);
        // One config covering levels 1 to 99, giving the hard robot weight 3 against 1 for the
        // normal one.
        creator.enemySpawnConfig = new List<BlackHoleCreater.SpawnWeightConfig>
        {
            new BlackHoleCreater.SpawnWeightConfig { levelMin = 1, levelMax = 99, enemyConfig = new[]
            {
                new BlackHoleCreater.EnemyConfig { prefab = normalRobot, weight = 1 },
                new BlackHoleCreater.EnemyConfig { prefab = hardRobot, weight = 3 },
            } },
        };
        creator.itemTransparent = Make("ItemTransparent").AddComponent<ItemTransparent>();

        // A hunter hole placed in the scene by the park, beside the holes the creator spawns.
        var hunter = UnityEngine.Object.Instantiate(enemyHole, new Vector3(6, 0, 2), Quaternion.identity).GetComponent<EnemyController>();
        // Instantiate names the copy EnemyHole(Clone), so it is renamed to plain EnemyHole for
        // commands that find objects by name.
        hunter.name = "EnemyHole";
        hunter.playerName = "Titan";
    }
}

/*
 * Plays the city scene under xunit, stepping frames through Host and World and checking the
 * results. It covers the round timer, hole spawning, steering, swallowing and rivalry between
 * holes, robot and hunter target choice, spawners, see-through materials, ranking and rewards, and
 * the level and lock rules. Most tests start with Enter, which boots, enters the city, switches
 * off the scene's EnemyController and every robot, and parks them far apart, so only what a test
 * places can meet. The static lookups such as Menu, Board and Player search again on every use, so
 * they follow each new Boot and scene load. LevelTo, Over and NewHole set holes up, and ProbeRobot
 * exposes a robot's target searches so a test can assert them directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gravity.ColorRoad;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// A robot whose target searches can be asked for directly.
/// </summary>
class ProbeRobot : NormalRobot
{
    /// <summary>
    /// Expose the two target searches so a test can read which transform each one returns.
    /// </summary>
    public Transform Closest() => FindClosestTarget();
    public Transform Furthest() => FindFurthestTarget();

    /// <summary>What the robot does on arriving at a target: it waits maxWaitTime, then blacklists it.</summary>
    public void WaitAt(Transform item, int frames)
    {
        // A set target and a zero direction stand in for having arrived. Each loop pass is one
        // UpdateWaitTimer call, so frames counts timer calls and not engine steps; the test below
        // treats 31 calls as one frame past a 1 s maxWaitTime.
        target = item;
        SetDirection(Vector3.zero);
        for (int i = 0; i < frames; i++)
        {
            UpdateWaitTimer();
        }
    }
}

public class CityTests
{
    /// <summary>
    /// Each of these is expression-bodied, so every use searches again and nothing is cached across
    /// a Boot or a scene load.
    /// </summary>
    static GameMenuViewModel Menu => World.Source<GameMenuViewModel>("GameMenuViewModel");
    static ScoreViewModel Board => World.Source<ScoreViewModel>(ScoreViewModel.BindName);
    static HoleItemData Hole(int level) => GameDataSet.Instance.GetHoleData(level);
    /// <summary>
    /// Single throws unless exactly one PlayerController has isPlayer set, so the player must
    /// already be spawned.
    /// </summary>
    static PlayerController Player => Object.FindObjectsOfType<PlayerController>().Single(p => p.isPlayer);
    static BaseRobot[] Robots => Object.FindObjectsOfType<BaseRobot>();
    /// <summary>
    /// Matches by GameObject name; the name must be unique among components of type T, or Single
    /// throws.
    /// </summary>
    static T Named<T>(string name) where T : Component => Object.FindObjectsOfType<T>().Single(c => c.name == name);
    /// <summary>
    /// Rank and Score throw unless exactly one RankList entry carries that PlayerName.
    /// </summary>
    static int Rank(string name) => Board.RankList.Single(m => m.PlayerName == name).RankNumber;
    static int Score(string name) => Board.RankList.Single(m => m.PlayerName == name).Score;
    static EnemyController Hunter => Object.FindObjectOfType<EnemyController>();
    /// <summary>
    /// An open spot that the tests place holes on when they need an empty neighbourhood.
    /// </summary>
    static readonly Vector3 Clear = new Vector3(-40, 0, -40);

    /// <summary>
    /// Into the city; the robots are parked far apart and switched off, and the scene's hunter before
    /// its first frame, so only what a test sets up happens. With start, steps on to the first frame
    /// of the round.
    /// </summary>
    static PlayerController Enter(bool start = true, PlayerRecord record = null)
    {
        // A null record boots with the default record, then EnterGame is pressed on the main
        // menu's bound command.
        World.Boot(record);
        World.Press(World.Source<MainMenuViewModel>(MainMenuViewModel.BindName), "EnterGame");
        Hunter.enabled = false; // before its search range has seen anything
        // Far from the robots' parking row, which starts at x 200, z 200, and from the rest of the
        // city.
        Hunter.transform.position = new Vector3(200, 0, 300);
        // Robots are gathered only after two steps, once the city has spawned them.
        Host.Step(2);
        var robots = Robots;
        for (int i = 0; i < robots.Length; i++)
        {
            robots[i].enabled = false;
            // Robot i goes to x 200 + 40i, so 200, 240, 280 and so on, all at z 200 and 40 apart
            // from each other.
            robots[i].transform.position = new Vector3(200 + 40 * i, 0, 200);
        }
        // With start false the loop is skipped and the player comes back during the ready
        // countdown; otherwise steps run until IsReady turns true.
        while (start && !Menu.IsReady)
        {
            Host.Step();
        }
        return Player;
    }

    /// <summary>Up from level 1 through the data's cumulative thresholds.</summary>
    static void LevelTo(PlayerController hole, int level)
    {
        // Starts at the hole's current level, so a hole already at or past the target gets
        // nothing. Each pass adds the gap to the next cumulative threshold: with thresholds 10 and
        // 25, going from 1 to 3 adds 10 and then 15. It assumes the hole holds no exp beyond its
        // current threshold.
        for (int l = hole.GetItemLevel(); l < level; l++)
        {
            // Level 1 has no previous threshold, so its whole ExpData is the gap.
            hole.ExpUp(Hole(l).ExpData - (l == 1 ? 0 : Hole(l - 1).ExpData));
        }
    }

    static void Over(PlayerController hole, Component item)
    {
        var at = item.transform.position;
        // The hole goes right under the item at ground height; the item itself stays where it is.
        hole.transform.position = new Vector3(at.x, 0, at.z);
    }

    /// <summary>A hole from the scene's hole prefab, placed at a point; Start runs next frame.</summary>
    static T NewHole<T>(string name, Vector3 at, Action<T> configure) where T : PlayerController
    {
        // The prefab comes from Scenes with the name, "Enemy" and the configure callback. It is
        // placed at the point with no rotation, and its component of type T is returned.
        var hole = Object.Instantiate(Scenes.HolePrefab(name, "Enemy", configure), at, Quaternion.identity).GetComponent<T>();
        // Set before Start runs on the next frame.
        hole.playerName = name;
        return hole;
    }

    // ---- a round and its parts ----

    [Fact]
    public void RoundTimerCountsDownReadyThenTheRoundWithAlarmsAndEndsInSettlement()
    {
        World.Boot();
        World.EnterCity();
        var timer = Object.FindObjectOfType<RoundTimer>();
        var menu = Menu;
        Assert.Equal(MenuSwitch.ReadyMenu, menu.MenuSwitcher);
        // The ready count shows readyTime truncated to whole seconds. One second later it is one
        // lower and the round has not begun.
        Assert.Equal((int)timer.readyTime, menu.ReadyTime);
        World.Seconds(1f);
        Assert.Equal((int)timer.readyTime - 1, menu.ReadyTime);
        Assert.False(menu.IsReady);
        while (!menu.IsReady)
        {
            Host.Step();
        }
        Assert.Equal(MenuSwitch.None, menu.MenuSwitcher);

        // Whole seconds left, cut down: 29.5 s shows as 29.
        World.Seconds(0.5f);
        Assert.Equal("00:29", menu.RoundTime);

        World.Seconds(10f); // 19.5 s left: inside the first alarm's window
        Assert.Equal(MenuSwitch.AlarmMenu, menu.MenuSwitcher);
        // The alarm text is firstAlarmTime truncated, followed by the fixed suffix.
        Assert.Equal((int)timer.firstAlarmTime + "秒倒计时", menu.AlarmTime);
        World.Seconds(timer.lenghtOfAlarmTimeMenuShow); // 16.5 s left: window over
        Assert.Equal(MenuSwitch.None, menu.MenuSwitcher);
        Assert.Equal("00:16", menu.RoundTime);
        World.Seconds(7f); // 9.5 s left
        Assert.Equal(MenuSwitch.AlarmMenu, menu.MenuSwitcher);
        Assert.Equal((int)timer.secondAlarmTime + "秒倒计时", menu.AlarmTime);
        // No banner is closed during the round; the close and the win-level open are expected only
        // after game over.
        Assert.DoesNotContain("[ads] close", World.Output.ToString());

        World.Seconds(11f); // a second past the end
        Assert.True(timer.isGameOver);
        Assert.Equal(MenuSwitch.GameOverMenu, menu.MenuSwitcher);
        // One more step after game over before the readiness and the ad output are checked.
        Host.Step();
        Assert.False(menu.IsReady);
        var output = World.Output.ToString();
        Assert.Contains("[ads] close " + GameDataSet.Instance.GetAdvertisementItemData(AdCategory.MainMenuBanner).AdSceneID, output);
        Assert.Contains("[ads] open " + GameDataSet.Instance.GetAdvertisementItemData(AdCategory.WinLevel).AdSceneID, output);

        // The reused builder starts afresh on every update.
        menu.UpdateRoundTime(3, 7);
        // Minutes and seconds are each padded to two digits.
        Assert.Equal("03:07", menu.RoundTime);
    }

    [Fact]
    public void CreatorPutsTheHolesOnDistinctPointsWithUniqueNamesAndRobotKindsByWeight()
    {
        var kinds = new List<Type>();
        // Six seeds give six spawns; the robot kinds from all of them are pooled for the weight
        // check after the loop.
        for (int seed = 1; seed <= 6; seed++)
        {
            // Boot takes a record and a seed; null keeps the default record.
            World.Boot(null, seed);
            World.EnterCity();
            Host.Step();
            var creator = Object.FindObjectOfType<BlackHoleCreater>();
            var holes = Object.FindObjectsOfType<PlayerController>().Where(h => h != Hunter).ToArray(); // the creator's
            var points = creator.createPositions.Select(p => (p.position.x, p.position.z)).ToList();
            var at = holes.Select(h => (h.transform.position.x, h.transform.position.z)).ToList();
            // enemyCount robots plus the player.
            Assert.Equal(creator.enemyCount + 1, holes.Length);
            Assert.All(at, p => Assert.Contains(p, points));
            // Every hole stands on one of the creator's points, and no two holes share a point.
            Assert.Equal(holes.Length, at.Distinct().Count());

            var names = holes.Select(h => h.playerName).ToList();
            // Names are unique and all come from the data's name list, except that the player
            // keeps its own name.
            Assert.Equal(holes.Length, names.Distinct().Count());
            Assert.All(names, n => Assert.Contains(n, GameDataSet.Instance.nameDataList));
            Assert.Equal(PlayerCharacter.Instance.PlayerName, holes.Single(h => h.isPlayer).playerName);
            Assert.Empty(Host.exceptions);

            // Cumulative thresholds of the weights: the last one is 1.
            var configs = creator.enemySpawnConfig[0].enemyConfig;
            // Each config's probability should be the running sum of weights over the total, so
            // weights 1, 2, 3 give 1/6, 3/6 and 6/6.
            float total = configs.Sum(c => c.weight), sum = 0;
            foreach (var config in configs)
            {
                sum += config.weight;
                // Compared to 5 decimal places.
                Assert.Equal(sum / total, config.probability, 5);
            }
            kinds.AddRange(holes.Where(h => !h.isPlayer).Select(h => h.GetType()));
        }
        // Weights 1 (normal) to 3 (hard).
        Assert.Contains(typeof(NormalRobot), kinds);
        // Across the six spawns NormalRobot must appear at least once, and the heavier HardRobot
        // must outnumber it.
        Assert.True(kinds.Count(k => k == typeof(HardRobot)) > kinds.Count(k => k == typeof(NormalRobot)));

        // A data file with no names: every robot still comes, under a fallback name of its own.
        var dataNames = GameDataSet.Instance.nameDataList;
        // The shared GameDataSet gets an empty list and has it restored in finally, so a failing
        // boot does not leave later tests without names.
        GameDataSet.Instance.nameDataList = new List<string>();
        try
        {
            World.Boot(new PlayerRecord { name = "Orbit" });
            World.EnterCity();
            Host.Step();
        }
        finally
        {
            GameDataSet.Instance.nameDataList = dataNames;
        }
        Assert.Empty(Host.exceptions);
        Assert.Equal(Object.FindObjectOfType<BlackHoleCreater>().enemyCount, Robots.Length);
        // Each fallback name is "Debug Name " followed by the robot's id, which keeps the names
        // distinct.
        Assert.All(Robots, r => Assert.Equal("Debug Name " + r.id, r.playerName));
    }

    [Fact]
    public void SteeringMovesAgainstTheAxesStopsAtTheWallAndSlidesAlongIt()
    {
        // Without start, the hole is returned during the ready countdown.
        var player = Enter(start: false);
        player.transform.position = Clear;
        Host.SetAxis("Horizontal", 1);
        Host.Step(10);
        Assert.Equal(Clear, player.transform.position); // nothing moves before the round

        while (!Menu.IsReady)
        {
            Host.Step();
        }
        player.transform.position = Clear;
        World.Seconds(1f);
        // Horizontal +1 moves the hole toward -x: after one second x has dropped by more than 2,
        // and z is unchanged to 4 decimals.
        Assert.True(player.transform.position.x < Clear.x - 2f);
        Assert.Equal(Clear.z, player.transform.position.z, 4);

        Host.SetAxis("Horizontal", 0);
        Host.SetAxis("Vertical", 1);
        var from = player.transform.position;
        World.Seconds(1f);
        // Vertical +1 likewise moves it toward -z, with x unchanged.
        Assert.True(player.transform.position.z < from.z - 2f);
        Assert.Equal(from.x, player.transform.position.x, 4);

        // Straight at the wall: it stops where its cast sphere touches the wall's.
        Host.SetAxis("Vertical", 0);
        Host.SetAxis("Horizontal", -1);
        // From x 11, z -8, Horizontal -1 drives the hole toward +x and into the wall.
        player.transform.position = new Vector3(11, 0, -8);
        World.Seconds(2f);
        var stop = player.transform.position;
        // The gap may be up to one frame's travel (moveSpeed times frameTime) and may not go more
        // than 0.01 into the wall.
        Assert.InRange(WallGap(player), -0.01f, player.moveSpeed * Host.frameTime); // within a step
        World.Seconds(1f);
        // A further second of pushing leaves x where it stopped, to 3 decimals.
        Assert.Equal(stop.x, player.transform.position.x, 3);

        // Diagonally into it: the step along the wall stays, all along the flat wall.
        Host.SetAxis("Vertical", -1);
        // Vertical -1 adds travel toward +z. Over 8 s, z grows by more than 20 while the hole
        // keeps off the wall.
        World.Seconds(8f);
        Assert.True(player.transform.position.z > stop.z + 20f);
        Assert.True(WallGap(player) > -0.01f);

        // Steering away leaves it.
        Host.SetAxis("Vertical", 0);
        Host.SetAxis("Horizontal", 1);
        var along = player.transform.position;
        World.Seconds(0.5f);
        // Horizontal +1 moves toward -x, away from the wall, by more than 1 in half a second.
        Assert.True(player.transform.position.x < along.x - 1f);
    }

    /// <summary>From the player's wall cast sphere (0.4 of its scale) to the nearest wall sphere.</summary>
    static float WallGap(PlayerController player) => Object.FindObjectsOfType<SphereCollider>()
        .Where(c => c.gameObject.layer == Scenes.WallLayer)
        .Min(w => Vector3.Distance(player.transform.position, w.transform.position) - w.radius) - 0.4f * player.transform.localScale.x;

    [Fact]
    public void PlayerSwallowsAnUnlockedBuildingUnderItAndScores()
    {
        var player = Enter();
        var building = Named<UnrevivableItemInfo>("Building00");
        int score = building.score;
        Over(player, building);
        World.Seconds(0.5f); // long before it could fall to the kill zone
        // Unity's overloaded == reports a destroyed object as null.
        Assert.True(building == null);
        // The player's score starts at 1, so the board shows 1 plus the building's score.
        Assert.Equal(1 + score, Board.PlayerScore);
        Assert.Equal("+ " + score, FollowBlackHoleMenuViewModel.Instance.ScoreText);
        // The bar fills by score over level 1's threshold; a score of 10 against 100 gives 0.1.
        Assert.Equal((float)score / Hole(1).ExpData, player.expImage.fillAmount, 4);
    }

    [Theory]
    [InlineData("Building03")] // "building_03": not in a new player's bag
    [InlineData("Building20")] // level 2, over a level-1 hole
    public void PlayerLeavesWhatItMayNotSwallow(string name)
    {
        var player = Enter();
        var building = Named<UnrevivableItemInfo>(name);
        var y = building.transform.position.y;
        Over(player, building);
        World.Seconds(1.5f);
        Assert.True(building != null);
        // Same height and a layer other than the falling one: the building never began to fall.
        Assert.Equal(y, building.transform.position.y);
        Assert.NotEqual(Scenes.FallingLayer, building.GetComponentInChildren<SphereCollider>().gameObject.layer);
        // The score stays at its starting 1 and the bar stays empty.
        Assert.Equal(1, Board.PlayerScore);
        Assert.Equal(0f, player.expImage.fillAmount);
    }

    [Fact]
    public void ARobotThatEatsThePlayerIsNamedOnTheDeathMenuAndThePlayerRevives()
    {
        var player = Enter();
        player.transform.position = Clear;
        var robot = Robots[0];
        // At level 2, against the player's level 1, the robot is able to eat the player.
        LevelTo(robot, 2);
        robot.transform.position = Clear;
        Host.Step(2); // enter, then stay
        Assert.True(player.IsDead);
        // Moved off so the player is not eaten again as soon as it revives.
        robot.transform.position = new Vector3(-200, 0, 0);
        var menu = Menu;
        Assert.Equal(MenuSwitch.DeathMenu, menu.MenuSwitcher);
        Assert.Equal(robot.playerName + " 吞食了你", menu.KillerName);
        // The death count is deadTime truncated, one lower after 1.5 s.
        Assert.Equal((int)player.deadTime, menu.DeathTime);
        World.Seconds(1.5f);
        Assert.Equal((int)player.deadTime - 1, menu.DeathTime);
        Assert.True(player.IsDead);

        // This brings the time since the kill to deadTime + 0.1 s.
        World.Seconds(player.deadTime - 1.5f + 0.1f);
        Assert.False(player.IsDead);
        Assert.Equal(MenuSwitch.None, menu.MenuSwitcher);
        // Revival restores level 1's hole scale and turns every collider back on.
        Assert.Equal(Hole(1).HoleScale * Vector3.one, player.blackHolePic.transform.localScale);
        Assert.All(player.GetComponentsInChildren<Collider>(), c => Assert.True(c.enabled));
    }

    /// <summary>
    /// Both holes sit on Clear. Only the level and the robot's x offset change between the cases.
    /// </summary>
    [Theory]
    [InlineData(2, 0f, true)]
    [InlineData(1, 0f, false)]   // same level
    [InlineData(2, 0.3f, false)] // overlaps, but sticks out past the radius difference (0.1675)
    public void AHoleEatsARivalOnlyWhenHigherInLevelAndCoveringItWhole(int level, float offset, bool eaten)
    {
        var player = Enter();
        var robot = Robots[0];
        player.transform.position = Clear;
        LevelTo(player, level);
        robot.transform.position = Clear + new Vector3(offset, 0, 0);
        // Three steps give contact time to act.
        Host.Step(3);
        Assert.Equal(eaten, robot.IsDead);
        Assert.False(player.IsDead);
        // An eaten rival pays level 1's RewardExp on top of the starting 1; otherwise nothing is
        // added.
        var reward = eaten ? Hole(1).RewardExp : 0;
        Assert.Equal(1 + reward, Board.PlayerScore);
        Assert.Equal(eaten ? 1 : 0, Menu.EatCount);
        if (eaten)
        {
            Assert.Equal("吞食对手获得" + reward + "分", FollowBlackHoleMenuViewModel.Instance.BlackHoleScoreText);
        }
    }

    [Fact]
    public void RobotsPickTheClosestItemInTheirSizeWindowAndTheFurthestNotAboveThem()
    {
        Enter(start: false);
        // Made at x -200, far from the parked robots, so only the items placed below are near it.
        var probe = NewHole<ProbeRobot>("Probe", new Vector3(-200, 0, 0), Scenes.RobotParts);
        Host.Step();
        LevelTo(probe, 4); // window [2, 4]

        // Places the named item on the x axis at height y, which defaults to 0.5.
        void Put(string name, float x, float y = 0.5f) => Named<ItemInfo>(name).transform.position = new Vector3(x, y, 0);
        Put("Building00", -200.5f);     // level 1: below the window
        Put("Sign1", -199f, 0.2f);      // level 1: below the window
        Put("Building23", -201f);       // level 2, locked
        Put("Building20", -202f);       // level 2
        Put("Building30", -203f);       // level 2
        Put("Building31", -204f);       // level 2
        Put("Building21", 300f);        // level 2: far away
        Put("Building33", 450f);        // locked
        Put("Sign0", 400f, 3f);         // more than 2 above
        Put("Tower", -199.8f);          // level 5: above the window
        // Building23 at -201 is nearer but locked, Tower at -199.8 is above the window, and the
        // level-1 items are below it, so Building20 at -202 is the nearest candidate.
        Assert.Equal("Building20", probe.Closest().name);
        // With Tower moved away, Building21 at x 300 is the furthest candidate. Building33 at 450
        // is locked, and Sign0 at 400 sits more than 2 above.
        Put("Tower", 500f);
        Assert.Equal("Building21", probe.Furthest().name);

        Named<ItemInfo>("Building20").isDead = true; // dead but still listed
        // A dead item is skipped, so the next nearest, Building30, wins.
        Assert.Equal("Building30", probe.Closest().name);
        probe.WaitAt(probe.Closest(), 31); // a frame past maxWaitTime (1 s)
        // After the full wait, Building30 is blacklisted and Building31 is the nearest left.
        Assert.Equal("Building31", probe.Closest().name);
        probe.WaitAt(probe.Closest(), 1); // the next target is waited on afresh
        // A single timer call on the new target does not blacklist it.
        Assert.Equal("Building31", probe.Closest().name);
    }

    [Fact]
    public void AHardRobotKeepsToThePickedObjectThenHuntsASmallerHoleForTheirLocks()
    {
        Enter(start: false);
        var hunter = NewHole<HardRobot>("Hunter", new Vector3(-200, 0, 0), robot =>
        {
            Scenes.RobotParts(robot);
            robot.targetLockRange = robot.attackLockRange = robot.lockPlayerRange = new Vector2(1, 1);
            robot.attackWeight = 0f; // when idle, only the closest object
        });
        Host.Step();
        // Level 3, above the spawned robots, which stay at level 1.
        LevelTo(hunter, 3);
        // Building20, 10 units off in +x, is the only object near the hunter and so is the one it
        // picks.
        Named<ItemInfo>("Building20").transform.position = new Vector3(-190, 0.5f, 0);
        while (!Menu.IsReady)
        {
            Host.Step();
        }
        Host.Step(); // picks the object
        var prey = Robots.First(r => r != hunter);
        // The prey is put 8 units off in -z, a direction away from the object.
        prey.transform.position = new Vector3(-200, 0, -8);

        World.Seconds(1.5f); // the object's lock is over, the hunt's is not
        var from = hunter.transform.position;
        World.Seconds(0.4f);
        var moved = hunter.transform.position - from;
        Assert.True(moved.magnitude > 1f);
        // More than 1 unit in 0.4 s, in a direction whose cosine with the way to the prey is above
        // 0.99, which is within about 8 degrees.
        Assert.True(Vector3.Dot(moved.normalized, (prey.transform.position - from).normalized) > 0.99f);
    }

    [Fact]
    public void WalkersAndCarsKeepToTheirCapsAndAreReplacedWhenKilled()
    {
        // The player is put on Clear.
        Enter(start: false).transform.position = Clear;
        var born = Object.FindObjectOfType<HumanBorn>();
        var park = Named<HumanRevive>("ParkPath"); // StandingItems is a HumanRevive too
        var road = Object.FindObjectOfType<CarBorn>();
        // Lists the live RevivableItemInfo objects that match the filter.
        RevivableItemInfo[] Moving(Func<RevivableItemInfo, bool> of) => Object.FindObjectsOfType<RevivableItemInfo>().Where(of).ToArray();

        // Long enough for maxCountOfHuman spawns at timeInterval, plus two spare intervals.
        World.Seconds(born.timeInterval * (born.maxCountOfHuman + 2));
        Assert.Equal(born.maxCountOfHuman, Moving(w => w.humanBorn == born).Length);
        Assert.Equal(road.maxCountOfCars, road.countOfCars);
        Assert.Equal(road.maxCountOfCars, Moving(w => w.isCar).Length);
        var walkers = Moving(w => w.humanRevive == park);
        Assert.Equal(park.maxCountOfHuman, walkers.Length);

        walkers[0].Kill();
        // Half a second before reviveTime the park is still one short; a second later it is full
        // again.
        World.Seconds(park.reviveTime - 0.5f);
        Assert.Equal(park.maxCountOfHuman - 1, Moving(w => w.humanRevive == park).Length);
        World.Seconds(1f);
        Assert.Equal(park.maxCountOfHuman, Moving(w => w.humanRevive == park).Length);

        Moving(w => w.isCar)[0].Kill();
        // countOfCars drops at once when a car is killed.
        Assert.Equal(road.maxCountOfCars - 1, road.countOfCars);
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void TheTowerBetweenThePlayerAndItsCameraIsSeenThroughUntilThePlayerMovesAway()
    {
        var player = Enter(start: false);
        var tower = Named<UnrevivableItemInfo>("Tower");
        var renderer = tower.GetComponentInChildren<MeshRenderer>();
        var paint = renderer.sharedMaterials[0];
        // The camera sits 12 up and 10 back (-Z): the tower is on the line from 4 in front of it.
        player.transform.position = new Vector3(tower.transform.position.x, 0, tower.transform.position.z + 4);
        Host.Step();
        // While the tower blocks the view, its first material slot holds a material named
        // SeeThrough.
        Assert.Equal("SeeThrough", renderer.sharedMaterials[0].name);
        player.transform.position = new Vector3(tower.transform.position.x, 0, tower.transform.position.z + 12);
        Host.Step();
        // Assert.Same requires the very material object from before to return, not a copy of it.
        Assert.Same(paint, renderer.sharedMaterials[0]);
    }

    [Fact]
    public void TheBoardRanksByScoreMovesTheMedalAndSettlesThePlayersRewards()
    {
        var player = Enter();
        var robot = Robots[0];
        var medal = LevelItemManager.Instance.medal;
        // The robot eats Building00 first, so it leads and carries the medal.
        Over(robot, Named<ItemInfo>("Building00"));
        World.Seconds(1.5f);
        Assert.Equal(1, Rank(robot.playerName));
        Assert.Same(robot.medalPivot, medal.transform.parent);

        Over(player, Named<ItemInfo>("Building12")); // worth more
        World.Seconds(1.5f);
        Assert.Equal(1, Rank(player.playerName));
        Assert.Equal(2, Rank(robot.playerName));
        Assert.Same(player.medalPivot, medal.transform.parent);

        // The round ends while the robot's next building, worth more than the lead, is still falling.
        int score = Board.PlayerScore, robotScore = Score(robot.playerName);
        var late = Named<ItemInfo>("Building10");
        Over(robot, late);
        Host.Step();
        // With oneRoundTime set to 0, the round ends on the next step.
        Object.FindObjectOfType<RoundTimer>().oneRoundTime = 0f;
        Host.Step();
        Assert.True(Object.FindObjectOfType<RoundTimer>().isGameOver);
        World.Seconds(1.5f);
        Assert.True(late == null);
        // Points landing after the end do not count: the robot keeps its score and second place.
        Assert.Equal((robotScore, 2), (Score(robot.playerName), Rank(robot.playerName)));
        Assert.Same(player.medalPivot, medal.transform.parent);

        var mine = Board.RankList.Single(m => m.PlayerName == player.playerName);
        var record = RewardGetter.Instance.rankInfoRecord;
        // First place pays exp and gold equal to the player's score, both on the board and in the
        // reward record.
        Assert.Equal((1, score, score), (mine.RankNumber, mine.ExpNumber, mine.RewardNumber));
        Assert.Equal((1, score, score), (record.rankNumber, record.rankExpReward, record.rankCurrencyReward));
        Assert.Contains("[server] RoundResult rank 1, exp +" + score + ", gold +" + score, World.Output.ToString());

        Assert.True(World.Press(Board, "BackMainMenu"));
        Host.Step();
        var main = World.Source<MainMenuViewModel>(MainMenuViewModel.BindName);
        // Level 1's target exp; aim is the fraction of the bar that the round's exp should fill.
        float next = GameDataSet.Instance.playerLevelDataDictionary[1].Experience;
        float aim = score / next;
        var first = main.ExpProgress; // from the exp before the round: none
        // The bar starts above zero but not past aim, and after one second it has climbed to
        // within 0.01 of aim.
        Assert.InRange(first, 1e-4f, aim);
        World.Seconds(1f);
        Assert.InRange(main.ExpProgress, Math.Max(first, aim - 0.01f), aim);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TheScenesEnemyControllerChasesTheNearestLowerLevelItemOrFirstALowerLevelHole(bool withHole)
    {
        var player = Enter(start: false);
        player.transform.position = Clear;
        var enemy = Hunter;
        // Switched back on only here, after Enter turned it off.
        enemy.enabled = true;
        // A slow speed keeps its moves over one second short enough to measure a heading.
        enemy.moveSpeed = 1f;
        Host.Step(); // its Start
        // Level 2, so level-1 items and holes count as lower.
        LevelTo(enemy, 2);
        while (!Menu.IsReady)
        {
            Host.Step();
        }
        World.Seconds(2.5f); // most of a wander of noTargetTime

        // What comes into its search range now is what it chooses from at the wander's end.
        var home = enemy.transform.position;
        Component Put(Component item, float x, float z)
        {
            // Offsets from home set x and z and keep each item's own height.
            item.transform.position = home + new Vector3(x, item.transform.position.y, z);
            return item;
        }
        Component target = Put(Named<ItemInfo>("Building00"), 4, 0); // level 1
        // Also level 1, but further from home than Building00.
        Put(Named<ItemInfo>("Building02"), -7, 0);                   // level 1, further
        Put(Named<ItemInfo>("Building20"), 0, 3);                    // level 2: not lower
        if (withHole)
        {
            // With withHole, a level-1 robot placed 6 away becomes the expected target ahead of
            // the nearer item.
            target = Put(Robots[0], 0, -6);
        }
        // Where it heads over the next second.
        void Heads(Component to)
        {
            var from = enemy.transform.position;
            World.Seconds(1f);
            var moved = enemy.transform.position - from;
            var toward = to.transform.position - from;
            toward.y = 0;
            Assert.True(moved.magnitude > 0.5f);
            // It must move more than 0.5 in the second, within about 8 degrees of the target on
            // the ground plane.
            Assert.True(Vector3.Dot(moved.normalized, toward.normalized) > 0.99f);
        }
        World.Seconds(1f);
        Heads(target);

        if (withHole)
        {
            // The chase over, the hole it chased is passed over for the nearest item.
            World.Seconds(2f);
            // Building00, the nearest lower item, is the next heading.
            Heads(Named<ItemInfo>("Building00"));
        }
        else
        {
            // Eaten, it wanders with its camera off and comes back after deadTime.
            enemy.ItemDie();
            // Half a second before deadTime the enemy is still dead and its camera is off; a
            // second later both are back.
            World.Seconds(enemy.deadTime - 0.5f);
            Assert.True(enemy.IsDead);
            Assert.False(enemy.currentCamera.activeSelf);
            World.Seconds(1f);
            Assert.False(enemy.IsDead);
            Assert.True(enemy.currentCamera.activeSelf);
            Assert.Empty(Host.exceptions);
        }
    }

    // ---- rules ----

    [Fact]
    public void ExpUpGainsOneLevelACallAndTheLastLevelShowsAFullBarAndStopsGrowing()
    {
        var player = Enter(start: false);
        // The highest level up to 100 that has hole data.
        int last = Enumerable.Range(1, 100).Last(l => Hole(l) != null);

        player.ExpUp(Hole(2).ExpData); // past two thresholds, one level
        Assert.Equal(2, player.GetItemLevel());
        // Level 2's ExpData covers two thresholds, yet one call raises only one level.
        Assert.Equal(1f, player.expImage.fillAmount, 4); // the bar spans level 2's own exp: full

        player.ExpUp(Hole(last).ExpData - Hole(2).ExpData);
        while (player.GetItemLevel() < last)
        {
            // Each call raises at most one level, so calls with 0 spend the stored exp until the
            // last level is reached.
            player.ExpUp(0);
        }
        Assert.Equal(1f, player.expImage.fillAmount);
        var size = player.HoleSize;
        // The hole size is 0.67 times the last level's HoleScale.
        Assert.Equal(Hole(last).HoleScale * 0.67f, size, 4);

        // Exp past the last level changes neither the level nor the size, and the bar stays full.
        player.ExpUp(Hole(last).ExpData);
        Assert.Equal(last, player.GetItemLevel());
        Assert.Equal(size, player.HoleSize);
        Assert.Equal(1f, player.expImage.fillAmount);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)] // unlocked in the warehouse
    public void WalkersCarsAndStandingItemsOfAssetsNotUnlockedAreLockedPaintedAndStay(bool unlocked)
    {
        var record = new PlayerRecord();
        // The car, walker and tree ids that are not unlocked for a new record.
        var ids = new[] { "car_02", "person_02", "tree_02" };
        if (unlocked)
        {
            record.unlockedItems.AddRange(ids);
        }
        var player = Enter(record: record);
        var trees = Object.FindObjectOfType<StandingItemRevive>();
        trees.itemPrefabs = trees.itemPrefabs.Where(p => p.GetComponent<ItemInfo>().itemId == "tree_02").ToArray(); // Pines from now on
        foreach (var tree in Object.FindObjectsOfType<StandingReviveItemInfo>())
        {
            // Killing every standing tree makes them revive from the pine prefab alone.
            tree.Kill();
        }
        // reviveTime plus half a second, so the pines have come back.
        World.Seconds(trees.reviveTime + 0.5f);
        var items = Object.FindObjectsOfType<ItemInfo>().Where(i => !(i is UnrevivableItemInfo)).ToArray();
        // Unlocked items wear a material named after the object with "(Clone)" replaced by
        // "Paint"; all others wear "Locked".
        Assert.All(items, i => Assert.Equal(record.unlockedItems.Contains(i.itemId) ? i.name.Replace("(Clone)", "Paint") : "Locked", i.GetComponentInChildren<Renderer>().sharedMaterials[0].name));
        Assert.Equal(!unlocked, items.Any(i => i is RevivableItemInfo && !i.unlocked)); // Runners or Buses

        var pine = items.First(i => i is StandingReviveItemInfo);
        Over(player, pine);
        World.Seconds(1f);
        // Only an unlocked pine can be swallowed.
        Assert.Equal(unlocked, pine == null);
    }

    [Fact]
    public void ALockedBuildingRefusesToFallButStillDropsWhatHangsOnIt()
    {
        Enter(start: false);
        var locked = Named<UnrevivableItemInfo>("Building03");
        var sign = Named<UnrevivableItemInfo>("Sign0");
        locked.hangItem = new[] { sign }; // hung on it in the editor
        var y = sign.transform.position.y;

        // The locked building refuses to fall, so StartFallDown returns false.
        Assert.False(locked.StartFallDown(Scenes.FallingLayer));
        Host.Step(10);
        Assert.False(sign.isHangUp);
        // The sign is released and has dropped by more than 0.1 after ten steps.
        Assert.True(sign.transform.position.y < y - 0.1f);
        Assert.Equal(0.5f, locked.transform.position.y);
        // The building keeps its 0.5 height and a kinematic Rigidbody.
        Assert.True(locked.GetComponent<Rigidbody>().isKinematic);
    }
}

/*
 * Plays the single-player levels through taps and scripted calls: an engineer level whose first
 * part holds a fence ghost to build and whose second holds a trap to disarm, a Smolensk cannon
 * stage seen through a gun sight, and the volley exchange between a lined French squad and a
 * spawning Russian one. Builder methods assemble each scene field by field, switch it on and run
 * frames; the tests then tap screen points, call level methods, wait in multiples of 60 frames,
 * and check active parts, animator flags, counts and the scene that ends up loaded.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The engineer level played by taps (build a ghost, disarm a trap), the cannon officer's salvo on a
/// Smolensk stage, then the rules of the engineer's deaths and of the volley squads.
/// </summary>
public class PlayerLevelsTests : World
{
    /// <summary>
    /// A new, unfilled Dialog for each dialog slot of the level script; every call gives a separate
    /// instance.
    /// </summary>
    private static Dialog Silent() => new Dialog();

    /// <summary>
    /// T must be one of the given components or Transform, which every object has; otherwise
    /// GetComponent finds nothing.
    /// </summary>
    private static T Under<T>(Transform parent, string name, params Type[] components) where T : Component
    {
        return BattleScene.Child(parent, name, components).GetComponent<T>();
    }

    // ---- the engineer level ----

    /// <summary>The walking general as the engineer level holds him: the general with the player engineer beside him.</summary>
    private static PlayerEngineer Engineer(Vector2 position, Transform builds, Transform woods, Transform pickUps)
    {
        // General and PlayerEngineer share one object; the tests read the general's position
        // through engineer.General.
        GameObject go = Make("General", typeof(SpriteRenderer), typeof(Animator), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(MainMenu.General), typeof(PlayerEngineer));
        go.transform.position = position;
        MainMenu.General general = go.GetComponent<MainMenu.General>();
        Set(general, "speed", 3f);
        general.showDirt = false;
        foreach (string hand in new[] { "itemIn1Hand", "itemIn2Hand" })
            Set(general, hand, Under<Transform>(go.transform, hand, typeof(SpriteRenderer), typeof(Animator)).gameObject);
        PlayerEngineer engineer = go.GetComponent<PlayerEngineer>();
        // Parents under which PlayerEngineer looks for build targets, trees and wood to pick up;
        // the caller puts all three in the level's first part.
        Set(engineer, "allBuildTargetsParent", builds);
        Set(engineer, "allWoodTargetsParent", woods);
        Set(engineer, "allWoodPickUpsParent", pickUps);
        return engineer;
    }

    /// <summary>A click trigger: a search circle that opens a tap zone (ClickZone layer) above its owner.</summary>
    private static ClickTrigger Trigger(Transform owner, UnityAction clicked)
    {
        ClickTrigger trigger = Under<ClickTrigger>(owner, "Click Trigger", typeof(CircleCollider2D), typeof(ClickTrigger));
        CircleCollider2D search = trigger.GetComponent<CircleCollider2D>();
        search.isTrigger = true;
        // The search circle is a trigger of radius 4 around the owner; the general standing inside
        // it is what opens the tap zone.
        search.radius = 4f;
        Set(trigger, "icon", Under<Transform>(trigger.transform, "Icon", typeof(SpriteRenderer)));
        ClickZone zone = Under<ClickZone>(trigger.transform, "Zone", typeof(BoxCollider2D), typeof(ClickZone));
        zone.gameObject.layer = LayerMask.NameToLayer("ClickZone");
        // The zone sits half a unit above its owner: the ghost at (3, -3) has its zone at (3,
        // -2.5) and the trap at (23, -3) has it at (23, -2.5), the points the tests tap.
        zone.transform.localPosition = new Vector3(0f, 0.5f);
        // A tap on the zone fires clicked, which calls the owner's action, GetGeneralAndBuildThis
        // or GetPlayerAndDisableTrap.
        Get<UnityEvent>(zone, "clicked").AddListener(clicked);
        Set(trigger, "clickZone", zone.gameObject);
        return trigger;
    }

    private static void Tap(Vector2 world)
    {
        // The world point goes through Camera.main, so the main camera must already be active and
        // placed.
        Vector2 screen = Camera.main.WorldToScreenPoint(world);
        // A tap is a Began touch then an Ended touch on one screen point, each followed by one
        // 1/60 s tick.
        Input.SetTouches(new Touch { position = screen, phase = TouchPhase.Began });
        Engine.Tick(1f / 60f);
        Input.SetTouches(new Touch { position = screen, phase = TouchPhase.Ended });
        Engine.Tick(1f / 60f);
    }

    /// <summary>The engineer level: a ghost to build in its first part, a trap in its second, the level script over both.</summary>
    private class EngineerLevel
    {
        public PlayerEngineer Engineer;
        public BuildTarget Ghost;
        public LevelTrap Trap;
        public EngineerBuildLevel Script;
        public GameObject First, Second, KillTrigger;
        /// <summary>
        /// Created through the non-public constructor; it is only compared by identity with the
        /// engineer's controller after the skin change.
        /// </summary>
        public RuntimeAnimatorController Grass = (RuntimeAnimatorController)Activator.CreateInstance(typeof(RuntimeAnimatorController), true);
    }

    private static EngineerLevel BuildEngineerLevel()
    {
        var e = new EngineerLevel();
        // The level's scene, then MainMenu, which the level loads when it ends.
        SceneManager.SetBuildScenes("Engineer Level", "MainMenu");
        Program.Boot();
        Transform level = Make("Level").transform;
        Transform first = BattleScene.Child(level, "First Part").transform, second = BattleScene.Child(level, "Second Part").transform;
        Transform builds = BattleScene.Child(first, "Build Targets").transform;
        e.Engineer = Engineer(new Vector2(0f, -3f), builds, BattleScene.Child(first, "Trees").transform, BattleScene.Child(first, "Wood").transform);
        // The lambda reads e.Script only when invoked, and the script is assigned further down,
        // before anything can kill the engineer.
        Get<UnityEvent>(e.Engineer, "died").AddListener(() => e.Script.OnPlayerDied());

        e.Ghost = Under<BuildTarget>(builds, "Fence Ghost", typeof(SpriteRenderer), typeof(BuildTarget));
        e.Ghost.transform.position = new Vector3(3f, -3f);
        Set(e.Ghost, "clickTrigger", Trigger(e.Ghost.transform, e.Ghost.GetGeneralAndBuildThis));
        CreateAllTargets targets = Under<CreateAllTargets>(first, "Targets", typeof(CreateAllTargets));
        // With the ghost as the only target, building it is all the first part asks before the
        // level turns to its second part.
        Set(targets, "targetsToBuild", new[] { e.Ghost });

        DisableAllTraps traps = Under<DisableAllTraps>(second, "Traps", typeof(DisableAllTraps));
        e.Trap = Under<LevelTrap>(traps.transform, "Trap", typeof(SpriteRenderer), typeof(Animator), typeof(LevelTrap));
        e.Trap.transform.position = new Vector3(23f, -3f);
        e.KillTrigger = BattleScene.Child(e.Trap.transform, "Kill Trigger");
        // The kill trigger goes into the trap's kellTrigger field; disarming the trap switches it
        // off, as the first test checks.
        Set(e.Trap, "kellTrigger", e.KillTrigger);
        Set(e.Trap, "clickTrigger", Trigger(e.Trap.transform, e.Trap.GetPlayerAndDisableTrap));

        e.Script = level.gameObject.AddComponent<EngineerBuildLevel>();
        foreach (string dialog in new[] { "startDialog", "allTargetsBuildedDialog", "skinChanged", "almostAllTrapsDestroyed", "allTrapsDestroyed" })
            Set(e.Script, dialog, Silent());
        Set(e.Script, "deadDialogs", new[] { Silent() }); // one respawn's worth: a death counted twice would read past it
        Set(e.Script, "createAllSpikes", targets);
        // The assignments inside the calls keep both parts on e, so the tests can check which one
        // is active.
        Set(e.Script, "firstPartOfLevel", e.First = first.gameObject);
        Set(e.Script, "secondPartOfLevel", e.Second = second.gameObject);
        // After the skin change the player stands at (20, -3), three units left of the trap at x
        // 23; a respawned engineer appears at (-5, -3) and walks to (-2, -3).
        Set(e.Script, "playerPositionAfterSkinChange", new Vector2(20f, -3f));
        Set(e.Script, "newEngineerPositionSpawn", new Vector2(-5f, -3f));
        Set(e.Script, "newEngineerTargetToMove", new Vector2(-2f, -3f));
        Set(e.Script, "playerEngineerGrassController", e.Grass);
        Set(e.Script, "startCameraMinMax", new Vector2(-10f, 15f));
        // The camera's x range is -10 to 15 in the first part and 10 to 40 in the second, which
        // takes in the trap at x 23.
        Set(e.Script, "secondCameraMinMax", new Vector2(10f, 40f));
        // The trap set's two events drive the level script's endings: all disarmed, and almost all
        // disarmed.
        Get<UnityEvent>(traps, "allTrapsDisabled").AddListener(e.Script.AllTrapsDisabled);
        Get<UnityEvent>(traps, "almostAllTrapsDisabled").AddListener(e.Script.AlmostAllTrapsDestroyed);

        GameObject camera = Make("Main Camera", typeof(Camera), typeof(MainMenu.CameraMoveMenu));
        camera.tag = "MainCamera";
        camera.GetComponent<Camera>().orthographic = true;
        BattleScene.Child(camera.transform, "Start Field");
        Set(camera.GetComponent<MainMenu.CameraMoveMenu>(), "minBounds", new Vector2(-10f, -10f));
        Set(camera.GetComponent<MainMenu.CameraMoveMenu>(), "maxBounds", new Vector2(40f, 6f));
        // Engineer, camera and level come on in that order; the 90 frames that follow let their
        // start-up finish before any test taps.
        e.Engineer.gameObject.SetActive(true);
        camera.SetActive(true);
        level.gameObject.SetActive(true);
        Frames(90);
        return e;
    }

    [Fact]
    public void TheEngineerBuildsTheGhostThenDisarmsTheTrapAndTheLevelEnds()
    {
        EngineerLevel e = BuildEngineerLevel();
        PlayerEngineer engineer = e.Engineer;
        // Only the first part is active at the start.
        Assert.False(e.Second.activeSelf);

        // The general stands inside the ghost's search circle: its tap zone is open; a tap walks him there to build.
        Tap(new Vector2(3f, -2.5f));
        Frames(4 * 60);
        Assert.True(e.Ghost.Finished);
        Assert.True(engineer.CanBuild); // one of two loads of wood used

        // The level fades to its second part: the engineer, empty-handed in his grass clothes, stands at the traps.
        Frames(3 * 60);
        Assert.False(e.First.activeSelf);
        Assert.True(e.Second.activeSelf);
        Assert.Same(e.Grass, engineer.Animator.runtimeAnimatorController);
        Assert.False(engineer.CanBuild);
        // He stands exactly at playerPositionAfterSkinChange.
        Assert.Equal(new Vector2(20f, -3f), engineer.General.Position);

        // The extra 90 frames let the second part settle; the tap then lands on the trap's zone at
        // (23, -2.5), three units from the engineer.
        Frames(90);
        Tap(new Vector2(23f, -2.5f));
        Frames(3 * 60);
        Assert.True(e.Trap.GetComponent<Animator>().enabled);
        Assert.False(e.KillTrigger.activeSelf);
        Assert.True(engineer.IsAlive);
        // Disarming the only trap raises allTrapsDisabled, and within four seconds the level loads
        // MainMenu with the map as its start point.
        Frames(4 * 60);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Equal(ChangeLevel.MainMenuStartPoint.Map, ChangeLevel.StartPoint);
        Assert.Empty(Errors);
    }

    [Fact]
    public void AFallenEngineerRespawnsUntilAlmostAllTrapsAreDisarmedThenADeathEndsTheLevel()
    {
        EngineerLevel e = BuildEngineerLevel();
        MainMenu.CameraMoveMenu camera = (MainMenu.CameraMoveMenu)MoveCamera.instance;
        e.Trap.KillPlayerEngineer();
        e.Trap.KillPlayerEngineer(); // the same death
        // One frame after the kill he is dead, his animator's Dead flag is on and camera control
        // is off.
        Frames(1);
        Assert.False(e.Engineer.IsAlive);
        Assert.True(e.Engineer.Animator.GetBool("Dead"));
        Assert.False(camera.CameraEnabled);

        // Three seconds on, a grey body stays where he fell and he walks in again near the spawn point.
        Frames(200);
        Assert.True(e.Engineer.IsAlive);
        // The body left behind is a separate object named Dead Engineer, tinted grey.
        Assert.Equal(Color.grey, GameObject.Find("Dead Engineer").GetComponent<SpriteRenderer>().color);
        // He walks in from (-5, -3) toward (-2, -3), so he stays within 5 units of the spawn
        // point.
        Assert.InRange(Vector2.Distance(e.Engineer.General.Position, new Vector2(-5f, -3f)), 0f, 5f);
        Frames(200);
        // A further 200 frames give camera control back, and the level carries on.
        Assert.True(camera.CameraEnabled);
        Assert.Equal("Engineer Level", SceneManager.GetActiveScene().name);

        // The second of three deaths ends the level once almost every trap is disarmed.
        e.Script.AlmostAllTrapsDestroyed();
        // This death, after AlmostAllTrapsDestroyed, ends the level: MainMenu is active five
        // seconds later.
        e.Engineer.Kill();
        Frames(5 * 60);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Empty(Errors);
    }

    // ---- the cannon officer's mission ----

    private static ShootableSquad Squad(string name, params float[] xs)
    {
        // Each x becomes a soldier child at (x, -3); fillSoldiersByChildObjects has the squad take
        // those children as its soldiers, and with no x the squad has none.
        ShootableSquad squad = Make(name, typeof(ShootableSquad)).GetComponent<ShootableSquad>();
        foreach (float x in xs)
            Under<Transform>(squad.transform, name + " Soldier", typeof(SpriteRenderer), typeof(Animator), typeof(BoxCollider2D), typeof(SoldierShoot)).position = new Vector3(x, -3f);
        Set(squad, "fillSoldiersByChildObjects", true);
        squad.gameObject.SetActive(true);
        return squad;
    }

    [Fact]
    public void TheOfficersSalvoKillsTheRussiansUnderTheSightAndTheLastStageEndsTheLevel()
    {
        SceneManager.SetBuildScenes("Smolensk", "MainMenu");
        Program.Boot();
        // Russians at x 200, 201 and 210; one Frenchman at x 150.
        ShootableSquad russians = Squad("Russians", 200f, 201f, 210f), french = Squad("French", 150f);

        GameObject camera = Make("Main Camera", typeof(Camera), typeof(SniperCamera));
        camera.tag = "MainCamera";
        camera.GetComponent<Camera>().orthographic = true;
        SniperCamera sniper = camera.GetComponent<SniperCamera>();
        // The sight camera carries the obstacle the level moves toward it; the walking camera is a
        // separate object the level hands control back to.
        MoveTowardsCamera obstacle = Under<MoveTowardsCamera>(camera.transform, "Obstacle", typeof(MoveTowardsCamera));
        MainMenu.CameraMoveMenu walking = Make("Walking Camera", typeof(MainMenu.CameraMoveMenu)).GetComponent<MainMenu.CameraMoveMenu>();
        camera.SetActive(true);

        // The battery: three guns behind the hill, one shell in the scene (cloned per gun) and one smoke.
        PlayerOfficerCanon canons = Make("Battery", typeof(PlayerOfficerCanon)).GetComponent<PlayerOfficerCanon>();
        for (int i = 0; i < 3; i++)
            Get<System.Collections.Generic.List<Transform>>(canons, "canonShootPositions").Add(Under<Transform>(canons.transform, "Gun " + i, typeof(Transform)));
        CanonExplode shell = Make("Shell", typeof(SpriteRenderer), typeof(CanonExplode)).GetComponent<CanonExplode>();
        // The shell reaches its target in 0.5 s and hits only layer 0 (mask 1), the layer the
        // soldiers are on.
        Set(shell, "timeToReachTarget", 0.5f);
        Set(shell, "maxScale", 1f);
        Set(shell, "destroyableLayer", (LayerMask)1);
        shell.gameObject.SetActive(true);
        GameObject smoke = Make("Smoke", typeof(Animator), typeof(ShootGiant));
        smoke.SetActive(true);
        Set(canons, "canonBulletScenePrefab", shell);
        Set(canons, "canonShootSmokeScenePrefab", smoke.GetComponent<ShootGiant>());
        Set(canons, "sniperCamera", sniper);
        // With missRadius 0 the shells go to the aimed point; shots leave 0.1 to 0.2 s apart and
        // show 0.2 s after firing.
        Set(canons, "missRadius", 0f);
        Set(canons, "randomDelayBetweenShoots", new Vector2(0.1f, 0.2f));
        Set(canons, "waitBeforeShowBullet", 0.2f);
        canons.gameObject.SetActive(true);

        // Two stages: the Russian line at x 200, which ends when fewer than two Russians stand; then
        // one at x 400 whose French are already gone when it is shown, so it ends at once.
        SmokenskCanonLevel level = Make("Level", typeof(SmokenskCanonLevel)).GetComponent<SmokenskCanonLevel>();
        Type stageType = typeof(SmokenskCanonLevel).GetNestedType("LevelTargets", System.Reflection.BindingFlags.NonPublic);
        Array stages = Array.CreateInstance(stageType, 2);
        for (int i = 0; i < 2; i++)
        {
            // Stage i covers x 180 + 200i to 220 + 200i and y -10 to 6; stage 0 therefore centres
            // on (200, -2) and stage 1 on (400, -2).
            object stage = Activator.CreateInstance(stageType, new Vector2(180f + 200f * i, -10f), new Vector2(220f + 200f * i, 6f));
            Set(stage, "aliveRussiansToEnd", 2);
            // The second stage's French squad has no soldiers at all.
            Set(stage, "frenchSquads", i == 0 ? french : Squad("Fled French"));
            Set(stage, "russianSquads", russians);
            Set(stage, "objectsToActivate", new GameObject[0]);
            Set(stage, "objectsToDeactivate", new GameObject[0]);
            stages.SetValue(stage, i);
        }
        Set(level, "cameraBounds", stages);
        Text count = new GameObject("French Count", typeof(RectTransform), typeof(Text)).GetComponent<Text>();
        Set(level, "frenchSoldiersCount", count);
        Set(level, "shootCanvas", new GameObject("Shoot Canvas"));
        Set(level, "cameraObstacle", obstacle);
        Set(level, "playerCamera", walking);
        Set(level, "sniperCamera", sniper);
        level.gameObject.SetActive(true);
        Frames(2);

        // The general has reached the battery: the view switches to the gun sight over the stage.
        level.ActivateNextBoundsSmooth(0.5f);
        Frames(90);
        Assert.True(sniper.ControlEnabled);
        Assert.Equal(new Vector2(200f, -2f), sniper.Position);
        Assert.Equal("1", count.text);

        // The salvo lands at x 200: the Russians at 200 and 201 fall, the one at 210 (child 2)
        // lives, leaving 1, and the Frenchman at 150 is untouched.
        canons.ShootAtCenterOfCamera();
        Frames(90);
        Assert.Equal(1, russians.SoldiersCount);
        Assert.False(russians.transform.GetChild(2).GetComponent<Animator>().GetBool("Dead"));
        Assert.Equal(1, french.SoldiersCount);
        // One Russian standing is fewer than aliveRussiansToEnd of 2, so the first stage ends and
        // the sight moves to (400, -2).
        Frames(4 * 60);
        Assert.Equal(new Vector2(400f, -2f), sniper.Position);
        // The second stage has no French, so it ends at once and the level then loads MainMenu.
        Frames(6 * 60);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Empty(Errors);
    }

    /// <summary>A line of the lined squad: its scripted riflemen standing at x along the line.</summary>
    private static object Line(SquadLined squad, params float[] xs)
    {
        // SoldiersLine is non-public, so it is made through Activator with nonPublic true; each x
        // adds a French soldier at (x, -2) to its soldiers, and the line is appended to the
        // squad's lines.
        object line = Activator.CreateInstance(typeof(SquadLined).GetNestedType("SoldiersLine", System.Reflection.BindingFlags.NonPublic), true);
        foreach (float x in xs)
        {
            SoldierShoot soldier = Under<SoldierShoot>(squad.transform, "French Soldier", typeof(SpriteRenderer), typeof(Animator), typeof(SoldierShoot));
            soldier.transform.position = new Vector3(x, -2f);
            Get<System.Collections.Generic.List<SoldierShoot>>(line, "soldiers").Add(soldier);
        }
        Get<System.Collections.IList>(squad, "lines").Add(line);
        return line;
    }

    [Fact]
    public void LinedVolleysKillTheGrowingEnemyWhoseFirstHitCostsItsAccuracyAndTheSquadDiesOnce()
    {
        BattleScene.Booted();
        // The Russian prefab uses its simple AI; the squad spawns one after a wait drawn from 1 to
        // 1 s, so exactly one second, and hits with chance 100.
        GameObject rifleman = BattleScene.Prefab("Russian", typeof(SpriteRenderer), typeof(Animator), typeof(SoldierShoot));
        Set(rifleman.GetComponent<SoldierShoot>(), "hasSimpleAi", true);
        ShootSquad enemy = Make("Russians", typeof(ShootSquad)).GetComponent<ShootSquad>();
        enemy.transform.position = new Vector3(14f, -2f);
        Set(enemy, "soldierPrefab", BattleScene.Seal(rifleman));
        Set(enemy, "waitBeforeSpawnNewSoldier", new Vector2(1f, 1f));
        Set(enemy, "soldierHitChance", 100f);
        SquadLined french = Make("French", typeof(SquadLined)).GetComponent<SquadLined>();
        // Two lines: soldiers at x 4 and 4.5, and one at x 3, three in all.
        Line(french, 4f, 4.5f);
        Line(french, 3f);
        Set(french, "enemySquad", enemy);
        // One French death lowers the enemy's chance by 150: from 100 that would be -50, and the
        // assertion below expects it held at 0.
        Set(french, "reduceEnemyAccuracyPerDeath", 150f);
        int died = 0;
        Get<UnityEvent>(french, "squadDied").AddListener(() => died++);
        Set(enemy, "targetSquad", french);
        french.gameObject.SetActive(true);
        enemy.gameObject.SetActive(true);

        // Three to five Russians come up one a frame after a second; the volley goes before they have aimed.
        Frames(70);
        int russians = enemy.transform.childCount;
        Assert.InRange(russians, 3, 5);
        // The volley goes after 70 frames, before the spawned Russians have aimed.
        french.ShootAllLines();
        Frames(4 * 60);
        SoldierShoot[] all = enemy.GetComponentsInChildren<SoldierShoot>();
        int dead = Array.FindAll(all, s => s.GetComponent<Animator>().GetBool("Dead")).Length;
        int frenchAlive = Array.FindAll(french.GetComponentsInChildren<SoldierShoot>(), s => !s.GetComponent<Animator>().GetBool("Dead")).Length;
        // The Russians' first hit (chance 100) kills one Frenchman and drops their chance to 0 (not below): later shots miss.
        Assert.Equal(2, frenchAlive);
        // With 0 left, the Russians' later shots all miss.
        Assert.Equal(0f, enemy.SoldierHitChance);
        // Each Frenchman who lived to fire took one Russian down.
        Assert.InRange(dead, 2, 3);

        // Both squads are killed outright; squadDied must still fire only once, and every soldier
        // on both sides ends with Dead set.
        french.KillAllSoldiers();
        enemy.StopSpawnCompletlyAndKillAllSoldiers();
        Frames(5 * 60);
        Assert.Equal(1, died);
        Assert.All(french.GetComponentsInChildren<SoldierShoot>(), s => Assert.True(s.GetComponent<Animator>().GetBool("Dead")));
        Assert.All(enemy.GetComponentsInChildren<SoldierShoot>(), s => Assert.True(s.GetComponent<Animator>().GetBool("Dead")));
        Assert.Empty(Errors);
    }
}

/*
 * Builds each scene by hand: objects come from Make, their private fields are filled by name
 * through Set, and only then is SetActive(true) called, so each component finds its fields in
 * place when it starts. Time then moves on through Frames, and the assertions read the state it
 * leaves: zone activity, animator flags, counter text, camera limits and the level's end flags.
 * The helpers supply a walking camera, a general with empty hands, trigger zones on the general's
 * walking line and one-speech dialogs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Story quests walked as the general, the charge levels' soldier change, the sniper
/// level's enemy counter, then the rules of the story-level trigger zones.
/// </summary>
public class ScriptedLevelTests : World
{
    /// <summary>The camera of a walking level: CameraMoveMenu over its start-field child, following the general.</summary>
    private static MainMenu.CameraMoveMenu Camera()
    {
        GameObject go = Make("Main Camera", typeof(Camera), typeof(MainMenu.CameraMoveMenu));
        // The Start Field child is parented before activation, so it already sits under the camera
        // when the camera script starts.
        new GameObject("Start Field").transform.SetParent(go.transform);
        go.GetComponent<Camera>().orthographic = true;
        go.SetActive(true);
        return go.GetComponent<MainMenu.CameraMoveMenu>();
    }

    private static T General<T>(Vector2 position) where T : MainMenu.General
    {
        GameObject go = Make("General", typeof(SpriteRenderer), typeof(Animator), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(T));
        go.transform.position = position;
        T general = go.GetComponent<T>();
        // At 3 units a second, and at the sixty frames a second that the respawn test counts by,
        // 150 frames carry him 7.5 units and 200 frames carry him 10, enough for every walk below.
        Set(general, "speed", 3f);
        general.showDirt = false;
        // The hands carry nothing until an item is given.
        foreach (string hand in new[] { "itemIn1Hand", "itemIn2Hand" })
        {
            // Each hand object is stored in the field that bears its name, so the two always
            // match.
            GameObject item = new GameObject(hand, typeof(SpriteRenderer), typeof(Animator));
            item.transform.SetParent(go.transform);
            Set(general, hand, item);
        }
        go.SetActive(true);
        return general;
    }

    private static T At<T>(float x) where T : Component
    {
        GameObject go = Make("Zone", typeof(BoxCollider2D), typeof(T));
        go.GetComponent<BoxCollider2D>().isTrigger = true;
        // Zones sit at y -3, the height the generals walk at, so only x decides when he crosses
        // one.
        go.transform.position = new Vector3(x, -3f);
        go.SetActive(true);
        return go.GetComponent<T>();
    }

    private static Dialog Line(string text) => new Dialog(new Speech("General", text, false, null, Speech.HeadPosition.Left, true));

    [Fact]
    public void ArtilleryQuestMovesOnWhenTheGeneralWalksIntoTheGeneralsZone()
    {
        MainMenu.General general = General<MainMenu.General>(new Vector2(0f, -3f));
        Camera();
        Program.Boot();
        // Zones stand at x 5, 9 and 12; walking from 0 to 6 enters only the talk zone.
        MessageOnEnter talk = At<MessageOnEnter>(5f), survived = At<MessageOnEnter>(9f), dead = At<MessageOnEnter>(12f);
        Set(talk, "message", Line("Hold the guns"));
        GameObject quest = Make("Quest", typeof(ArtilleryQuest));
        ArtilleryQuest artillery = quest.GetComponent<ArtilleryQuest>();
        Set(artillery, "startDialog", Line("To the battery"));
        Set(artillery, "endSurvived", survived);
        Set(artillery, "endDead", dead);
        Set(artillery, "generalsDialog", talk);
        Set(artillery, "repeatedDialogs", new GameObject("Repeated"));
        Set(artillery, "attentionBackDialog", new GameObject("Attention"));
        quest.SetActive(true);
        // The end zones are already hidden once the quest is active, before any frame runs.
        Assert.False(survived.gameObject.activeSelf);

        Frames(2);
        general.TargetToMove = new Vector2(6f, -3f);
        Frames(150);
        // Entering the talk zone answered the quest, which then opened the survived ending and
        // left the dead one closed.
        Assert.True(artillery.HasGeneralAnswer);
        Assert.True(survived.gameObject.activeSelf);
        Assert.False(dead.gameObject.activeSelf);
        // The zone's message is on screen.
        Assert.True(DialogSystem.instance.InDialog);
        Assert.Empty(Errors);
    }

    private class Zone : FindGeneral
    {
        public int entered;
        /// <summary>
        /// Counts each call, so repeated entries would show up as values above 1.
        /// </summary>
        protected override void OnGeneralEnter() => entered++;
    }

    [Fact]
    public void StoryZonesAnswerOnlyTheGeneralAndOnlyHisFirstEntry()
    {
        MainMenu.General general = General<MainMenu.General>(new Vector2(0f, -3f));
        Camera();
        Zone zone = At<Zone>(3f);
        ActivateItemInHand bottle = At<ActivateItemInHand>(6f);
        int picked = 0;
        bottle.OnGeneralEntered.AddListener(() => picked++);
        // Made through reflection with nonPublic set to true, so a non-public constructor can be
        // used.
        RuntimeAnimatorController item = (RuntimeAnimatorController)Activator.CreateInstance(typeof(RuntimeAnimatorController), true);
        Set(bottle, "itemInHand", item);

        // A rigidbody that is not the general passes through unnoticed.
        GameObject cow = Make("Cow", typeof(Rigidbody2D), typeof(BoxCollider2D));
        cow.transform.position = new Vector3(3f, -3f);
        cow.SetActive(true);
        Frames(2);
        Assert.Equal(0, zone.entered);

        // Out to 7 passes the zone at 3 and the bottle at 6; back to 0 leaves the zone; out to 3
        // enters it again, but the count stays at 1.
        general.TargetToMove = new Vector2(7f, -3f);
        Frames(200);
        general.TargetToMove = new Vector2(0f, -3f);
        Frames(200);
        general.TargetToMove = new Vector2(3f, -3f);
        Frames(200);
        Assert.Equal((1, 1), (zone.entered, picked));
        // Entering the bottle zone put its controller into the far hand.
        Assert.Same(item, general.GetItemFromHand(MainMenu.General.Hand.FarHand));
    }

    [Fact]
    public void WhenTheRunningGeneralFallsControlPassesToTheNearestSoldierBehindHim()
    {
        PlayerRunningSoldier general = General<PlayerRunningSoldier>(new Vector2(10f, -3f));
        // A constant curve of 1 from 0 to 100 keeps his speed the same at any distance.
        Set(general, "speedMultiplyerByDistance", AnimationCurve.Constant(0f, 100f, 1f));
        MainMenu.CameraMoveMenu camera = Camera();
        RunningSoldier[] soldiers = new RunningSoldier[2];
        for (int i = 0; i < soldiers.Length; i++)
        {
            GameObject go = Make("Soldier", typeof(SpriteRenderer), typeof(SpriteAnimator), typeof(RunningSoldier));
            go.transform.position = new Vector3(i == 0 ? 5f : -20f, -3.2f);
            // Speed 0 keeps both soldiers where they were placed, at x 5 and x -20, for the
            // search.
            Set(go.GetComponent<RunningSoldier>(), "speed", 0f);
            soldiers[i] = go.GetComponent<RunningSoldier>();
        }
        RunningSoldiersUpdater crowd = Make("Crowd", typeof(RunningSoldiersUpdater)).GetComponent<RunningSoldiersUpdater>();
        Set(crowd, "soldiers", soldiers);
        Set(crowd, "maxAliveCount", 2);
        crowd.gameObject.SetActive(true);
        SoldierChanger changer = Make("Changer", typeof(SoldierChanger)).GetComponent<SoldierChanger>();
        Set(changer, "soldiersUpdater", crowd);
        changer.gameObject.SetActive(true);
        int respawned = 0;
        changer.PlayerRespawned += () => respawned++;
        Frames(2);

        // Killing him twice in one frame still gives a single respawn, as the count below shows.
        changer.KillPlayer();
        changer.KillPlayer();
        Frames(1);
        Assert.True(general.GetComponent<Animator>().GetBool("Dead"));
        Assert.False(camera.CameraEnabled);

        // The first death waits 6 s; the soldier searched for stands 5 units behind the rush direction.
        Frames(6 * 60 + 5);
        Assert.Equal(1, respawned);
        Assert.False(soldiers[0].gameObject.activeSelf);
        Assert.True(soldiers[1].gameObject.activeSelf);
        // He takes the soldier's place and runs on 10 units along the rush.
        Assert.InRange(general.transform.position.x, 5f, 5.5f);
        Assert.Equal(15f, general.TargetToMove.x, 2);
        Assert.False(general.GetComponent<Animator>().GetBool("Dead"));
        Assert.True(camera.CameraEnabled);
        Assert.Equal(1, changer.transform.childCount);
    }

    private static ShootableSquad Squad(string name, int soldiers)
    {
        // The soldiers are added as children before the squad is activated, so filling by child
        // objects finds all of them.
        GameObject go = Make(name, typeof(ShootableSquad));
        ShootableSquad squad = go.GetComponent<ShootableSquad>();
        for (int i = 0; i < soldiers; i++)
        {
            GameObject soldier = Make(name + " Soldier", typeof(SpriteRenderer), typeof(Animator), typeof(BoxCollider2D), typeof(SoldierShoot));
            soldier.transform.SetParent(go.transform);
            soldier.SetActive(true);
        }
        Set(squad, "fillSoldiersByChildObjects", true);
        return squad;
    }

    [Fact]
    public void ARifleHitKillsASoldierOfAShootableSquadAndTheEnemyCounterDrops()
    {
        ShootableSquad russians = Squad("Russians", 3);
        russians.gameObject.SetActive(true);
        SniperChallangeLevel level = Make("Level", typeof(SniperChallangeLevel)).GetComponent<SniperChallangeLevel>();
        Text alive = new GameObject("Alive", typeof(RectTransform), typeof(Text)).GetComponent<Text>();
        Set(level, "aliveCountText", alive);
        // The level is made by hand, so it gets an empty list to hold the squads it counts.
        Set(level, "currentAliveSquads", new System.Collections.Generic.List<ShootableSquad>());
        int byPlayer = 0;
        russians.SoldierKilledByPlayer += () => byPlayer++;
        Frames(1);
        // The counter reads 3, one for each child soldier.
        level.AddAliveSquad(russians);
        Assert.Equal("3", alive.text);

        // What the rifle's point query under the iron sight does to each shootable it finds.
        SoldierShoot target = russians.GetComponentInChildren<SoldierShoot>();
        ((IShootable)target).Shooted(target.transform.position);
        ((IShootable)target).Shooted(target.transform.position);
        // The second shot hits a dead soldier: the counter drops only once, and only one kill is
        // credited to the player.
        Assert.Equal(("2", 1), (alive.text, byPlayer));
        Assert.True(target.GetComponent<Animator>().GetBool("Dead"));
    }

    [Fact]
    public void DefenceMissionIsWonBySurvivingItsTimer()
    {
        BattleScene battle = BattleScene.Build();
        DefenceLevel defence = BattleScene.Child(battle.Root.transform, "Defence", typeof(DefenceLevel)).GetComponent<DefenceLevel>();
        // With 1 s before the invasion, 2 s of invasion and 0.5 s of final wait, 68 frames pass
        // the start once and 240 more frames (4 s) cover the 2.5 s left.
        Set(defence, "timeBeforeInvasion", 1f);
        Set(defence, "invasionDuration", 2f);
        Set(defence, "lastDialogWaitTime", 0.5f);
        int started = 0;
        defence.OnInvasionStart.AddListener(() => started++);
        battle.Start();
        Frames(3);
        // The camera stops 20 short of the level end (60), and the enemy base is hidden.
        Assert.Equal(40f, battle.MoveCamera.CameraEndMoveRight);
        Assert.False(SoldiersBase.team2.gameObject.activeSelf);

        Frames(65);
        Assert.Equal(1, started);
        Assert.False(LevelSettings.instance.GameEnded);
        Frames(60 * 4);
        Assert.True(LevelSettings.instance.GameEnded);
        Assert.True(LevelSettings.instance.Team1Win);
        Assert.Empty(Errors);
    }

    [Fact]
    public void TrainingSendsTheFrenchSquadAfterTheRussianOfficerSpeaks()
    {
        BattleScene battle = BattleScene.Build();
        Training_6a training = BattleScene.Child(battle.Root.transform, "Training", typeof(Training_6a)).GetComponent<Training_6a>();
        // With a 1 s start delay, 60 frames after setup bring up the officer's dialog, and no
        // squad is added while it is open.
        Set(training, "timeBeforeStart", 1f);
        Set(training, "timeForFrenchSquadSpawn", 1f);
        Set(training, "russianOfficerDialog", Line("Stand your ground"));
        battle.Start();
        Frames(3);
        int squads = SquadCount();

        Frames(60);
        Assert.True(DialogSystem.instance.InDialog);
        Assert.Equal(squads, SquadCount());
        // The dialog is clicked at most ten times, with 30 frames between clicks, until it closes.
        for (int i = 0; i < 10 && DialogSystem.instance.InDialog; i++)
        {
            DialogSystem.instance.OnClick();
            Frames(30);
        }
        // The 70 frames are more than the 1 s spawn delay, so exactly one new squad appears.
        Frames(70);
        Assert.Equal(squads + 1, SquadCount());
        Assert.Empty(Errors);
    }

    /// <summary>
    /// FindObjectsOfType counts only active objects by default, so a squad counts once it is
    /// active.
    /// </summary>
    private static int SquadCount() => UnityEngine.Object.FindObjectsOfType<SquadScript>().Length;
}

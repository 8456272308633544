using System.Collections.Generic;
using Perks;
using UnityEngine;
using Xunit;

/// <summary>Level boot, taps, hiring, selection, infantry combat and base damage on the battle scene of BattleScene, and the hire and merge rules they rest on.</summary>
public class BattleTests : World
{
    [Fact]
    public void LevelBootsBoundsSeedTeamResourcesAndBasesThenPerksTwoFramesLater()
    {
        BattleScene battle = BattleScene.Build(levelBuildIndex: 3);
        PerkScriptable perk = ScriptableObject.CreateInstance<PerkScriptable>();
        Set(perk, "perkType", PerkType.DecreaseCanonReloadTime);
        ChangeLevel.instance.AddLevelPerks(new List<PerkScriptable> { perk }, new List<PerkScriptable>());
        battle.Start();

        LevelSettings level = LevelSettings.instance;
        Assert.Equal((60f, 80f, 80f, 3), (level.CameraEndPose, level.FinalXEndPose, level.Team2StartPos, level.LevelSeed));

        Frames(1);
        Assert.Equal((2000, 1000), (RecourceOfTeam.team1.MoneyCount, RecourceOfTeam.team1.WoodCount));
        Assert.Equal((2200, 1200), (RecourceOfTeam.team2.MoneyCount, RecourceOfTeam.team2.WoodCount));
        Assert.Same(RecourceOfTeam.team1, level.GetTeamManager(true));
        Frames(1);
        Assert.Equal((-15f, "Team1"), (SoldiersBase.team1.transform.position.x, SoldiersBase.team1.tag));
        Assert.Equal((75f, "Team2"), (SoldiersBase.team2.transform.position.x, SoldiersBase.team2.tag));
        Assert.Equal(20, ExplosiveManager.instance.Team1FarCanonReloadTime); // not yet: two frames after Start
        Frames(1);
        Assert.Equal(15, ExplosiveManager.instance.Team1FarCanonReloadTime);
        Assert.Equal(20, ExplosiveManager.instance.Team2FarCanonReloadTime);
        Assert.Empty(Errors);
    }

    // A hire click on the line infantry button, then a tap on the field: the team pays, a squad of
    // that size walks to the tap.
    [Fact]
    public void HireClickThenFieldTapSpawnsSquadAndChargesTeam()
    {
        BattleScene battle = BattleScene.Booted();
        battle.Canvas.pvtButton.GameObject.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        battle.Tap(new Vector2(5f, -2f));
        Frames(5);

        SoldiersSquadInfo lineSquads = battle.Squads.GetTeamInfantrySquadsOfType(true, InfantrySquadType.LineInfantry);
        Assert.Equal(1, lineSquads.Count);
        SquadScript squad = lineSquads[0];
        Assert.Equal(3, squad.Soldiers.Count);
        Assert.Equal((2000 - 3 * 50, 1000 - 3 * 10), (RecourceOfTeam.team1.MoneyCount, RecourceOfTeam.team1.WoodCount));
        Assert.True(Vector2.Distance(new Vector2(5f, -2f), squad.SquadTargetToMove) < 0.01f);
        float start = squad.ActualCenterOfSquadX();
        Frames(240);
        Assert.InRange(squad.ActualCenterOfSquadX(), start + 5f, 7f);
        Assert.Empty(Errors);
    }

    // A tap on a soldier goes to his IClickable and selects his squad (that tap does not move it); a
    // tap on the field then goes to AllSquadsController.Clicked and sends the squad there; a drag pans.
    [Fact]
    public void TapOnSoldierSelectsSquadTapOnFieldMovesItDragPansCamera()
    {
        BattleScene battle = BattleScene.Booted();
        SquadScript squad = battle.Squads.InstantiateSquad(InfantrySquadType.LineInfantry, true, 6, false, false, false,
            new Vector2(-3f, -2f), false, teleportSquad: true, squadInField: true);
        Frames(30);
        Assert.Equal(SquadActiveState.NotActive, squad.IsActive);

        battle.Tap(squad.Soldiers[0].Position);
        Assert.Equal(SquadActiveState.Active, squad.IsActive);
        Assert.Equal(-3f, squad.SquadTargetToMove.x, 1);
        battle.Tap(new Vector2(2f, -1f));
        Assert.Equal(2f, squad.SquadTargetToMove.x, 1);

        float cameraX = battle.Camera.transform.position.x;
        Vector2 from = new Vector2(Screen.width / 2f, Screen.height / 2f);
        Input.SetTouches(new Touch { position = from, phase = TouchPhase.Began });
        Frames(1);
        for (int i = 1; i <= 10; i++)
        {
            Input.SetTouches(new Touch { position = from - new Vector2(20f * i, 0f), phase = TouchPhase.Moved });
            Frames(1);
        }
        Input.SetTouches(new Touch { position = from - new Vector2(200f, 0f), phase = TouchPhase.Ended });
        Frames(30);
        Input.SetTouches();
        Assert.True(battle.Camera.transform.position.x > cameraX + 1f);
        Assert.Equal(2f, squad.SquadTargetToMove.x, 1); // the drag is no click
        Assert.Empty(Errors);
    }

    // Two idle line squads side by side merge into one; a line-infantry rally flag set by a flag
    // button and a tap sends it there; a cover at the flag takes its soldiers into its slots.
    [Fact]
    public void IdleSquadsMergeRallyFlagMovesThemAndTheyTakeCover()
    {
        BattleScene battle = BattleScene.Booted();
        GameObject wall = new GameObject("Wall", typeof(CoverManager));
        wall.transform.position = new Vector3(12f, -2f, 0f);
        Set(wall.GetComponent<CoverManager>(), "coverSize", new Vector2(8f, 8f));
        Set(wall.GetComponent<CoverManager>(), "PositionsToHide", new[] { new Vector3(0f, 0f), new Vector3(0.5f, 1f), new Vector3(0.5f, -1f), new Vector3(1f, 0.5f) });
        battle.Squads.InstantiateSquad(InfantrySquadType.LineInfantry, true, 4, false, false, false, new Vector2(2f, -1f), false, true, true);
        battle.Squads.InstantiateSquad(InfantrySquadType.LineInfantry, true, 4, false, false, false, new Vector2(4f, -2f), false, true, true);
        SoldiersSquadInfo line = battle.Squads.GetTeamInfantrySquadsOfType(true, InfantrySquadType.LineInfantry);
        Frames(180);
        Assert.Equal(1, line.Count);
        SquadScript squad = line[0];
        Assert.Equal(8, squad.Soldiers.Count);

        battle.CanvasObject.GetComponent<ButtonAction>().OnFlagButtonClick(1);
        battle.Tap(new Vector2(12f, -2f));
        Assert.InRange(squad.SquadTargetToMove.x, 8f, 16f);
        Frames(600);
        Assert.Equal(4, squad.Soldiers.FindAll(s => s.HasFullCover).Count);

        // The soldier in the first slot holds its spot (the wall's centre); when he leaves cover, the slot is free
        // and the next soldier to try takes it.
        CoverManager cover = wall.GetComponent<CoverManager>();
        CoverManagerSoldier[] slots = Get<CoverManagerSoldier[]>(cover, "soldiersInCover");
        PvtSoldier first = squad.Soldiers.Find(s => s.ThisCoverManager == slots[0]);
        Assert.True(first.HasFullCover && first.ThisCoverManager.CoverPosition == new Vector2(12f, -2f));
        first.ResetCover();
        Assert.Null(slots[0]);
        PvtSoldier next = squad.Soldiers.Find(s => !s.HasFullCover && s != first && cover.SoldierPositionInCover(s.Position));
        Assert.True(next.TryGoToCover(cover));
        Assert.Same(next.ThisCoverManager, slots[0]);

        // When his target leaves the cover, the cover frees his slot; whoever takes it keeps it when he falls.
        next.TargetToMove = new Vector2(30f, -2f);
        cover.CheckSoldiersInCover();
        Assert.True(first.TryGoToCover(cover));
        next.Vanish();
        Assert.Same(first.ThisCoverManager, slots[0]);
        Assert.Empty(Errors);
    }

    // Two enemy line squads in range (one led by officer, flag-bearer and fifer) trade volleys and men
    // fall; squads that meet fight with bayonets.
    [Fact]
    public void VolleysKillInRangeAndSquadsThatMeetFightWithBayonets()
    {
        BattleScene battle = BattleScene.Booted();
        SquadScript french = battle.Squads.InstantiateSquad(InfantrySquadType.LineInfantry, true, 8, true, true, true, new Vector2(10f, -2f), false, true, true);
        SquadScript russians = battle.Squads.InstantiateSquad(InfantrySquadType.LineInfantry, false, 8, false, false, false, new Vector2(18f, -2f), false, true, true);
        Assert.True(french.officer.IsAlive && french.flagman.IsAlive && french.fleitman.IsAlive);
        Frames(300);
        Assert.InRange(french.Soldiers.Count + russians.Soldiers.Count, 1, 13);

        SquadScript guards = battle.Squads.InstantiateSquad(InfantrySquadType.LineInfantry, true, 6, false, false, false, new Vector2(50f, -2f), false, true, true);
        SquadScript raiders = battle.Squads.InstantiateSquad(InfantrySquadType.LineInfantry, false, 6, false, false, false, new Vector2(50.5f, -2f), false, true, true);
        bool bayonets = false;
        for (int i = 0; i < 240; i++, Frames(1))
            bayonets |= guards.Soldiers.Exists(s => s.BayonetFighting) && raiders.Soldiers.Exists(s => s.BayonetFighting);
        Assert.True(bayonets);
        Assert.True(guards.Soldiers.Count + raiders.Soldiers.Count < 12);
        Assert.Empty(Errors);
    }

    // A team base: hits lower hp (a base part passes a shot on as one point; shots the client may not
    // kill with do nothing), a quarter lost shows the first ruin stage, 0 hp ends the match for the
    // other team, which no later hit changes.
    [Fact]
    public void BaseTakesHitsShowsRuinStagesAndFallingEndsTheMatch()
    {
        BattleScene battle = BattleScene.Build();
        GameObject back = battle.Enviorment.BaseBackgroundRussian[0];
        Set(back.GetComponent<BaseDestroying>(), "BaseParts", new[] { new DestroyableBasePart { obj = back.transform.GetChild(0).gameObject } });
        battle.Start();
        Frames(3);
        SoldiersBase enemy = SoldiersBase.team2;
        SpriteRenderer tent = enemy.BaseDestoy.transform.GetChild(0).GetComponent<SpriteRenderer>();
        Sprite whole = tent.sprite;
        bool? team1Won = null;
        LevelSettings.instance.LevelEnded += team1 => team1Won = team1;

        enemy.Shooted(false);
        enemy.transform.GetChild(1).GetComponent<BasePart>().Shooted(true);
        Assert.Equal(99f, enemy.HP);
        enemy.Exploded(45, true);          // 0.2 per damage point: 9
        Assert.Equal((90f, true), (enemy.HP, enemy.NeedFix));
        Assert.Same(whole, tent.sprite);
        enemy.Hited(20);
        Assert.NotSame(whole, tent.sprite);

        enemy.Hited(1000);
        Assert.Equal((0f, true, true), (enemy.HP, LevelSettings.instance.GameEnded, team1Won.Value));
        enemy.Hited(5);
        SoldiersBase.team1.Hited(500);
        Assert.Equal((0f, 100f, true), (enemy.HP, SoldiersBase.team1.HP, LevelSettings.instance.Team1Win));
        Frames(3);
        Assert.Empty(Errors);
    }

    // Hire: a press the team cannot pay for even one soldier is refused with the shortage shown, and
    // the next field tap spawns nothing and charges nothing. Merge: only idle squads of one type join;
    // a squad of another type and the selected squad stay apart.
    [Fact]
    public void HireRefusedWhenMoneyShortAndOnlyIdleSquadsOfOneTypeMerge()
    {
        BattleScene battle = BattleScene.Booted();
        RecourceOfTeam.team1.TryMinusMoney(1960);
        battle.Canvas.pvtButton.GameObject.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.True(battle.Canvas.NotEnoughRec.activeSelf);
        battle.Tap(new Vector2(5f, -2f));
        Assert.Equal((0, 40), (battle.Squads.GetTeamInfantrySquadsOfType(true, InfantrySquadType.LineInfantry).Count, RecourceOfTeam.team1.MoneyCount));

        SquadScript selected = battle.Squads.InstantiateSquad(InfantrySquadType.LineInfantry, true, 4, false, false, false, new Vector2(2f, -1f), true, true, true);
        battle.Squads.InstantiateSquad(InfantrySquadType.LineInfantry, true, 4, false, false, false, new Vector2(3f, -2f), false, true, true);
        battle.Squads.InstantiateSquad(InfantrySquadType.Shotgun, true, 4, false, false, false, new Vector2(3f, -1f), false, true, true);
        Frames(180);
        Assert.Equal(SquadActiveState.Active, selected.IsActive);
        Assert.Equal(2, battle.Squads.GetTeamInfantrySquadsOfType(true, InfantrySquadType.LineInfantry).Count);
        Assert.Equal(1, battle.Squads.GetTeamInfantrySquadsOfType(true, InfantrySquadType.Shotgun).Count);
        Assert.Empty(Errors);
    }
}

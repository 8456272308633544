using System.Collections.Generic;
using AI;
using UnityEngine;
using Xunit;

/// <summary>the AI opponent (AiManager and its view of squads, cannons, civils and traps).</summary>
public class AiTests : World
{
    // The battle scene with the AI on: 100 money a man (the AI pays 0.8 of it) and ten times the
    // level's usual hiring rate.
    private static BattleScene Battle()
    {
        BattleScene battle = BattleScene.Build();
        PriceList prices = battle.Units.StandartPrice;
        prices.pvtM = prices.sniperM = prices.grenadierM = prices.shotgunM = 100;
        battle.Level.AiSpawnRate = 10f;
        PlayerPrefs.SetInt("ai", 1);
        battle.Start();
        Frames(1);
        return battle;
    }

    private static List<AiSquad> Hired(AiManager ai)
    {
        var all = new List<AiSquad>();
        foreach (string list in new[] { "pvtSquads", "sniperSquads", "grenadierSquads", "shotgunSquads" })
            all.AddRange(Get<List<AiSquad>>(ai, list));
        return all;
    }

    // Money for one squad: with no infantry yet the AI hires its defence snipers (18 men, 1440) and
    // sends them toward team 1; nothing else is affordable. Enemies over twice their number (three
    // squads count as 30) met near the base send them back to it, and the AI turns to hiring snipers.
    // Its 10 s step (team 1's traps) passes, and at its 20 s step it hires its first three engineers.
    [Fact]
    public void AiHiresWithinItsMoneyRushesTheEnemyFallsBackFromAThreatAndHiresEngineers()
    {
        BattleScene battle = Battle();
        RecourceOfTeam.team2.SetMoneyCount(1500);
        float basePosition = LevelSettings.instance.CameraEndPose;
        Frames(6 * 30, 1f / 30f);

        AiSquad squad = Assert.Single(Hired(AiManager.team2));
        Assert.Equal(InfantrySquadType.Snipers, squad.SquadScript.squadSpawnType);
        Assert.Equal(60, RecourceOfTeam.team2.MoneyCount);
        Assert.InRange(squad.TargetToMove.x, -5f, 30f);
        Assert.InRange(squad.CurrentPositionX, 0f, LevelSettings.instance.Team2StartPos - 8f); // on its way from the spawn

        float x = squad.CurrentPositionX;
        for (int i = 0; i < 3; i++)
            battle.Squads.InstantiateSquad(InfantrySquadType.LineInfantry, true, 2, false, false, false,
                new Vector2(x - 6f - 2f * i, 2f - 3f * i), false, true, true);
        Frames(2 * 30, 1f / 30f);
        Assert.InRange(squad.TargetToMove.x, basePosition - 5f, basePosition + 5f);
        Assert.True(Get<bool>(AiManager.team2, "needSnipers"));
        Assert.Equal(0, SquadEngineer.team2.EngineersCount);
        Frames(13 * 30, 1f / 30f);
        Assert.Equal(3, SquadEngineer.team2.EngineersCount);
        Assert.Empty(Errors);
    }

    // The rules below need only LevelSettings and an AiManager that has not started.
    private static AiManager Team2Ai(out AiTargets targets, out AiCivils unit)
    {
        var level = Make("Level", typeof(LevelSettings)).GetComponent<LevelSettings>();
        level.CameraEndPose = 200f;
        LevelSettings.instance = level;
        GameObject ai = Make("Ai", typeof(AiManager));
        Set(ai.GetComponent<AiManager>(), "team1Ai", false);
        ai.SetActive(true);
        AiManager manager = AiManager.team2;
        Set(manager, "enemyBaseMinPosition", -5f);
        Set(manager, "enemyBaseMaxPosition", 30f);
        targets = Get<AiTargets>(manager, "targets");
        targets.AddZone(12.5f, 17.5f, ZoneType.EnemyBase);
        targets.AddZone(200f, 8f, ZoneType.TeamBase);
        GameObject civils = Make("Civils", typeof(AiCivils));
        civils.tag = "Team2";
        civils.SetActive(true);
        unit = civils.GetComponent<AiCivils>();
        return manager;
    }

    [Fact]
    public void RushTargetsStopShortOfDangerEnterBaseAndFlagZonesAndKeepTheFlag()
    {
        AiManager ai = Team2Ai(out AiTargets targets, out AiCivils unit);

        // Nothing ahead: into the enemy base zone (-5..30); the own base zone behind is ignored.
        Assert.InRange(ai.GetRushPosition(unit, 100f).x, -5f, 30f);

        // A fire zone 50..70 ahead: stop 5..12 short of it, on the own side.
        AiTargets.Zone fire = targets.AddZone(60f, 10f, ZoneType.Fire, 30f);
        Assert.InRange(ai.GetRushPosition(unit, 100f).x, 75f, 82f);
        // Caught inside it: leave it backwards, not through it.
        Assert.InRange(ai.GetRushPosition(unit, 60f).x, 75f, 82f);
        targets.RemoveZone(fire);

        // Small enemy spike fields block too (every zone has danger above -1), and grow one zone.
        targets.AddSpikesToZone(60f, 3);
        targets.AddSpikesToZone(62f, 4);
        Assert.InRange(ai.GetRushPosition(unit, 100f).x, 71f, 78f);
        Assert.True(targets.ReduceSpikesInZone(60f, 7));
        Assert.InRange(ai.GetRushPosition(unit, 100f).x, -5f, 30f);

        // A flag zone ahead is entered; a unit inside it keeps its place.
        targets.AddZone(120f, 10f, ZoneType.CaptureFlag);
        Assert.InRange(ai.GetRushPosition(unit, 150f).x, 110f, 130f);
        Assert.Equal(120f, ai.GetRushPosition(unit, 120f).x);
    }

    [Fact]
    public void TrapsNearTeam2FrontGoToItsEngineersAndDestroyedOnesAreDropped()
    {
        GameObject finder = Make("Traps finder", typeof(TrapsFinderTeam2));
        finder.SetActive(true);
        var near = new GameObject("Trap near");
        near.transform.position = new Vector3(95f, 0f);
        var far = new GameObject("Trap far");
        far.transform.position = new Vector3(60f, 0f);
        var gone = new GameObject("Trap gone");
        TrapsFinderTeam2.instance.AddTrap(near.transform);
        TrapsFinderTeam2.instance.AddTrap(far.transform);
        TrapsFinderTeam2.instance.AddTrap(gone.transform);
        Object.Destroy(gone);
        Frames(1);
        // Team 2's engineers, awake but not yet started (Start needs the level).
        GameObject engineers = Make("Engineers", typeof(SquadEngineer));
        engineers.SetActive(true);
        SquadEngineer.team2 = engineers.GetComponent<SquadEngineer>();

        TrapsFinderTeam2.instance.FindTraps(100f); // team 2's front at x = 100, moving toward 0
        Assert.Equal(1, SquadEngineer.team2.trapsToDisableCount);
        Assert.Same(near.transform, SquadEngineer.team2.LastTrapToDisable);
        Assert.Equal(2, TrapsFinderTeam2.instance.spikes.Count);
    }
}

using System.Collections.Generic;
using Perks;
using UnityEngine;
using Xunit;

/// <summary>J05-J09, J18, J20 and a whole short battle (J28 part), on the battle scene of BattleScene.</summary>
public class BattleTests : World
{
    [Fact]
    public void J05_LevelBootsBoundsSeedTeamResourcesAndBasesThenPerksTwoFramesLater()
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
}

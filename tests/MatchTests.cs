using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Civilians of a capture-flag level, and a whole short battle to the winner screen.</summary>
public class MatchTests : World
{
    // A capture flag in the level brings both teams' civils squads; a field spawner hands team 1 two groups
    // of four, who walk to it. Sent at an enemy squad, they fight it hand to hand; an explosion among them
    // scares the squad off toward its own rear.
    [Fact]
    public void CivilsOfAFlagLevelSpawnFightAndFleeFromAnExplosion()
    {
        BattleScene battle = BattleScene.Build();
        battle.Village(30f);
        GameObject spawner = BattleScene.Child(battle.Root.transform, "Civils Here", typeof(CreateCivilsInField));
        spawner.transform.position = new Vector3(-12f, -2f);
        Set(spawner.GetComponent<CreateCivilsInField>(), "inTeam1", true);
        Set(spawner.GetComponent<CreateCivilsInField>(), "count", 2);
        battle.Start();
        Frames(3);

        SquadCivils civils = battle.Squads.Team1CivilSquad;
        Assert.NotNull(battle.Squads.Team2CivilSquad);
        Assert.Equal(2, civils.civilians.Count);
        Assert.True(spawner == null);
        Frames(90, 1f / 30f);
        Assert.InRange(civils.PositionX, -14f, -10f);

        SquadScript raiders = battle.Squads.InstantiateSquad(InfantrySquadType.LineInfantry, false, 3, false, false, false,
            new Vector2(-4f, -2f), false, true, true);
        civils.SetTargetToMove(raiders.ActualCenterOfSquad());
        bool fought = false;
        for (int i = 0; i < 180 && !fought; i++, Frames(1))
            fought = civils.civilians.Exists(c => c.BayonetFighting);
        Assert.True(fought);

        Civilian hit = civils.civilians[0];
        hit.Exploded(1, true);
        Assert.InRange(hit.CivilsCount, 0, 2);
        Assert.Equal(-30f, civils.TargetToMove.x);
        Assert.Empty(Errors);
    }

    // A whole short battle: team 2's base is down to 3 hp, its part has a hit box; a team-1 line squad
    // in range of it fires until the base falls, the camera goes over to it and the winner screen comes.
    [Fact]
    public void ShortBattleOneBaseFallsAndTheWinnerScreenComes()
    {
        BattleScene battle = BattleScene.Build();
        Set(battle.Level, "team2BaseStartHp", 3f);
        GameObject screen = BattleScene.Prefab("Winner Screen", typeof(LevelWinnerBackground));
        LevelWinnerBackground winner = BattleScene.Fill(screen.GetComponent<LevelWinnerBackground>());
        Set(winner, "flag", BattleScene.Child(screen.transform, "Flag", typeof(SpriteRenderer), typeof(Animator)).transform);
        Set(winner, "flagpole", BattleScene.Child(screen.transform, "Flagpole").transform);
        foreach (string text in new[] { "winLoseText", "battleTimeText" })
            Set(winner, text, new TransformPositionChanger { transform = BattleScene.Child(screen.transform, text, typeof(RectTransform), typeof(Text)).transform });
        battle.Enviorment.WinnerScreenLevel = BattleScene.Seal(screen);
        battle.Start();
        Frames(3);

        SoldiersBase enemy = SoldiersBase.team2;
        GameObject part = enemy.transform.GetChild(1).gameObject;
        part.tag = "Team2";
        BoxCollider2D hitBox = BattleScene.Child(part.transform, "Hit", typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
        (hitBox.size, hitBox.isTrigger) = (new Vector2(2f, 6f), true);
        battle.Squads.InstantiateSquad(InfantrySquadType.LineInfantry, true, 8, false, false, false,
            new Vector2(65f, -2f), false, true, true);
        for (int i = 0; i < 600 && enemy.HP > 0; i++)
            Frames(1);
        Assert.Equal((0f, true, true), (enemy.HP, LevelSettings.instance.GameEnded, LevelSettings.instance.Team1Win));

        LevelWinnerBackground shown = null;
        for (int i = 0; i < 600 && shown == null; i++, Frames(1))
            shown = Object.FindObjectOfType<LevelWinnerBackground>();
        Frames(60);
        Assert.True(shown.gameObject.activeInHierarchy);
        Assert.Equal("Победа, генерал!", Get<TransformPositionChanger>(shown, "winLoseText").transform.GetComponent<Text>().text);
        Assert.False(battle.MoveCamera.enabled);
        Assert.Empty(Errors);
    }
}

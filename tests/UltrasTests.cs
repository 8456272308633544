using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>team ultra abilities started at a point with a seed, on the battle scene.</summary>
public class UltrasTests : World
{
    [Fact]
    public void MinesBarrelsAndFireLandAroundThePointAndDeminingWithTheSameSeedClearsEveryMine()
    {
        BattleScene battle = BattleScene.Booted();
        UltraBase mines = battle.Squads.GetTeamUltrasHandler(true).GetUltra(UltraType.Mines);
        UltraBase unmine = battle.Squads.GetTeamUltrasHandler(false).GetUltra(UltraType.Unmine);
        UltraBase barrels = battle.Squads.GetTeamUltrasHandler(true).GetUltra(UltraType.ExplosiveBarrels);
        UltraBase fire = battle.Squads.GetTeamUltrasHandler(true).GetUltra(UltraType.Fire);
        Assert.True(CanvasManager.instance.activateUlta.gameObject.activeSelf); // the level allows ultras: their menu button shows

        // Each ultra takes a seed; unmine reuses 42 below to hit the same spots.
        Assert.True(mines.StartUltra(new Vector2(30f, -2f), true, 42));
        Assert.True(barrels.StartUltra(new Vector2(-5f, -2f), true, 7));
        Assert.True(fire.StartUltra(new Vector2(60f, -2f), true, 3));
        // The cast binds before the *10: a WorkingTime of 2.5 gives (int)6.5 = 6, so 60 ticks of
        // 0.1 s.
        Frames((int)(mines.WorkingTime + 4f) * 10, 0.1f);
        Trap[] laid = Object.FindObjectsOfType<Trap>();
        Assert.Equal(6, laid.Length); // one mine a shell, 6 shells
        // Mines dropped at x 30 land within 20 on either side.
        Assert.All(laid, t => Assert.InRange(t.transform.position.x, 10f, 50f));
        Assert.Equal(6, Object.FindObjectsOfType<PoolItems.ExplosiveBarrel>().Count(b => b.gameObject.activeInHierarchy));

        // The same seed drops the shells where the mines fell; each clears only what lies within 0.5.
        Assert.True(unmine.StartUltra(new Vector2(30f, -2f), false, 42));
        Frames((int)(unmine.WorkingTime + 4f) * 10, 0.1f);
        Assert.Empty(Object.FindObjectsOfType<Trap>());
        Assert.Empty(Errors);
    }

    [Fact]
    public void AnUltraStillRunningRefusesASecondStartAndTheHandlerDoesNotReloadIt()
    {
        BattleScene battle = BattleScene.Booted();
        UltrasHandler handler = battle.Squads.GetTeamUltrasHandler(true);
        int started = 0;
        handler.UltraStarted += (point, ultra) => started++;

        Assert.True(handler.StartUltra(UltraType.ExplosiveBarrels, new Vector2(30f, -2f)));
        Frames(30);
        // The ultra is still running after 30 frames, so both the handler and the ultra refuse,
        // and UltraStarted fires only once.
        Assert.False(handler.StartUltra(UltraType.ExplosiveBarrels, new Vector2(40f, -2f)));
        Assert.False(handler.GetUltra(UltraType.ExplosiveBarrels).StartUltra(new Vector2(40f, -2f), true, 1));
        Assert.Equal(1, started);
    }
}

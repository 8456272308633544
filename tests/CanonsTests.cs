/*
 * Tests field cannon squads and the rear barrage by booting a BattleScene, issuing orders,
 * stepping frames and then checking health, ammo, money and the squad lists. Private state such as
 * a flag's hp or a price is read and written by reflection through Get and Set. Frames(n, step)
 * advances n frames of step seconds, so most waits are seconds times ten at 0.1 s. The last test
 * builds an AllSquadsController by hand, with no battle, to check only the nearest-canon query.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Field cannons and the rear-artillery barrage, and the rules they rest on.</summary>
public class CanonsTests : World
{
    [Fact]
    public void ACrewedFieldGunAimsFiresDestroysTheEnemyGunWhereTheShellLandsThenReloads()
    {
        BattleScene battle = BattleScene.Booted();
        // A flag at x 20, where the shot lands; its private hp is read below to show the blast
        // reached it.
        SurroundedFlag flag = KillZoneTests.Flag(20f);
        // true and false pick the two teams; the guns stand 15 apart, inside the 10..30 reach
        // noted in the next test.
        CanonSquad canon = battle.Squads.CreateCanonSquad(FieldCanonType.FarExplode, true, new Vector2(5f, 0f), false, startInField: true);
        CanonSquad enemy = battle.Squads.CreateCanonSquad(FieldCanonType.FarExplode, false, new Vector2(20f, 0f), false, startInField: true);
        Frames(2);
        Assert.NotNull(canon.CanonScript.Officer); // aimer, loader and, at full health, an officer

        canon.ShootToPoint(new Vector2(20f, 0f), 7, FieldCanonWeapon.Explosion);
        Frames(10);
        // Ten frames after the order, the head has turned back to LookRight and the single shot
        // has used the ammo.
        Assert.Equal((CanonInSquad.LookRight, false), (canon.CanonScript.headTransform.rotation, canon.HasAmmo));
        Assert.True(Get<int>(flag, "hp") < 100);
        // Unity's == reports a destroyed component as null, which is how the removed enemy squad
        // is detected.
        Assert.True(enemy == null && battle.Squads.GetTeamCanonSquads(false).Count == 0); // one blast x 6 takes all 6 health
        // Exactly one non-null entry, the enemy gun, is kept among the destroyed canons.
        Assert.Single(battle.Squads.DestroyedCanons, d => d != null);

        // Checked every 3 s, then one tick a second for the reload time.
        Frames((3 + canon.canonInfo.ReloadTime + 4) * 10, 0.1f);
        Assert.True(canon.HasAmmo);
        Assert.Empty(Errors);
    }

    // A gun at x 5 reaches 10..30 to each side. An enemy line squad stands at 45, out of reach: the gun keeps its ammo.
    // Sent to 25, it walks into reach, and the gun fires by itself at one of its men: 5..10 beyond him, capped at 30 from the gun.
    [Fact]
    public void AFieldGunFiresByItselfAtAnEnemySquadThatWalksIntoItsRange()
    {
        BattleScene battle = BattleScene.Booted();
        CanonSquad canon = battle.Squads.CreateCanonSquad(FieldCanonType.FarExplode, true, new Vector2(5f, 0f), false, startInField: true);
        SquadScript enemy = battle.Squads.InstantiateSquad(InfantrySquadType.LineInfantry, false, 6, false, false, false,
            new Vector2(45f, 0f), false, true, true);
        var shots = new List<Vector2>();
        battle.Squads.canonSquadShooted += (team1, squad, point, seed, weapon) => shots.Add(point);
        // 80 frames of 0.1 s are 8 s, so at least two of the 3 s checks pass while the squad at 45
        // is out of reach.
        Frames(8 * 10, 0.1f);
        Assert.Equal((true, 0), (canon.HasAmmo, shots.Count));

        enemy.MoveTo(new Vector2(25f, 0f));
        float nearest = 100f;
        // The body records the leftmost soldier before the iterator steps a frame, so nearest
        // holds his x from just before the frame in which the shot came; the loop gives up after
        // 200 frames, or 20 s.
        for (int i = 0; i < 200 && shots.Count == 0; i++, Frames(1, 0.1f))
            nearest = enemy.Soldiers.Min(s => s.PositionX);
        Assert.False(canon.HasAmmo);
        // The shell falls beyond the nearest man and no farther than 35, the gun's x of 5 plus its
        // 30 of reach.
        Assert.InRange(Assert.Single(shots).x, nearest, 35f);
        Assert.Empty(Errors);
    }

    [Fact]
    public void RearBarragePaysOnTheClickExplodesFirstOnThePointThenReloads()
    {
        BattleScene.Booted();
        AllSquadsController squads = AllSquadsController.instance;
        SurroundedFlag enemy = KillZoneTests.Flag(30f);
        // Fixing the price at 300 keeps the money checks independent of the level data.
        Set(LevelData.Instance.GetFarCanonInfoOfTeam(true).AllInfo, "priceMoney", 300);
        int money = RecourceOfTeam.team1.MoneyCount;

        Assert.True(squads.PrepareCanonToShoot());
        Assert.Equal(money, RecourceOfTeam.team1.MoneyCount); // arming only checks the price
        squads.Clicked(new Vector2(30f, 0f), false);
        Assert.True(RecourceOfTeam.team1.MoneyCount < money);
        // Paying starts the reload, so the barrage cannot fire again until it ends.
        Assert.False(squads.GetTeamBackCanons(true).CanCanonShoot);

        // 60 frames of 1/30 s are 2 s, past the 1.3 s to the first impact.
        Frames(2 * 30, 1f / 30f); // the first impact comes 1.3 s after the order, on the point
        Assert.True(Get<int>(enemy, "hp") < 100);

        // Reload time plus 5 s, at ten frames a second.
        Frames((ExplosiveManager.instance.Team1FarCanonReloadTime + 5) * 10, 0.1f);
        Assert.True(squads.GetTeamBackCanons(true).CanCanonShoot);
        Assert.Empty(Errors);
    }

    [Fact]
    public void AHitFieldGunLosesItsOfficerAtHalfHealthAndDownIsLeftEmptyWithItsAmmoWhileUnarmedShotsDoNothing()
    {
        BattleScene battle = BattleScene.Booted();
        CanonSquad canon = battle.Squads.CreateCanonSquad(FieldCanonType.FarExplode, true, new Vector2(5f, -1f), false, startInField: true);
        Frames(2);

        // A hit with false leaves Health at 6, the full health that one 6-point blast removed in
        // the first test.
        canon.CanonScript.Hited(false, 6);
        Assert.Equal(6, canon.CanonScript.Health);
        // 3 of 6 is half health, and the officer is gone.
        canon.CanonScript.Hited(true, 3);
        Assert.Null(canon.CanonScript.Officer);
        // The second 3 takes Health to zero.
        canon.CanonScript.Hited(true, 3);
        Frames(10);

        Assert.True(canon == null && battle.Squads.GetTeamCanonSquads(true).Count == 0);
        EmptyCanon empty = Assert.Single(battle.Squads.emptyCanons);
        // The empty canon keeps the squad's spot and its unfired ammo, and the team's private
        // emptyCanonsCount rises to 1.
        Assert.Equal((new Vector2(5f, -1f), true, 1), (empty.Position, empty.HasAmmo, Get<int>(battle.Squads.GetTeamCanonSquads(true), "emptyCanonsCount")));
        Assert.Empty(Errors);
    }

    [Fact]
    public void ASecondPressDisarmsTheBarrageAndWithoutMoneyItCannotBeArmed()
    {
        BattleScene battle = BattleScene.Booted();
        Set(LevelData.Instance.GetFarCanonInfoOfTeam(true).AllInfo, "priceMoney", 300);
        int money = RecourceOfTeam.team1.MoneyCount;

        Assert.True(battle.Squads.PrepareCanonToShoot());
        // The second press also returns true but disarms, so the click below neither charges nor
        // fires.
        Assert.True(battle.Squads.PrepareCanonToShoot());
        battle.Squads.Clicked(new Vector2(30f, 0f), false);
        Assert.Equal((money, true), (RecourceOfTeam.team1.MoneyCount, battle.Squads.GetTeamBackCanons(true).CanCanonShoot));

        // This leaves exactly 299, one short of the 300 price.
        RecourceOfTeam.team1.TryMinusMoney(money - 299);
        Assert.False(battle.Squads.PrepareCanonToShoot());
        // A refused arming shows the not-enough-resources panel.
        Assert.True(battle.Canvas.NotEnoughRec.activeSelf);
        battle.Squads.Clicked(new Vector2(30f, 0f), false);
        Assert.Equal((299, true), (RecourceOfTeam.team1.MoneyCount, battle.Squads.GetTeamBackCanons(true).CanCanonShoot));
    }

    [Fact]
    public void ASquadHeadsForTheNearestEmptyCanonInReachAndNoneFartherOff()
    {
        var squads = Make("Squads", typeof(AllSquadsController)).GetComponent<AllSquadsController>();
        EmptyCanon Canon(float x)
        {
            var canon = Make("Empty canon", typeof(EmptyCanon)).GetComponent<EmptyCanon>();
            // Position exposes no setter here, so its backing field is written by reflection.
            Set(canon, "<Position>k__BackingField", new Vector2(x, 0f));
            squads.emptyCanons.Add(canon);
            return canon;
        }
        Canon(10f);
        EmptyCanon near = Canon(4f);
        // The two nulls are enough, because this query uses only squads.emptyCanons.
        var updater = new SquadArtilleryCanonsUpdater(null, null, squads);

        // From x 6 with reach 3, the canon at 4 is 2 away and the one at 10 is 4 away, so the
        // nearer canon is returned.
        Assert.Same(near, updater.TryGetClosestCanonTo(new Vector2(6f, 0f), 3f));
        // From x 7.5 with reach 2, the canons lie 3.5 and 2.5 away, both out of reach, so nothing
        // is returned.
        Assert.Null(updater.TryGetClosestCanonTo(new Vector2(7.5f, 0f), 2f));
    }
}

using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Field cannons and the rear-artillery barrage, and the rules they rest on.</summary>
public class CanonsTests : World
{
    /// <summary>
    /// The battle scene with the prefabs field guns, the barrage and the ultras need: the field-gun
    /// squad (destination marker, range body with a left and a right trigger box); its gun (body with the bayonet
    /// trigger; gun with top, bottom, wheel and selection sprites and an ActiveZone hit box); the empty gun; every team ultra (the
    /// fire one with its fire zone; 6 shells each); traps with a hit box; a sprite on the gun crew; a one-frame clip
    /// for every effect; and the team layers of the explosion kill zone.
    /// </summary>
    internal static BattleScene Battle()
    {
        BattleScene battle = BattleScene.Build();
        GameObject squad = BattleScene.Prefab("Canon Squad", typeof(CanonSquad));
        BattleScene.Child(squad.transform, "Destination", typeof(SpriteRenderer));
        GameObject range = BattleScene.Child(squad.transform, "Range", typeof(Rigidbody2D), typeof(CanonSquadRangeOfShoot));
        foreach (string side in new[] { "leftRange", "rightRange" })
        {
            BoxCollider2D box = BattleScene.Child(range.transform, side, typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(1f, 20f);
            Set(range.GetComponent<CanonSquadRangeOfShoot>(), side, box);
        }
        battle.Units.CanonSquadPrefab = BattleScene.Seal(squad);

        GameObject body = BattleScene.Prefab("Canon", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(CanonBayonetFight));
        body.GetComponent<CircleCollider2D>().isTrigger = true;
        body.GetComponent<CanonBayonetFight>().EnemysVeryNear = new List<Killable>();
        GameObject gun = BattleScene.Child(body.transform, "Gun", typeof(Animator), typeof(CanonInSquad));
        foreach (string part in new[] { "Top", "Bottom", "Wheel", "Selection" })
            BattleScene.Child(gun.transform, part, typeof(SpriteRenderer));
        GameObject hit = BattleScene.Child(gun.transform, "Hit", typeof(BoxCollider2D));
        hit.tag = "ActiveZone";
        Set(gun.GetComponent<CanonInSquad>(), "hitZone", hit.GetComponent<BoxCollider2D>());
        battle.Enviorment.SquadCanon = BattleScene.Seal(body);
        GameObject empty = BattleScene.Prefab("Empty Canon", typeof(EmptyCanon));
        GameObject look = BattleScene.Child(empty.transform, "Look");
        foreach (string part in new[] { "Top", "Bottom", "Wheel" })
            BattleScene.Child(look.transform, part, typeof(SpriteRenderer));
        battle.Enviorment.EmptyCanonPrefab = BattleScene.Seal(empty);
        battle.Units.ArtillerySoldierPrefab.GetComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);

        var ultras = new List<GameObject>();
        foreach (System.Type type in new[] { typeof(MassiveArtilleryUltra), typeof(SmokeTerritoryUltra), typeof(CreateFireUltra),
            typeof(CreateBarrelsUltra), typeof(CreateSpikesUltra), typeof(MineTerritoryUltra), typeof(UnmineTerritoryUltra) })
        {
            GameObject ultra = BattleScene.Art(type.Name, type);
            Set(ultra.GetComponent<UltraBase>(), "artilleryCount", 6);
            if (ultra.GetComponent<UnmineTerritoryUltra>() is UnmineTerritoryUltra unmine)
            {
                Set(unmine, "unmineHitRadius", 0.5f);
                Set(unmine, "layerToHit", (LayerMask)(-1));
            }
            if (ultra.GetComponent<CreateFireUltra>() is CreateFireUltra fire)
                Set(fire, "fire", BattleScene.Child(ultra.transform, "Fire Zone", typeof(FireDamage)).GetComponent<FireDamage>());
            ultras.Add(BattleScene.Seal(ultra));
        }
        battle.Enviorment.ultraAttacks = ultras.ToArray();
        GameObject trap = BattleScene.Prefab("Trap", typeof(SpriteRenderer), typeof(Animator), typeof(BoxCollider2D), typeof(Trap));
        BattleScene.Child(trap.transform, "Kill Zone", typeof(BoxCollider2D), typeof(TrapKillZone)).GetComponent<BoxCollider2D>().isTrigger = true;
        battle.Enviorment.TrapPrefab = BattleScene.Seal(trap);
        battle.Enviorment.DestroyedTrap = BattleScene.Seal(BattleScene.Prefab("Destroyed Trap", typeof(SpriteRenderer)));

        foreach (object owner in new object[] { battle.Enviorment, battle.Squads.GetComponent<ExplosiveManager>() }.Concat(ultras.Select(u => u.GetComponent<UltraBase>())))
            Animate(owner);
        KillZone explosion = Get<KillZone>(battle.Squads.GetComponent<ExplosiveManager>(), "explosion");
        Set(explosion, "team1KillLayerMask", (LayerMask)LayerMask.GetMask("Team1AZ"));
        Set(explosion, "team2KillLayerMask", (LayerMask)LayerMask.GetMask("Team2AZ"));
        battle.Start();
        Frames(3);
        return battle;
    }

    /// <summary>Every effect animation of the owner's data (nested data too) and effect prefabs gets a one-frame "Hit" clip.</summary>
    private static void Animate(object owner, int depth = 0)
    {
        SpriteAnimatorController Clip()
        {
            var controller = ScriptableObject.CreateInstance<SpriteAnimatorController>();
            Sprite frame = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            Set(controller, "animations", new[] { new SpriteAnimation("Hit", new[] { frame }, SpriteAnimation.FrameRateType.Constant,
                0.1f, AnimationCurve.Constant(0, 1, 1), false, new Gradient(), false, false, string.Empty) });
            return controller;
        }
        for (System.Type t = owner.GetType(); t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (f.FieldType == typeof(SpriteAnimatorController))
                    f.SetValue(owner, Clip());
                else if (f.FieldType == typeof(SpriteAnimatorController[]))
                    f.SetValue(owner, Enumerable.Range(0, 6).Select(_ => Clip()).ToArray());
                else if (f.GetValue(owner) is object value)
                    foreach (object item in value is System.Array array ? array.Cast<object>() : new[] { value })
                        if (item is GameObject prefab)
                            foreach (SpriteAnimator animator in prefab.GetComponentsInChildren<SpriteAnimator>(true))
                                Set(animator, "controller", Clip());
                        else if (item is ScriptableObject data && depth < 2)
                            Animate(data, depth + 1);
    }

    [Fact]
    public void ACrewedFieldGunAimsFiresDestroysTheEnemyGunWhereTheShellLandsThenReloads()
    {
        BattleScene battle = Battle();
        SurroundedFlag flag = KillZoneTests.Flag(20f);
        CanonSquad canon = battle.Squads.CreateCanonSquad(FieldCanonType.FarExplode, true, new Vector2(5f, 0f), false, startInField: true);
        CanonSquad enemy = battle.Squads.CreateCanonSquad(FieldCanonType.FarExplode, false, new Vector2(20f, 0f), false, startInField: true);
        Frames(2);
        Assert.NotNull(canon.CanonScript.Officer); // aimer, loader and, at full health, an officer

        canon.ShootToPoint(new Vector2(20f, 0f), 7, FieldCanonWeapon.Explosion);
        Frames(10);
        Assert.Equal((CanonInSquad.LookRight, false), (canon.CanonScript.headTransform.rotation, canon.HasAmmo));
        Assert.True(Get<int>(flag, "hp") < 100);
        Assert.True(enemy == null && battle.Squads.GetTeamCanonSquads(false).Count == 0); // one blast x 6 takes all 6 health
        Assert.Single(battle.Squads.DestroyedCanons, d => d != null);

        // Checked every 3 s, then one tick a second for the reload time.
        Frames((3 + canon.canonInfo.ReloadTime + 4) * 10, 0.1f);
        Assert.True(canon.HasAmmo);
        Assert.Empty(Errors);
    }

    [Fact]
    public void RearBarragePaysOnTheClickExplodesFirstOnThePointThenReloads()
    {
        CanonsTests.Battle();
        AllSquadsController squads = AllSquadsController.instance;
        SurroundedFlag enemy = KillZoneTests.Flag(30f);
        Set(LevelData.Instance.GetFarCanonInfoOfTeam(true).AllInfo, "priceMoney", 300);
        int money = RecourceOfTeam.team1.MoneyCount;

        Assert.True(squads.PrepareCanonToShoot());
        Assert.Equal(money, RecourceOfTeam.team1.MoneyCount); // arming only checks the price
        squads.Clicked(new Vector2(30f, 0f), false);
        Assert.True(RecourceOfTeam.team1.MoneyCount < money);
        Assert.False(squads.GetTeamBackCanons(true).CanCanonShoot);

        Frames(2 * 30, 1f / 30f); // the first impact comes 1.3 s after the order, on the point
        Assert.True(Get<int>(enemy, "hp") < 100);

        Frames((ExplosiveManager.instance.Team1FarCanonReloadTime + 5) * 10, 0.1f);
        Assert.True(squads.GetTeamBackCanons(true).CanCanonShoot);
        Assert.Empty(Errors);
    }

    [Fact]
    public void AShotGunLosesItsOfficerAtHalfHealthAndDownIsLeftEmptyWithItsAmmoWhileUnarmedShotsDoNothing()
    {
        BattleScene battle = Battle();
        CanonSquad canon = battle.Squads.CreateCanonSquad(FieldCanonType.FarExplode, true, new Vector2(5f, -1f), false, startInField: true);
        Frames(2);

        canon.CanonScript.Hited(false, 6);
        Assert.Equal(6, canon.CanonScript.Health);
        canon.CanonScript.Hited(true, 3);
        Assert.Null(canon.CanonScript.Officer);
        canon.CanonScript.Hited(true, 3);
        Frames(10);

        Assert.True(canon == null && battle.Squads.GetTeamCanonSquads(true).Count == 0);
        EmptyCanon empty = Assert.Single(battle.Squads.emptyCanons);
        Assert.Equal((new Vector2(5f, -1f), true, 1), (empty.Position, empty.HasAmmo, Get<int>(battle.Squads.GetTeamCanonSquads(true), "emptyCanonsCount")));
        Assert.Empty(Errors);
    }

    [Fact]
    public void ASecondPressDisarmsTheBarrageAndWithoutMoneyItCannotBeArmed()
    {
        BattleScene battle = Battle();
        Set(LevelData.Instance.GetFarCanonInfoOfTeam(true).AllInfo, "priceMoney", 300);
        int money = RecourceOfTeam.team1.MoneyCount;

        Assert.True(battle.Squads.PrepareCanonToShoot());
        Assert.True(battle.Squads.PrepareCanonToShoot());
        battle.Squads.Clicked(new Vector2(30f, 0f), false);
        Assert.Equal((money, true), (RecourceOfTeam.team1.MoneyCount, battle.Squads.GetTeamBackCanons(true).CanCanonShoot));

        RecourceOfTeam.team1.TryMinusMoney(money - 299);
        Assert.False(battle.Squads.PrepareCanonToShoot());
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
            Set(canon, "<Position>k__BackingField", new Vector2(x, 0f));
            squads.emptyCanons.Add(canon);
            return canon;
        }
        Canon(10f);
        EmptyCanon near = Canon(4f);
        var updater = new SquadArtilleryCanonsUpdater(null, null, squads);

        Assert.Same(near, updater.TryGetClosestCanonTo(new Vector2(6f, 0f), 3f));
        Assert.Null(updater.TryGetClosestCanonTo(new Vector2(7.5f, 0f), 2f));
    }
}

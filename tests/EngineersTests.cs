using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Engineers gather wood and build; traps and spike fields kill entering enemies and wear out.
public class EngineersTests : World
{
    /// <summary>The team 1 zone around its base (x -20..-12): engineers entering it unload their wood.</summary>
    private static void TeamZone(BattleScene battle)
    {
        GameObject zone = BattleScene.Child(battle.Root.transform, "Team Zone", typeof(BoxCollider2D));
        zone.tag = "TeamZone";
        zone.transform.position = new Vector3(-16f, -2f);
        zone.GetComponent<BoxCollider2D>().size = new Vector2(8f, 12f);
        zone.GetComponent<BoxCollider2D>().isTrigger = true;
    }

    /// <summary>The sandbag wall prefabs of the environment data: the group, its unbuilt ghosts and the built bags.</summary>
    private static void SandbagPrefabs(EnviormentManagerSO env)
    {
        env.SandbagsGroup = BattleScene.Seal(BattleScene.Prefab("Sandbags", typeof(SandbagsGroup)));
        env.UncreatedSandbagsFront = BattleScene.Seal(BattleScene.Prefab("Front Ghost", typeof(SpriteRenderer)));
        GameObject side = BattleScene.Prefab("Side Ghost");
        BattleScene.Child(side.transform, "Top", typeof(SpriteRenderer));
        BattleScene.Child(side.transform, "Bottom", typeof(SpriteRenderer));
        env.UncreatedSandbagsSide = BattleScene.Seal(side);
        env.SandbagsFront = BattleScene.Seal(BattleScene.Prefab("Front Bag", typeof(SpriteRenderer)));
        env.SandbagsSide = BattleScene.Seal(BattleScene.Prefab("Side Bag", typeof(SpriteRenderer)));
    }

    private static Recource Tree(Vector3 position, int wood)
    {
        GameObject tree = BattleScene.Inactive("Tree", typeof(SpriteRenderer), typeof(Recource), typeof(TreeDestroy));
        tree.transform.position = position;
        tree.GetComponent<Recource>().RandomRecCount = new Vector2Int(wood, wood + 1);
        tree.SetActive(true);
        return tree.GetComponent<Recource>();
    }

    [Fact]
    public void IdleEngineersHiredFromTheHudBringWoodFromTheTreesThenBuildAQueuedSandbagWall()
    {
        BattleScene battle = BattleScene.Build();
        SandbagPrefabs(battle.Enviorment);
        TeamZone(battle);
        battle.Start();
        Frames(3);
        Tree(new Vector3(-9f, 0f), 30);
        Tree(new Vector3(-6f, -3f), 30);

        // Two engineers hired from the HUD, no build queued: the squad sends them to the trees and they carry wood to base.
        battle.CanvasObject.GetComponent<ButtonAction>().OnEngineerAdd();
        battle.Tap(new Vector2(0f, -2f));
        Assert.Equal(2, SquadEngineer.team1.EngineersCount);
        int wood = battle.Level.GetTeamManager(true).WoodCount;
        for (int i = 0; i < 45 && battle.Level.GetTeamManager(true).WoodCount == wood; i++)
            Frames(20, 0.05f);
        // A bag of at most 5 fills by 1, 2, 3 cut per second: 6 logs reach the team.
        Assert.Equal(wood + 6, battle.Level.GetTeamManager(true).WoodCount);

        // A sandbag wall queued as BuildingManager places one; closing the building menu sends engineers to it.
        BuildingManager build = BuildingManager.team1;
        GameObject wall = Object.Instantiate(battle.Enviorment.SandbagsGroup, build.transform);
        wall.GetComponent<SandbagsGroup>().SetProperties(1, new Vector3(-10f, -2f), 0);
        build.AddObjectToBuild(wall.GetComponent<IBuildable>());
        Frames(1);
        SquadEngineer.team1.BuildCovers();
        for (int i = 0; i < 45 && wall != null; i++)
            Frames(20, 0.05f);
        Assert.True(wall == null);
        Assert.Empty(build.objectsToBuild);
        Assert.Equal(2, CountChildren(build.transform, "Front Bag(Clone)"));
        Assert.Equal(2, CountChildren(build.transform, "Side Bag(Clone)"));
        Assert.Empty(Errors);
    }

    private static int CountChildren(Transform parent, string name)
    {
        int count = 0;
        foreach (Transform child in parent)
            count += child.name == name ? 1 : 0;
        return count;
    }

    [Fact]
    public void ATrapSparesItsTeamWhileEnemiesWalkingIntoItAndASpikeFieldDieUntilBothWearOut()
    {
        BattleScene battle = BattleScene.Build();
        Set(battle.Enviorment.Spikes.GetComponent<Spikes>(), "healt", 2);
        battle.Start();
        Frames(3);
        Pool.instance.TrapsStartHpTeam1 = 2;
        Pool.instance.CreateTrap(new Vector3(50f, 0f), "Team1");
        Trap trap = Pool.instance.aliveTeam1Traps[0];
        GameObject trapZone = trap.transform.GetChild(0).gameObject;
        Spikes spikes = Object.Instantiate(battle.Enviorment.Spikes, new Vector3(44f, 0f), Quaternion.identity).GetComponent<Spikes>();
        spikes.tag = "Team1";
        spikes.spikesCount = 5;
        GameObject field = spikes.gameObject;

        // A team 1 engineer walks through his team's trap unharmed: its zone meets only the other team's units.
        battle.Squads.CreateEngineers(true, 1);
        Frames(1);
        Engineer friend = SquadEngineer.team1.Engineers[0];
        friend.Position = new Vector2(47f, 0f);
        friend.GoToBase(new Vector2(53f, 0f));
        Frames(100, 0.05f);
        Assert.True(friend.IsAlive && friend.PositionX > 52.9f);
        Assert.True(trapZone.activeSelf);

        // Eight enemy engineers (the most a team has) in file along y 0, 3 apart, walk left through the trap (x 50) and the spikes (x 44).
        battle.Squads.CreateEngineers(false, 8);
        Frames(1);
        List<Engineer> enemies = new List<Engineer>(SquadEngineer.team2.Engineers);
        for (int i = 0; i < enemies.Count; i++)
        {
            enemies[i].Position = new Vector2(52f + 3f * i, 0f);
            enemies[i].GoToBase(new Vector2(30f, 0f));
        }
        List<float> deaths = new List<float>();
        float killAnimation = 0f;
        for (int frame = 0; frame < 460; frame++)
        {
            Frames(1, 0.05f);
            foreach (Engineer enemy in enemies)
                if (!enemy.IsAlive && !deaths.Contains(enemy.PositionX))
                    deaths.Add(enemy.PositionX);
            // The trap's kill animation runs 2.5 s; its end event re-arms the trap.
            if (trap.gameObject.activeSelf && !trapZone.activeSelf && (killAnimation += 0.05f) >= 2.5f)
            {
                killAnimation = 0f;
                trap.OnAnimationEnd();
            }
        }

        // The trap killed the first and third (the second passed during the kill) and then broke; the spikes killed
        // two of those entering them (65% each) and broke; the rest walk on.
        Assert.Equal(new[] { 51f, 51f, 45f, 45f }, deaths.ConvertAll(x => (float)System.Math.Round(x)));
        Assert.False(enemies[0].IsAlive || enemies[2].IsAlive);
        Assert.True(enemies[7].IsAlive);
        Assert.False(trap.gameObject.activeSelf);
        Assert.Same(Pool.instance.transform, trap.transform.parent);
        Assert.NotNull(BuildingManager.team1.transform.Find("Destroyed Trap(Clone)"));
        Assert.Null(MultiplayerObjectManager.Instance.GetObjectsHandler<Trap>().GetObjectByIdOfType(trap.MultiplayerId));
        Assert.True(spikes == null);
        Assert.Null(field.GetComponentInChildren<SpikesKillZone>());
        Assert.All(field.GetComponentsInChildren<SpriteRenderer>(), spike => Assert.Same(battle.Enviorment.DestroyedSpike, spike.sprite));
        Assert.Empty(Errors);
    }

    // ---- rules the engineers and traps rest on ----

    [Fact]
    public void BuildersAreTheSquadsShareOfEngineersCappedByTheFreeObjects()
    {
        BuildingManager build = Make("Building", typeof(BuildingManager)).GetComponent<BuildingManager>();
        var walls = new List<SandbagsGroup>();
        for (int i = 0; i < 5; i++)
        {
            walls.Add(Make("Wall", typeof(SandbagsGroup)).GetComponent<SandbagsGroup>());
            build.AddObjectToBuild(walls[i]);
        }
        build.AddObjectToBuild(null);
        walls[0].SetBuilding(true);
        Assert.Same(walls[1], build.GetFreeRecource());
        build.RemoveObject(1);
        Assert.Equal(3, Get<int>(walls[4], "indexInList"));
        Assert.Equal(3, build.FreeObjects());

        SquadEngineer squad = Make("Engineers", typeof(SquadEngineer)).GetComponent<SquadEngineer>();
        squad.build = build;
        squad.Finder = Make("Finder", typeof(FindRecources)).GetComponent<FindRecources>();
        var engineers = new List<Engineer>();
        Set(squad, "engineers", engineers);
        int Need(int count, int used, bool wood)
        {
            engineers.Clear();
            for (int i = 0; i < count; i++)
            {
                engineers.Add(Make("Engineer", typeof(Engineer)).GetComponent<Engineer>());
                engineers[i].Used = i < used;
            }
            squad.Finder.recources = wood ? new List<Recource> { Make("Tree", typeof(Recource)).GetComponent<Recource>() } : new List<Recource>();
            squad.CalculateNeedEngineers();
            return squad.needEngineers;
        }
        // 30% of more than five, half of up to five, all when there is no wood; less those building; at most the free objects.
        Assert.Equal(new[] { 2, 3, 2, 0, 3, 0, 0 }, new[] { Need(8, 0, true), Need(10, 0, true), Need(5, 0, true), Need(1, 0, true), Need(5, 0, false), Need(5, 3, true), Need(0, 0, false) });
        foreach (SandbagsGroup wall in walls)
            wall.SetBuilding(true);
        Assert.Equal(0, Need(5, 0, false));
        Assert.Null(build.GetFreeRecource());
    }

    [Fact]
    public void ATreeGivesWoodTillItFallsAndFollowsTheOtherPlayersCuts()
    {
        BattleScene.Build().Start();
        Frames(3);
        Recource tree = Tree(new Vector3(150f, 0f), 100), copy = Tree(new Vector3(160f, 0f), 100);
        Frames(1);
        TreeDestroy look = tree.GetComponent<TreeDestroy>();

        Assert.True(tree.MinusRecource(20));
        Assert.Equal(0, look.CurrentState);
        Assert.True(tree.MinusRecource(45));
        Assert.Equal(2, look.CurrentState);
        // Asking for more than is left gets nothing, yet the tree falls; after that it gives no more.
        Assert.False(tree.MinusRecource(36));
        Assert.Equal(4, look.CurrentState);
        Assert.False(tree.MinusRecource(1));
        Frames(40, 0.05f);
        Assert.Null(tree.GetComponent<Recource>());

        // A state from the other player moves the copy on; an older one is ignored; the last fells it.
        RecourceDestroy copyLook = copy.GetComponent<RecourceDestroy>();
        copyLook.UpdateStateFromMultiplayer(3);
        copyLook.UpdateStateFromMultiplayer(1);
        Assert.Equal(3, copyLook.CurrentState);
        Assert.True(copy.MinusRecource(19));
        Assert.Equal(4, copyLook.CurrentState);
        Assert.Empty(Errors);
    }

    [Fact]
    public void TrapsWatchForTheOtherTeamAndExplosionsSetThemOffOrBreakThem()
    {
        BattleScene battle = BattleScene.Build();
        battle.Start();
        Frames(3);
        Pool.instance.CreateTrap(new Vector3(10f, 0f), "Team1");
        Pool.instance.CreateTrap(new Vector3(20f, 0f), "Team2");
        Pool.instance.CreateTrap(new Vector3(30f, 0f), "Team1");
        Frames(1);
        Trap friend = Pool.instance.aliveTeam1Traps[0], enemy = Pool.instance.aliveTeam2Traps[0], other = Pool.instance.aliveTeam1Traps[^1];
        // The kill zone's layer makes it meet only the other team's soldiers.
        Assert.Equal(LayerMask.NameToLayer("FindTeam2AndSoldier"), friend.transform.GetChild(0).gameObject.layer);
        Assert.Equal(LayerMask.NameToLayer("FindTeam1AndSoldier"), enemy.transform.GetChild(0).gameObject.layer);

        // Without the perk an explosion breaks a trap.
        enemy.Eliminate(Vector2.zero, true);
        Assert.False(enemy.gameObject.activeSelf);
        Assert.Null(MultiplayerObjectManager.Instance.GetObjectsHandler<Trap>().GetObjectByIdOfType(enemy.MultiplayerId));

        // With it, the explosion springs the trap a moment later and it re-arms while hp is left.
        Pool.instance.ExplosionActivatesTrap = true;
        friend.SetNewStartHp(2);
        friend.Eliminate(Vector2.zero, false);
        Assert.True(friend.transform.GetChild(0).gameObject.activeSelf);
        Frames(25, 0.05f);
        Assert.False(friend.transform.GetChild(0).gameObject.activeSelf);
        Assert.Equal(1, Get<int>(friend, "hp"));
        friend.OnAnimationEnd();
        Assert.True(friend.gameObject.activeSelf && friend.transform.GetChild(0).gameObject.activeSelf);

        // A new start hp refills only an unused trap.
        Pool.instance.TrapsStartHpTeam1 = 4;
        Assert.Equal((1, 4), (Get<int>(friend, "hp"), Get<int>(other, "hp")));
        // Both stay listed as alive, so a later start hp reaches them too.
        Assert.True(Pool.instance.aliveTeam1Traps.Contains(friend) && Pool.instance.aliveTeam1Traps.Contains(other));
        Assert.Empty(Errors);
    }
}

using Mirror;
using UnityEngine;
using Xunit;

// J40: multiplayer sync of squads and synced objects, through SquadMultplayerInfo, the level's MultiplayerObjectManager,
// pooled traps and MultiplayerPlayer in host mode in one process.
public class MultiplayerSyncTests : World
{
    /// <summary>The trap prefab as the level's environment data holds it: sprite, animator, trap, kill zone child.</summary>
    public static void TrapPrefabs(EnviormentManagerSO env)
    {
        GameObject trap = BattleScene.Prefab("Trap", typeof(SpriteRenderer), typeof(Animator), typeof(Trap));
        BoxCollider2D zone = BattleScene.Child(trap.transform, "Kill Zone", typeof(BoxCollider2D), typeof(TrapKillZone)).GetComponent<BoxCollider2D>();
        zone.isTrigger = true;
        zone.size = new Vector2(1f, 0.6f);
        env.TrapPrefab = BattleScene.Seal(trap);
        env.DestroyedTrap = BattleScene.Seal(BattleScene.Prefab("Destroyed Trap", typeof(SpriteRenderer)));
    }

    [Fact]
    public void ASquadsIdentityTravelsInAUshortAndARemoteTrapChangeReachesTheSameTrap()
    {
        SquadMultplayerInfo squad = new SquadMultplayerInfo(false, SquadInfo.SquadType.Canon, 200);
        SquadMultplayerInfo back = SquadMultplayerInfo.Decompress(squad.Compessed);
        Assert.Equal((false, SquadInfo.SquadType.Canon, (byte)200), (back.inTeam1, back.squadType, back.squadId));

        BattleScene battle = BattleScene.Build();
        TrapPrefabs(battle.Enviorment);
        battle.Start();
        Frames(3);
        Pool.instance.CreateTrap(new Vector3(-2f, 0f), "Team2");
        Pool.instance.CreateTrap(new Vector3(4f, 0f), "Team2");
        Frames(1);
        Trap near = Pool.instance.aliveTeam2Traps[0], far = Pool.instance.aliveTeam2Traps[^1];
        Assert.NotSame(near, far);

        GameObject playerPrefab = Make("player", typeof(MultiplayerPlayer));
        NetworkManager network = Make("network", typeof(NetworkManager)).GetComponent<NetworkManager>();
        network.playerPrefab = playerPrefab;
        network.gameObject.SetActive(true);
        Frames(1);
        network.StartHost();
        MultiplayerPlayer remote = network.ConnectRemoteClient().identity.GetComponent<MultiplayerPlayer>();

        // The other player's copy of the far trap was destroyed: the host's far trap goes back to the pool, the near one stays.
        MultiplayerObjectsHandler<Trap> traps = MultiplayerObjectManager.Instance.GetObjectsHandler<Trap>();
        remote.CmdObjectStateChanged(typeof(Trap).FullName, far.MultiplayerId, 1);
        Assert.Same(near, traps.GetObjectByIdOfType(near.MultiplayerId));
        Assert.Null(traps.GetObjectByIdOfType(far.MultiplayerId));
        Assert.False(far.gameObject.activeSelf);
        Assert.True(near.gameObject.activeSelf);
    }
}

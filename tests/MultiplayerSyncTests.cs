using Mirror;
using UnityEngine;
using Xunit;

// multiplayer sync of squads, synced objects and engineers, through SquadMultplayerInfo, the level's
// MultiplayerObjectManager, pooled traps, MultiplayerPlayer in host mode in one process, and MultiplayerEngineerSynchronizer.
public class MultiplayerSyncTests : World
{
    [Fact]
    public void ASquadsIdentityTravelsInAUshortAndRemoteTrapAndEngineerChangesReachTheSameObjects()
    {
        SquadMultplayerInfo squad = new SquadMultplayerInfo(false, SquadInfo.SquadType.Canon, 200);
        SquadMultplayerInfo back = SquadMultplayerInfo.Decompress(squad.Compessed);
        Assert.Equal((false, SquadInfo.SquadType.Canon, (byte)200), (back.inTeam1, back.squadType, back.squadId));

        BattleScene battle = BattleScene.Build();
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

        // The other player's engineer, carrying 3 logs, set off for a tree 5 away: the same engineer here takes the
        // load and that tree, and walks at the speed that brings it there together with the remote one.
        GameObject treeObject = BattleScene.Inactive("Tree", typeof(SpriteRenderer), typeof(Recource), typeof(TreeDestroy));
        treeObject.transform.position = new Vector3(-8f, 0f);
        treeObject.SetActive(true);
        battle.Squads.CreateEngineers(true, 1);
        Frames(2);
        Engineer engineer = SquadEngineer.team1.Engineers[0];
        ushort treeId = treeObject.GetComponent<RecourceDestroy>().MultiplayerId;
        var engineers = new MultiplayerEngineerSynchronizer(SquadEngineer.team1, SquadEngineer.team2);
        // The bag byte: bit 7 team 1, the low bits the count.
        engineers.UpdateEngineerRecource(3, engineer.MultiplayerId, treeId, 5f);
        Assert.Equal(0, engineer.RecourceInBag);
        engineers.UpdateEngineerRecource(0x80 | 3, engineer.MultiplayerId, treeId, 5f);
        Assert.Equal(3, engineer.RecourceInBag);
        Assert.True(engineer.MyAnimator.GetBool("Wood"));
        Assert.InRange(engineer.TargetToMove.x, -9f, -7f);
        Assert.Equal(2f * Vector2.Distance(engineer.Position, engineer.TargetToMove) / 5f, Get<float>(engineer, "speed"), 3);
    }
}

using System.Collections.Generic;
using Mirror;
using Mirror.Discovery;
using UnityEngine;
using Xunit;

// Rules the multiplayer chat and sync rest on: bit packing, ids of synced objects, state relay between players in
// host mode, and server discovery on loopback.
public class MultiplayerRulesTests : World
{
    // A synced object type of the test: records the states it is given from the network.
    public class SyncedProbe : MonoBehaviour, IHandableMultiplayerObject
    {
        public ushort MultiplayerId { get; set; }
        public readonly List<byte> received = new List<byte>();
        public void UpdateStateFromMultiplayer(byte newState) => received.Add(newState);
    }

    private static SyncedProbe Probe(float x, float y)
    {
        GameObject go = new GameObject("probe");
        go.transform.position = new Vector3(x, y, 0f);
        return go.AddComponent<SyncedProbe>();
    }

    private static MultiplayerObjectManager Manager()
    {
        MultiplayerObjectManager manager = new GameObject("controller").AddComponent<MultiplayerObjectManager>();
        manager.InitializeInstance();
        return manager;
    }

    [Theory]
    [InlineData(true, 0, 0)]
    [InlineData(false, 6, 255)]
    [InlineData(true, 127, 128)]
    public void SquadInfoAndEngineerBagSurviveTheirPacking(bool team1, byte type, byte id)
    {
        BitCompressor.DecompressSquadInfo(BitCompressor.CompressSquadInfo(team1, type, id), out bool t, out byte ty, out byte i);
        Assert.Equal((team1, type, id), (t, ty, i));

        BitCompressor.DecompressRecourceInBagAndTeam(BitCompressor.CompressRecourceInBagAndTeam(id & 0x7F, team1), out int count, out bool bagTeam1);
        Assert.Equal((id & 0x7F, team1), (count, bagTeam1));
    }

    [Fact]
    public void SceneObjectsGetIdsByPositionAtFrameEndAndTeamSpawnsTheirOwnRange()
    {
        MultiplayerObjectsHandler<SyncedProbe> handler = Manager().GetObjectsHandler<SyncedProbe>();
        SyncedProbe right = Probe(5f, 0f), left = Probe(-3f, 1f), pending = Probe(9f, 0f);
        handler.RegisterNewObjectDelayed(right);
        handler.RegisterNewObjectDelayed(left);
        handler.RegisterNewObjectDelayed(pending);
        handler.RemoveObject(pending);
        Assert.Null(handler.GetObjectByIdOfType(0));

        Frames(1);
        Assert.Same(left, handler.GetObjectByIdOfType(0));
        Assert.Same(right, handler.GetObjectByIdOfType(1));
        Assert.Null(handler.GetObjectByIdOfType(2));

        SyncedProbe team1A = Probe(0f, 0f), team2 = Probe(0f, 0f), team1B = Probe(0f, 0f);
        handler.RegisterNewObjectImmidiatly(team1A, true);
        handler.RegisterNewObjectImmidiatly(team2, false);
        handler.RegisterNewObjectImmidiatly(team1B, true);
        Assert.Equal(team1A.MultiplayerId + 1, team1B.MultiplayerId);
        Assert.NotEqual(team1A.MultiplayerId, team2.MultiplayerId);
        Assert.Same(team2, handler.GetObjectByIdOfType(team2.MultiplayerId));

        handler.RemoveObject(team1A);
        Assert.Null(handler.GetObjectByIdOfType(team1A.MultiplayerId));
        Assert.Same(left, handler.GetObjectByIdOfType(0));
    }

    [Fact]
    public void AStateSentByOnePlayerReachesTheSameObjectOfTheOthersOnly()
    {
        MultiplayerObjectsHandler<SyncedProbe> handler = Manager().GetObjectsHandler<SyncedProbe>();
        SyncedProbe a = Probe(0f, 0f), b = Probe(1f, 0f);
        handler.RegisterNewObjectDelayed(a);
        handler.RegisterNewObjectDelayed(b);
        GameObject playerPrefab = Make("player", typeof(MultiplayerPlayer));
        NetworkManager network = Make("network", typeof(NetworkManager)).GetComponent<NetworkManager>();
        network.playerPrefab = playerPrefab;
        network.gameObject.SetActive(true);
        Frames(1);

        // Without a player (single player) a change goes nowhere.
        handler.ObjectStateChanged(b.MultiplayerId, 3);

        network.StartHost();
        MultiplayerPlayer remote = network.ConnectRemoteClient().identity.GetComponent<MultiplayerPlayer>();
        Assert.False(remote.isLocalPlayer);
        Assert.True(MultiplayerPlayer.LocalPlayer.isLocalPlayer);

        // The host's own change was applied by the host already; the other player's reaches the host's copy.
        handler.ObjectStateChanged(b.MultiplayerId, 1);
        remote.CmdObjectStateChanged(typeof(SyncedProbe).FullName, b.MultiplayerId, 2);
        remote.CmdObjectStateChanged(typeof(SyncedProbe).FullName, 999, 4);

        Assert.Empty(a.received);
        Assert.Equal(new byte[] { 2 }, b.received);

        network.StopHost();
        Assert.True(MultiplayerPlayer.LocalPlayer == null);
    }

    [Fact]
    public void DiscoveryFindsTheHostOnLoopbackAndAsksAgainEachInterval()
    {
        NWarsNetworkDiscovery discovery = Make("discovery", typeof(NWarsNetworkDiscovery)).GetComponent<NWarsNetworkDiscovery>();
        discovery.gameObject.SetActive(true);
        List<string> found = new List<string>();
        discovery.ServerFound += response => found.Add(response.serverName);

        discovery.StartDiscovery();
        Frames(2);
        Assert.Empty(found);

        discovery.AdvertiseServer();
        Assert.NotEqual(0, discovery.serverBroadcastListenPort);
        discovery.StartDiscovery();
        for (int i = 0; i < 20 && found.Count == 0; i++)
        {
            Frames(1);
            System.Threading.Thread.Sleep(5);
        }
        Assert.Equal(new[] { SystemInfo.deviceName }, found);

        for (int i = 0; i < 400 && found.Count < 2; i++)
        {
            Frames(1, 0.05f);
            System.Threading.Thread.Sleep(1);
        }
        Assert.Equal(2, found.Count);
        discovery.StopDiscovery();
    }
}

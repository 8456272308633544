/*
 * Checks the layers the multiplayer code rests on: BitCompressor round-trips squad info,
 * MultiplayerObjectsHandler gives ids to synced objects, state changes pass between players
 * through MultiplayerPlayer commands in host mode, and NWarsRoomManager carries its players into
 * the gameplay scene and back. SyncedProbe records each state it receives, so a test sees which
 * object a change reached and how often. Manager makes a fresh MultiplayerObjectManager for each
 * test and initializes it before any handler is asked for. Probes are placed at chosen positions
 * because delayed ids follow position.
 */
using System.Collections.Generic;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Rules the multiplayer chat and sync rest on: bit packing, ids of synced objects, state relay between players in
// host mode, and the room manager's hand-over of its players to the gameplay scene.
public class MultiplayerRulesTests : World
{
    // A synced object type of the test: records the states it is given from the network.
    public class SyncedProbe : MonoBehaviour, IHandableMultiplayerObject
    {
        /// <summary>
        /// Set by the handler on registration; tests compare these ids with each other or look
        /// objects up by them rather than expecting fixed numbers.
        /// </summary>
        public ushort MultiplayerId { get; set; }
        /// <summary>
        /// Each state is appended in arrival order, so a test can tell both whether and how often
        /// the probe was reached.
        /// </summary>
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
        // Called before GetObjectsHandler is used on this manager.
        manager.InitializeInstance();
        return manager;
    }

    [Fact]
    public void SquadInfoSurvivesItsPackingWithEveryBitInUse()
    {
        // 127 is the largest seven-bit value and 128 has only its top bit set; with team1 true the
        // round trip must return all three unchanged.
        BitCompressor.DecompressSquadInfo(BitCompressor.CompressSquadInfo(true, 127, 128), out bool team1, out byte type, out byte id);
        Assert.Equal((true, (byte)127, (byte)128), (team1, type, id));
    }

    [Fact]
    public void SceneObjectsGetIdsByPositionAtFrameEndAndTeamSpawnsTheirOwnRange()
    {
        MultiplayerObjectsHandler<SyncedProbe> handler = Manager().GetObjectsHandler<SyncedProbe>();
        SyncedProbe right = Probe(5f, 0f), left = Probe(-3f, 1f), pending = Probe(9f, 0f);
        // Delayed registration gives no id yet: until a frame ends, id 0 finds nothing.
        handler.RegisterNewObjectDelayed(right);
        handler.RegisterNewObjectDelayed(left);
        handler.RegisterNewObjectDelayed(pending);
        // The pending probe is removed before the frame ends, so it never receives an id.
        handler.RemoveObject(pending);
        Assert.Null(handler.GetObjectByIdOfType(0));

        // At frame end the remaining probes get ids by position, not by registration order: left
        // at x -3 gets 0, right at x 5 gets 1, and id 2 stays empty.
        Frames(1);
        Assert.Same(left, handler.GetObjectByIdOfType(0));
        Assert.Same(right, handler.GetObjectByIdOfType(1));
        Assert.Null(handler.GetObjectByIdOfType(2));

        SyncedProbe team1A = Probe(0f, 0f), team2 = Probe(0f, 0f), team1B = Probe(0f, 0f);
        // Immediate registration takes an id at once from the team's own range: team1A and team1B
        // get consecutive ids although the team-2 probe was registered between them.
        handler.RegisterNewObjectImmidiatly(team1A, true);
        handler.RegisterNewObjectImmidiatly(team2, false);
        handler.RegisterNewObjectImmidiatly(team1B, true);
        Assert.Equal(team1A.MultiplayerId + 1, team1B.MultiplayerId);
        Assert.NotEqual(team1A.MultiplayerId, team2.MultiplayerId);
        Assert.Same(team2, handler.GetObjectByIdOfType(team2.MultiplayerId));

        // Removing an object frees only its own id; the scene probe with id 0 is still found.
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
        // One frame lets the delayed registrations give a and b their ids before any state is
        // sent.
        Frames(1);

        // Without a player (single player) a change goes nowhere.
        handler.ObjectStateChanged(b.MultiplayerId, 3);

        network.StartHost();
        // In host mode in one process the remote client's player is not local, and
        // MultiplayerPlayer.LocalPlayer is the host's.
        MultiplayerPlayer remote = network.ConnectRemoteClient().identity.GetComponent<MultiplayerPlayer>();
        Assert.False(remote.isLocalPlayer);
        Assert.True(MultiplayerPlayer.LocalPlayer.isLocalPlayer);

        // The host's own change was applied by the host already; the other player's reaches the host's copy.
        handler.ObjectStateChanged(b.MultiplayerId, 1);
        // A command from the other player names the type by its full name and the object by id;
        // the host's handler hands state 2 to b.
        remote.CmdObjectStateChanged(typeof(SyncedProbe).FullName, b.MultiplayerId, 2);
        // Id 999 matches no registered probe, so this state reaches neither a nor b.
        remote.CmdObjectStateChanged(typeof(SyncedProbe).FullName, 999, 4);

        Assert.Empty(a.received);
        // b holds only 2: the change 3 made before the host started went nowhere, and the host's
        // own 1 was not applied to b again.
        Assert.Equal(new byte[] { 2 }, b.received);

        network.StopHost();
        // Unity's == on a destroyed object compares equal to null, so this holds whether
        // LocalPlayer was cleared or its object destroyed.
        Assert.True(MultiplayerPlayer.LocalPlayer == null);
    }

    [Fact]
    public void TheRoomHandsItsPlayersToTheBattleInTheirTeams_TheWinnerScreenShowsTheWinnerAndLeadsBackToTheRoom()
    {
        // Room and Game are the build scenes, so ServerChangeScene and the return to the room can
        // load them by name.
        SceneManager.SetBuildScenes("Room", "Game");
        Program.Boot();
        ChatUI chat = Make("chat", typeof(ChatUI), typeof(PhrasesChatUI)).GetComponent<ChatUI>();
        Set(chat, "chatCanvasUI", BattleScene.Child(chat.transform, "canvas"));
        Set(chat, "messagesText", BattleScene.Child(chat.transform, "messages", typeof(Text)).GetComponent<Text>());
        // Room phrases, French level phrases and Russian level phrases all differ, so the button's
        // text shows which set the panel picked after the scene change.
        Button phraseButton = MultiplayerChatTests.PhrasePanel(chat, MultiplayerChatTests.Phrases("Привет!"));
        Set(chat.GetComponent<PhrasesChatUI>(), "levelPhrasesFr", MultiplayerChatTests.Phrases("Vive l'Empereur!"));
        Set(chat.GetComponent<PhrasesChatUI>(), "levelPhrasesRu", MultiplayerChatTests.Phrases("Ура!"));
        NWarsRoomManager room = Make("room", typeof(NWarsRoomManager)).GetComponent<NWarsRoomManager>();
        room.roomPlayerPrefab = BattleScene.Seal(BattleScene.Prefab("room player", typeof(NWarsRoomPlayer))).GetComponent<NWarsRoomPlayer>();
        room.playerPrefab = BattleScene.Seal(BattleScene.Prefab("player", typeof(MultiplayerPlayer)));
        room.RoomScene = "Room";
        room.GameplayScene = "Game";
        // What the Game scene holds when loaded: a battle built in loading mode and started.
        Engine.SceneContent["Game"] = () => BattleScene.Build(loading: true).Start();
        chat.gameObject.SetActive(true);
        room.gameObject.SetActive(true);
        room.StartHost();
        NetworkConnectionToClient guest = room.ConnectRemoteClient();
        Frames(1);

        // Room players are swapped for game players; three frames let the scene load and players
        // spawn.
        room.ServerChangeScene("Game");
        Frames(3);
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        Assert.True(NetworkServer.active);
        // The host's game player is team 1 and is its connection's identity; the guest's player is
        // team 2.
        Assert.True(MultiplayerPlayer.LocalPlayer.inTeam1);
        Assert.Same(MultiplayerPlayer.LocalPlayer.gameObject, NetworkServer.localConnection.identity);
        Assert.False(guest.identity.GetComponent<MultiplayerPlayer>().inTeam1);
        // The team in control is team 1, the French, so the chat's quick phrases are theirs.
        Assert.Equal("Vive l'Empereur!", phraseButton.transform.GetChild(0).GetComponent<Text>().text);

        // Team 2's base falls: the winner screen names the host and dresses his general in his team's skin.
        SoldiersBase.team2.Hited(1000f);
        LevelWinnerMultiplayerBackground shown = null;
        for (int i = 0; i < 600 && shown == null; i++, Frames(1))
            shown = Object.FindObjectOfType<LevelWinnerMultiplayerBackground>();
        Frames(60);
        Assert.Equal(SystemInfo.deviceName + " победил!", Get<Text>(shown, "winnerGeneral").text);
        // parts[1] of the winner's skin must use the controller of team 1's default part for slot
        // 1 and be shown.
        SpriteAnimator hat = Get<SpriteAnimator[]>(Get<GeneralSkin>(shown, "winnerGeneralSkin"), "parts")[1];
        Assert.Same(LevelData.Instance.GetSkinPartGroup(true)[1].DefaultPart.Controller, hat.Controller);
        Assert.True(hat.gameObject.activeSelf);

        // Then the players go back to the room, whose own manager gives way to the running one.
        Engine.SceneContent["Room"] = () => Make("room", typeof(NWarsRoomManager)).SetActive(true);
        // 700 frames cover the winner screen's stay and the load of Room.
        Frames(700);
        Assert.Equal("Room", SceneManager.GetActiveScene().name);
        // The running manager stays NetworkManager.singleton and the one made by the Room content
        // is gone, leaving a single NWarsRoomManager with the server still up.
        Assert.Same(room, NetworkManager.singleton);
        Assert.Single(Object.FindObjectsOfType<NWarsRoomManager>());
        Assert.True(NetworkServer.active);

        // The host stops: the room players, replaced by game players, leave too, and the chat listens to no one.
        room.StopHost();
        // Once the host stops, the chat keeps no room player to listen to.
        Assert.Empty(Get<List<NWarsRoomPlayer>>(chat, "playersToListen"));
        Assert.Empty(Errors);
    }
}

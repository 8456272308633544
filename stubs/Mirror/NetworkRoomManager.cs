// Stand-in for Mirror's NetworkRoomManager in host mode in one process: room players for joining connections, and
// on the change to the gameplay scene a game player for each of them, handed to OnRoomServerSceneLoadedForPlayer.
using System.Collections.Generic;
using UnityEngine;

namespace Mirror
{
    public class NetworkRoomManager : NetworkManager
    {
        [Scene]
        public string RoomScene;

        [Scene]
        public string GameplayScene;

        public NetworkRoomPlayer roomPlayerPrefab;

        public List<NetworkRoomPlayer> roomSlots = new List<NetworkRoomPlayer>();

        private readonly List<NetworkConnectionToClient> roomConnections = new List<NetworkConnectionToClient>();

        public override void OnServerAddPlayer(NetworkConnectionToClient conn)
        {
            NetworkRoomPlayer roomPlayer = Instantiate(roomPlayerPrefab);
            roomPlayer.index = roomSlots.Count;
            roomSlots.Add(roomPlayer);
            roomConnections.Add(conn);
            NetworkServer.AddPlayerForConnection(conn, roomPlayer.gameObject);
        }

        public override void OnServerSceneChanged(string sceneName)
        {
            if (sceneName != GameplayScene)
                return;

            for (int i = 0; i < roomSlots.Count; i++)
            {
                GameObject gamePlayer = Instantiate(playerPrefab);
                if (OnRoomServerSceneLoadedForPlayer(roomConnections[i], roomSlots[i].gameObject, gamePlayer))
                    NetworkServer.ReplacePlayerForConnection(roomConnections[i], gamePlayer);
            }
        }

        public virtual bool OnRoomServerSceneLoadedForPlayer(NetworkConnectionToClient conn, GameObject roomPlayer, GameObject gamePlayer)
        {
            return true;
        }
    }
}

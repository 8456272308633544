// Stand-in for Mirror's NetworkServer and NetworkConnectionToClient in host mode in one process: the host's own
// connection and the connections of remote clients, the players added for them, their start/stop callbacks, and a
// remote client leaving.
using System.Collections.Generic;
using UnityEngine;

namespace Mirror
{
    public class NetworkConnectionToClient
    {
        public readonly int connectionId;

        /// <summary>The player object of this connection (Mirror keeps its NetworkIdentity here).</summary>
        public GameObject identity { get; internal set; }

        /// <summary>Every player object this connection was given: a replaced room player stays its own, as in Mirror.</summary>
        internal readonly List<GameObject> owned = new List<GameObject>();

        public NetworkConnectionToClient(int connectionId)
        {
            this.connectionId = connectionId;
        }

        /// <summary>The client leaves: its objects stop on the host and are destroyed.</summary>
        public void Disconnect()
        {
            NetworkServer.connections.Remove(connectionId);
            NetworkServer.StopOwned(this, true);
        }
    }

    public static class NetworkServer
    {
        public static bool active { get; private set; }

        /// <summary>The host's own client connection (id 0).</summary>
        public static NetworkConnectionToClient localConnection { get; private set; }

        public static readonly Dictionary<int, NetworkConnectionToClient> connections = new Dictionary<int, NetworkConnectionToClient>();

        private static int nextConnectionId = 1;

        internal static void Listen()
        {
            active = true;
            localConnection = new NetworkConnectionToClient(0);
            connections[0] = localConnection;
        }

        /// <summary>Stand-in: a remote client connects to the host; its objects are the host's copies.</summary>
        internal static NetworkConnectionToClient ConnectRemote()
        {
            NetworkConnectionToClient conn = new NetworkConnectionToClient(nextConnectionId++);
            connections[conn.connectionId] = conn;
            return conn;
        }

        public static bool AddPlayerForConnection(NetworkConnectionToClient conn, GameObject player)
        {
            conn.identity = player;
            conn.owned.Add(player);
            StartBehaviours(conn, player);
            return true;
        }

        public static bool ReplacePlayerForConnection(NetworkConnectionToClient conn, GameObject player)
        {
            GameObject previous = conn.identity;
            if (previous != null)
                foreach (NetworkBehaviour behaviour in previous.GetComponents<NetworkBehaviour>())
                    behaviour.isLocalPlayer = false;
            return AddPlayerForConnection(conn, player);
        }

        public static void Shutdown()
        {
            foreach (NetworkConnectionToClient conn in connections.Values)
                StopOwned(conn, false);
            connections.Clear();
            localConnection = null;
            active = false;
            nextConnectionId = 1;
        }

        internal static void StopOwned(NetworkConnectionToClient conn, bool destroy)
        {
            foreach (GameObject player in conn.owned)
            {
                if (player == null)
                    continue;
                foreach (NetworkBehaviour behaviour in player.GetComponents<NetworkBehaviour>())
                    behaviour.StopOnClient();
                if (destroy)
                    Object.Destroy(player);
            }
            conn.owned.Clear();
            conn.identity = null;
        }

        private static void StartBehaviours(NetworkConnectionToClient conn, GameObject player)
        {
            NetworkBehaviour[] behaviours = player.GetComponents<NetworkBehaviour>();
            foreach (NetworkBehaviour behaviour in behaviours)
            {
                behaviour.isClient = true;
                behaviour.isLocalPlayer = conn == localConnection;
            }
            foreach (NetworkBehaviour behaviour in behaviours)
                behaviour.OnStartServer();
            foreach (NetworkBehaviour behaviour in behaviours)
                behaviour.OnStartClient();
            foreach (NetworkBehaviour behaviour in behaviours)
                if (behaviour.isLocalPlayer)
                    behaviour.OnStartLocalPlayer();
        }
    }
}

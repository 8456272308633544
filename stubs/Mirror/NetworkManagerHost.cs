// Stand-in for the player and scene side of Mirror's NetworkManager in host mode in one process: the player prefab,
// adding a player for a connection, a remote client joining the host, and the server changing scene.
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Mirror
{
    public partial class NetworkManager
    {
        public GameObject playerPrefab;

        public virtual void OnServerAddPlayer(NetworkConnectionToClient conn)
        {
            NetworkServer.AddPlayerForConnection(conn, Instantiate(playerPrefab));
        }

        /// <summary>Stand-in: a remote client joins the running host and gets its player, as its AddPlayer message would.</summary>
        public NetworkConnectionToClient ConnectRemoteClient()
        {
            NetworkConnectionToClient conn = NetworkServer.ConnectRemote();
            OnServerAddPlayer(conn);
            return conn;
        }

        /// <summary>Loads the scene for the host and every client; OnServerSceneChanged follows once it is loaded.</summary>
        public virtual void ServerChangeScene(string newSceneName)
        {
            SceneManager.sceneLoaded += OnNetworkSceneLoaded;
            SceneManager.LoadScene(newSceneName);
        }

        public virtual void OnServerSceneChanged(string sceneName)
        {
        }

        private void OnNetworkSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            SceneManager.sceneLoaded -= OnNetworkSceneLoaded;
            OnServerSceneChanged(scene.name);
        }
    }
}

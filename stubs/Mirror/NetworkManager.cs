// Stand-in for Mirror's NetworkManager: the singleton, its mode, and host/client start and stop in one process.
namespace Mirror
{
    public enum NetworkManagerMode
    {
        Offline,
        ServerOnly,
        ClientOnly,
        Host,
    }

    public partial class NetworkManager : UnityEngine.MonoBehaviour
    {
        public static NetworkManager singleton { get; internal set; }

        public NetworkManagerMode mode { get; private set; }

        // Public virtual as in Mirror, so derived managers can override them.
        public virtual void Awake()
        {
            if (singleton == null)
                singleton = this;
        }

        public virtual void OnDestroy()
        {
            if (ReferenceEquals(singleton, this))
            {
                singleton = null;
                NetworkServer.Shutdown();
            }
        }

        public void StartHost()
        {
            mode = NetworkManagerMode.Host;
            NetworkServer.Listen();
            // The host's own client joins at once and gets its player.
            OnServerAddPlayer(NetworkServer.localConnection);
        }

        public void StopHost()
        {
            mode = NetworkManagerMode.Offline;
            NetworkServer.Shutdown();
        }

        public void StopClient() => StopHost();
    }
}

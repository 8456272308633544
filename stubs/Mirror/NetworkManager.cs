// Stand-in for Mirror's NetworkManager: the singleton kept across scene loads, its mode, and host/client start and
// stop in one process.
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

        public bool dontDestroyOnLoad = true;

        // Public virtual as in Mirror, so derived managers can override them. As in Mirror, the first manager lives on
        // across scene loads, and another one that a loaded scene brings removes itself.
        public virtual void Awake()
        {
            if (dontDestroyOnLoad)
            {
                if (singleton != null && singleton != this)
                {
                    UnityEngine.Debug.LogWarning("A network manager already lives on from an earlier scene: this one removes itself.");
                    Destroy(gameObject);
                    return;
                }
                DontDestroyOnLoad(gameObject);
            }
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

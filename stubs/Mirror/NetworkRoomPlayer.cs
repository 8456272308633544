// Stand-in for Mirror's NetworkRoomPlayer: a player in the room (lobby), kept across scene changes, with its slot index.
namespace Mirror
{
    public class NetworkRoomPlayer : NetworkBehaviour
    {
        [SyncVar]
        public int index;

        public virtual void Start()
        {
            DontDestroyOnLoad(gameObject);
        }
    }
}

// Stand-in for Mirror's NetworkBehaviour: where this copy runs (client, local player) and the start/stop
// callbacks, called by NetworkServer when a player is added or the host stops.
namespace Mirror
{
    public abstract class NetworkBehaviour : UnityEngine.MonoBehaviour
    {
        public bool isClient { get; internal set; }

        public bool isLocalPlayer { get; internal set; }

        public virtual void OnStartServer()
        {
        }

        public virtual void OnStartClient()
        {
        }

        public virtual void OnStartLocalPlayer()
        {
        }

        public virtual void OnStopClient()
        {
        }

        internal void StopOnClient()
        {
            if (!isClient)
                return;
            isClient = false;
            OnStopClient();
        }

        // As in Mirror, a networked object destroyed on a client stops there first.
        private void OnDestroy() => StopOnClient();
    }
}

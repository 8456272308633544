// Stand-in for Mirror's LAN discovery base: the game's own discovery component derives from it; loopback only.
namespace Mirror.Discovery
{
    public abstract partial class NetworkDiscoveryBase<TRequest, TResponse> : UnityEngine.MonoBehaviour
    {
    }
}

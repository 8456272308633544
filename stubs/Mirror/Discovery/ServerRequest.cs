// Stand-in for Mirror's discovery ServerRequest: the empty request a client broadcasts to find servers.
namespace Mirror.Discovery
{
    public struct ServerRequest : NetworkMessage
    {
    }
}

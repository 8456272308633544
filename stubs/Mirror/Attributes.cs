// Stand-in for Mirror's [Command], [ClientRpc] and [SyncVar]: markers only. In host mode in one process a command
// runs at once on the host and a client call runs at once on the host's client, so a plain call is what Mirror does.
using System;

namespace Mirror
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute
    {
    }

    // One process holds one copy of each networked object, so a field set on the server is what every client reads.
    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : UnityEngine.PropertyAttribute
    {
    }

    // Mirror's base of every network message struct.
    public interface NetworkMessage
    {
    }
}

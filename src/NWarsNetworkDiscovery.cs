using System;
using System.Net;
using Mirror.Discovery;
using UnityEngine;

/// <summary>
/// Finds games on the local network. A host answers under its device name; each answer a client gets
/// raises ServerFound.
/// </summary>
public class NWarsNetworkDiscovery : NetworkDiscoveryBase<ServerRequest, ServerResponse>
{
    public event Action<ServerResponse> ServerFound;

    protected override ServerResponse ProcessRequest(ServerRequest request, IPEndPoint endpoint)
    {
        return new ServerResponse { serverName = SystemInfo.deviceName };
    }

    protected override void ProcessResponse(ServerResponse response, IPEndPoint endpoint)
    {
        ServerFound?.Invoke(response);
    }
}

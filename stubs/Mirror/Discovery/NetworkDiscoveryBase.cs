// Stand-in for Mirror's LAN discovery base, in one process and without sockets: a request that a client starts
// reaches every server advertising in this process, as a broadcast on loopback would, and each answer is handed to
// ProcessResponse during the client's next Update, as Mirror does on the main thread.
using System.Collections.Generic;
using System.Net;

namespace Mirror.Discovery
{
    public abstract class NetworkDiscoveryBase<TRequest, TResponse> : UnityEngine.MonoBehaviour
    {
        private static readonly List<NetworkDiscoveryBase<TRequest, TResponse>> advertising = new List<NetworkDiscoveryBase<TRequest, TResponse>>();

        private static readonly IPEndPoint loopback = new IPEndPoint(IPAddress.Loopback, 0);

        private readonly Queue<TResponse> responses = new Queue<TResponse>();

        protected abstract TResponse ProcessRequest(TRequest request, IPEndPoint endpoint);

        protected abstract void ProcessResponse(TResponse response, IPEndPoint endpoint);

        public void AdvertiseServer()
        {
            if (!advertising.Contains(this))
                advertising.Add(this);
        }

        public void StartDiscovery()
        {
            foreach (NetworkDiscoveryBase<TRequest, TResponse> server in advertising)
                responses.Enqueue(server.ProcessRequest(default, loopback));
        }

        private void Update()
        {
            while (responses.Count > 0)
                ProcessResponse(responses.Dequeue(), loopback);
        }

        private void OnDestroy() => advertising.Remove(this);
    }
}

// Stand-in for the working part of Mirror's NetworkDiscoveryBase, on loopback only: the server listens on
// 127.0.0.1 (port 0 picks a free one, which discovery in the same process then uses), a client sends its request
// there and each answer is handed to ProcessResponse during Update, as Mirror does on the main thread.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;

namespace Mirror.Discovery
{
    public abstract partial class NetworkDiscoveryBase<TRequest, TResponse>
    {
        public int serverBroadcastListenPort;

        public bool enableActiveDiscovery = true;

        public float ActiveDiscoveryInterval = 3f;

        private static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true };

        private UdpClient serverUdpClient;
        private UdpClient clientUdpClient;
        private float nextRequestTime;

        protected abstract TResponse ProcessRequest(TRequest request, IPEndPoint endpoint);

        protected abstract void ProcessResponse(TResponse response, IPEndPoint endpoint);

        protected virtual TRequest GetRequest() => default;

        public void AdvertiseServer()
        {
            StopServer();
            serverUdpClient = new UdpClient(new IPEndPoint(IPAddress.Loopback, serverBroadcastListenPort));
            serverBroadcastListenPort = ((IPEndPoint)serverUdpClient.Client.LocalEndPoint).Port;
        }

        public void StartDiscovery()
        {
            StopDiscovery();
            clientUdpClient = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            BroadcastDiscoveryRequest();
        }

        public void StopDiscovery()
        {
            clientUdpClient?.Close();
            clientUdpClient = null;
        }

        public void BroadcastDiscoveryRequest()
        {
            if (clientUdpClient == null || serverBroadcastListenPort == 0)
                return;
            Send(clientUdpClient, GetRequest(), new IPEndPoint(IPAddress.Loopback, serverBroadcastListenPort));
            nextRequestTime = UnityEngine.Time.time + ActiveDiscoveryInterval;
        }

        public virtual void Update()
        {
            IPEndPoint endpoint = new IPEndPoint(IPAddress.Loopback, 0);
            while (serverUdpClient != null && serverUdpClient.Available > 0)
            {
                TRequest request = Read<TRequest>(serverUdpClient.Receive(ref endpoint));
                Send(serverUdpClient, ProcessRequest(request, endpoint), endpoint);
            }
            while (clientUdpClient != null && clientUdpClient.Available > 0)
                ProcessResponse(Read<TResponse>(clientUdpClient.Receive(ref endpoint)), endpoint);

            if (clientUdpClient != null && enableActiveDiscovery && UnityEngine.Time.time >= nextRequestTime)
                BroadcastDiscoveryRequest();
        }

        public virtual void OnDestroy()
        {
            StopServer();
            StopDiscovery();
        }

        private void StopServer()
        {
            serverUdpClient?.Close();
            serverUdpClient = null;
        }

        private static void Send<T>(UdpClient client, T message, IPEndPoint endpoint)
        {
            byte[] data = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(message, json));
            client.Send(data, data.Length, endpoint);
        }

        private static T Read<T>(byte[] data) => JsonSerializer.Deserialize<T>(Encoding.UTF8.GetString(data), json);
    }
}

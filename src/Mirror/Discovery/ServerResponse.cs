namespace Mirror.Discovery
{
    /// <summary>
    /// A server's answer to discovery: the name it is listed under.
    /// </summary>
    public struct ServerResponse : NetworkMessage
    {
        public string serverName;
    }
}

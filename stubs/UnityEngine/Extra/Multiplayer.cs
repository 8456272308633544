// Stand-in for Unity's SystemInfo.deviceName, the name a host announces its game under on the local network.
namespace UnityEngine
{
    public static partial class SystemInfo
    {
        public static string deviceName => System.Environment.MachineName;
    }
}

// Stand-in for the Debug.LogError overload that also names a context object (the ground files call it).
namespace UnityEngine
{
    public static partial class Debug
    {
        public static void LogError(object message, Object context) => LogError(message);
    }
}

// Stand-in for Unity's UnityEngine.Assertions: the game imports the namespace and calls none of Assert's
// members, so Assert is here, empty, only for the namespace to exist.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}

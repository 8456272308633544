// Stand-in for Unity's UnityEngine.Playables: the game only imports the namespace, so it holds just the director component, which plays nothing.
namespace UnityEngine.Playables
{
    public partial class PlayableDirector : Behaviour
    {
    }
}

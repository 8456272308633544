// Stand-in for Unity's Canvas: the game only looks it up and reads its RectTransform.
namespace UnityEngine
{
    public partial class Canvas : Behaviour
    {
    }
}

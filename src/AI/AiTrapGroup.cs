using UnityEngine;

namespace AI
{
    /// <summary>
    /// Marks a build target of the AI as a trap group: AiManager queues it together with the
    /// target built just before it.
    /// </summary>
    public class AiTrapGroup : MonoBehaviour
    {
    }
}

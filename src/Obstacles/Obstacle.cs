using MainMenu;
using UnityEngine;

namespace Obstacles
{
    /// <summary>
    /// Something in the camp the general can't stand on; a tap on it sends him to the nearest of
    /// its approach points.
    /// </summary>
    public class Obstacle : MonoBehaviour
    {
        [SerializeField] private Transform[] approachPoints = new Transform[0];

        /// <summary>
        /// The approach point closest to the general; needs at least one point.
        /// </summary>
        public Vector2 NearestPoint
        {
            get
            {
                Vector2 generalPosition = General.instance.transform.position;
                Vector2 nearest = approachPoints[0].position;

                for (int i = 1; i < approachPoints.Length; i++)
                {
                    Vector2 point = approachPoints[i].position;
                    if ((point - generalPosition).sqrMagnitude < (nearest - generalPosition).sqrMagnitude)
                        nearest = point;
                }

                return nearest;
            }
        }
    }
}

/*
 * Holds a serialized distance to keep from this obstacle, exposed read-only as OffsetFromObstacle.
 */
using UnityEngine;

public class SolidObstacle : MonoBehaviour
{
    [SerializeField] private float offsetFromObstacle = 0.5f;

    public float OffsetFromObstacle => offsetFromObstacle;
}

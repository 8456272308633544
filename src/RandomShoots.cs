using UnityEngine;

/// <summary>
/// The delays between rifle shots in cutscene levels, MinDelay to MaxDelay; LevelSoldiersRushStartEnd
/// times its background rifle fire by them.
/// </summary>
public class RandomShoots : MonoBehaviour
{
    [SerializeField] private float minDelay = 0.3f;
    [SerializeField] private float maxDelay = 1.5f;

    public float MinDelay => minDelay;
    public float MaxDelay => maxDelay;
}

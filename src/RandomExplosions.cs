using UnityEngine;

/// <summary>
/// The delays between shell hits in cutscene levels, MinDelay to MaxDelay; LevelSoldiersRushStartEnd
/// times its background explosions by them.
/// </summary>
public class RandomExplosions : MonoBehaviour
{
    [SerializeField] private float minDelay = 1f;
    [SerializeField] private float maxDelay = 4f;

    public float MinDelay => minDelay;
    public float MaxDelay => maxDelay;
}

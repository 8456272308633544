/*
 * Holds fire zone settings read from a serialized config: burn time, counts of small, medium and
 * big fires, a maximum delay and the fire damage prefab, all exposed through read-only properties.
 */
using UnityEngine;

[System.Serializable]
public class MolotovFireZone //отдельный класс для удобной работы с конфигом
{
    [SerializeField] private float fireTime;
    [SerializeField] private int smallFiresCount;
    [SerializeField] private int mediumFiresCount;
    [SerializeField] private int bigFiresCount;
    [SerializeField, Space] private float maxDelay;
    /// <summary>
    /// Not serialized, so this initializer value is always used.
    /// </summary>
    [Space] private ShootsManager.GlowInfo blinkGlow = new ShootsManager.GlowInfo(3, 0.1f, 0.2f, new Vector2(0, 2), 0, 0);

    [SerializeField, Space] private FireDamage fireStatsPrefab;

    public float FireTime => fireTime;
    public int SmallFiresCount => smallFiresCount;
    public int MediumFiresCount => mediumFiresCount;
    public FireDamage FireStatsPrefab => fireStatsPrefab;
    public float MaxDelay => maxDelay;
    public int BigFiresCount => bigFiresCount;
    public ShootsManager.GlowInfo BlinkGlow => blinkGlow;
}

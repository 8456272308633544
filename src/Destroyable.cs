/*
 * Base for objects that can be eliminated and set alight: SetOnFire scatters a random number of
 * fire effects around the object through ShootsManager and asks the subclass to recolor it as
 * burned until a recolor succeeds.
 */
using UnityEngine;

public abstract class Destroyable : MonoBehaviour
{
    [Space]
    [SerializeField]
    private Vector2 fireSpawnRangeRadius = new Vector2(1,0.4f);
    [SerializeField]
    private bool changeColorWhenBurned;

    [SerializeField]
    private Fire.TypeFlagged aviableFire;
    [SerializeField]
    private int minFireCount;
    [SerializeField]
    private int maxFireCount;
    [SerializeField]
    private Vector2 fireOffset;

    /// <summary>
    /// Becomes true only when a recolor succeeds, so a failed attempt is retried on the next
    /// SetOnFire.
    /// </summary>
    private bool burned;

    public abstract void Eliminate(Vector2 senderPosition, bool byTeam1);

    /// <summary>
    /// Subclasses return true once they have applied burned colors; the base applies none.
    /// </summary>
    public virtual bool TryChangeColorsToBurned(float duration)
    {
        return false;
    }
    public bool SetOnFire(float duration)
    {
        if (Fire.TypeFlaggedIsEmpty(aviableFire) || maxFireCount <= 0)
        {
            return false;
        }

        Vector2 fireSourcePosition = transform.position;

        // The integer upper bound is exclusive, hence the +1: min 2 and max 4 give 2, 3 or 4
        // fires.
        int fireCount = Random.Range(minFireCount, maxFireCount + 1);

        for (int i = 0; i < fireCount; i++)
        {
            Vector2 spawnPosition = fireSourcePosition;

            // Each fire lands within ±radius on each axis, then fireOffset shifts it.
            spawnPosition.x += Random.Range(-fireSpawnRangeRadius.x, fireSpawnRangeRadius.x);
            spawnPosition.y += Random.Range(-fireSpawnRangeRadius.y, fireSpawnRangeRadius.y);

            spawnPosition.x += fireOffset.x;
            spawnPosition.y += fireOffset.y;

            Fire.Type fireType = Fire.TypeFlaggedToRandomType(aviableFire);

            float flySpeed = Random.Range(0.8f, 1.2f);
            float randomTimeOffset = Random.Range(0f, 3f);

            float lifeTime = duration;

            ShootsManager.instance.ShowFire(
                position: spawnPosition,
                fireType: fireType,
                flipX: CachedMath.RandomBool,
                startDelay: randomTimeOffset,
                fadeInOutTime: 1f,
                showTime: lifeTime,
                animationSpeed: flySpeed);
        }

        if (changeColorWhenBurned && !burned)
        {
            burned = TryChangeColorsToBurned(duration);
        }

        return true;
    }
}

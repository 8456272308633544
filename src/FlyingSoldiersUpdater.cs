/*
 * Owns a fixed ring of FlyingSoldier instances and updates those in flight. ShowFlyingSoldier
 * takes the next soldier in the ring. If the victim is outside the camera view widened by the
 * maximum fly distance, it only places a dead-body decal at the computed landing point; otherwise
 * it launches a flight. When the ring wraps onto a soldier that is still flying, that soldier
 * drops its body where it is before it is reused.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlyingSoldiersUpdater : IUpdate, IClearable
{
    private FlyingSoldier[] flyingSoldiers;
    private int currentFlyingSoldier;

    private List<FlyingSoldier> activeFlyingSoldiers;

    public FlyingSoldiersUpdater(Transform parent, int soldiersCount)
    {
        CreateFlyingSoldiers(soldiersCount, parent);
    }

    public void Update(float deltaTime)
    {
        // Iterates backwards so removing a finished soldier does not skip the next one.
        for (int i = activeFlyingSoldiers.Count - 1; i >= 0; i--)
        {
            if (activeFlyingSoldiers[i].Update(deltaTime))
            {
                activeFlyingSoldiers.RemoveAt(i);
            }
        }
    }

    public void ShowFlyingSoldier(Vector2 explosionPosition, Vector2 soldierPosition, Sprite soldierSprite, Sprite endSprite, float explosionPower, bool addRandomToDirection)
    {
        var flyingSoldier = flyingSoldiers[currentFlyingSoldier];
        // The off-screen path only borrows the soldier for its landing maths and leaves the ring
        // index alone.
        if (!CachedMath.InCameraViewBig(soldierPosition.x, FlyingSoldier.MaxFlyDistance))
        {
            var endPosition = flyingSoldier.GetEndPosition(explosionPosition, soldierPosition, explosionPower, addRandomToDirection);
            var endFlipX = endPosition.x < soldierPosition.x;
            Pool.instance.AddDecal(endSprite, endPosition, endFlipX, CachedColors.deadBody);
        }
        else
        {
            // Remove returns true only if this slot was still flying; its body is then left in
            // place so it does not vanish.
            if (activeFlyingSoldiers.Remove(flyingSoldier))
            {
                flyingSoldier.AddDeadBodyInCurrentPosition();
            }

            flyingSoldier.FlyOnExplosion(explosionPosition, soldierPosition, soldierSprite, endSprite, explosionPower, addRandomToDirection);

            activeFlyingSoldiers.Add(flyingSoldier);

            currentFlyingSoldier++;
            // Wraps the index, so with 8 soldiers the ninth launch reuses the first.
            if (currentFlyingSoldier >= flyingSoldiers.Length)
            {
                currentFlyingSoldier = 0;
            }
        }
    }

    private void CreateFlyingSoldiers(int count, Transform parent)
    {
        flyingSoldiers = new FlyingSoldier[count];
        activeFlyingSoldiers = new List<FlyingSoldier>(count);

        for (int i = 0; i < count; i++)
        {
            GameObject gameObject = new GameObject("Flying Soldier", typeof(SpriteRenderer));
            flyingSoldiers[i] = new FlyingSoldier(gameObject, parent);
        }
    }

    public void Clear()
    {
        activeFlyingSoldiers = null;
        flyingSoldiers = null;
    }
}

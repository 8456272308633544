/*
 * A hand-held rifle variant whose shot launches the next CanonExplode from a fixed pool, cycling
 * through it with CollectionNextIndexGetter.
 */
using UnityEngine;

public class CanonInHand : RifleInHand
{
    [Space]
    [SerializeField] private CanonExplode[] canonBullets;
    private CollectionNextIndexGetter canonBulletsIndex;

    protected override void OnStart()
    {
        canonBulletsIndex = new CollectionNextIndexGetter(canonBullets.Length);
    }

    protected override void ShootHandle()
    {
        PlayVisualShoot();

        CanonExplode bullet = canonBullets[canonBulletsIndex.Next];

        Vector2 shootPointPos = shootPoint.position;

        bullet.Shoot(shootPointPos, shootPointPos);
    }
}

/*
 * An ultra of type Unmine. At each ground hit it shakes the camera, tries the hit sound, plays a
 * randomly flipped smoke animation and calls DisableTrap on each collider within unmineHitRadius
 * on layerToHit that carries ITrapEliminateable.
 */
using UnityEngine;


public class UnmineTerritoryUltra : UltraBase
{
    [Space]
    [SerializeField] private float unmineHitRadius;
    [SerializeField] private LayerMask layerToHit;
    [Space]
    [SerializeField] private SpriteAnimatorController smokeHitController;
    [SerializeField] private float smokeHitAnimationSpeed = 1;
    /// <summary>
    /// A reused buffer for the overlap query. At most 128 colliders are seen per hit, and any
    /// beyond that are not checked.
    /// </summary>
    private Collider2D[] hitedTargets = new Collider2D[128];

    public override UltraType Type
    {
        get
        {
            return UltraType.Unmine;
        }
    }

    protected override void OnArtilleryHitedGround(Vector2 position, bool byTeam1)
    {
        ShakeCamera(position.x);
        TryPlayHitSound(position.x, AudioManager.STANDART_PRIORITY);

        ShootsManager.instance.PlaySimpleAnimation(position, smokeHitController, smokeHitAnimationSpeed, CachedMath.RandomBool);
        FindAndDestroyTraps(position);
    }

    private void FindAndDestroyTraps(Vector2 position)
    {
        int count = Physics2D.OverlapCircleNonAlloc(position, unmineHitRadius, hitedTargets, layerToHit);
        for (int i = 0; i < count; i++)
        {
            ITrapEliminateable trap = hitedTargets[i].GetComponent<ITrapEliminateable>();
            // Colliders without ITrapEliminateable are skipped.
            if (trap != null)
                trap.DisableTrap();
        }
    }
}

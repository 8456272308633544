/*
 * Hits everything tagged ActiveZone along a segment, using either a circle cast or a line cast,
 * and applies explosion effects to the Killable on the parent of each hit collider.
 */
using UnityEngine;

[System.Serializable]
public class CanonTrailKill  
{
    [Range(0,100)]
    [SerializeField] private int chanceToThrowAway = 100;
    [SerializeField] private float throwAwayPower = 1;
    [SerializeField] private float radius = 0.3f;
    
    [Space(10)]
    [SerializeField] private bool useCircleCast;

    [Space(10)]
    [SerializeField] private LayerMask hitLayers;

    /// <summary>
    /// Fixed 64-slot buffer reused by every cast, so each call reports at most 64 hits.
    /// </summary>
    private RaycastHit2D[] hitedTargets = new RaycastHit2D[64];

    public void HitTargets(Vector2 from, Vector2 to, bool canKill)
    {
        int hitCount;
        if (useCircleCast)
        {
            float distance = Vector2.Distance(from, to);
            Vector2 direction = ( to - from ).normalized;
            hitCount = Physics2D.CircleCastNonAlloc(from, radius, direction,hitedTargets, distance,hitLayers);
        }
        else
        {
            hitCount = Physics2D.LinecastNonAlloc(from, to, hitedTargets, hitLayers);
        }
        
        if (hitCount > hitedTargets.Length)
        {
            hitCount = hitedTargets.Length;
        }
        // Points from the end back toward the start, so hit points are shifted one unit toward the
        // segment's origin.
        Vector2 direction1 = (from - to).normalized;

        for (int i = 0; i < hitCount; i++)
        {
            Collider2D collider = hitedTargets[i].collider;
            if (collider.CompareTag("ActiveZone"))
            {
                // Only the collider's parent is searched for the Killable.
                Killable killableTarget = collider.transform.parent.GetComponent<Killable>();
                
                Vector2 hitPoint = (Vector2) killableTarget.transform.localPosition + direction1;
                TargetHited(killableTarget, canKill, hitPoint);
            }
        }
    }
    
    private void TargetHited(Killable target, bool canKill, Vector2 hitPosition)
    {
        // The roll is 0 to 100 inclusive, so 100 always throws and 0 still throws 1 time in 101.
        // ExplodedByGrenade runs on every hit either way.
        if (Random.Range(0, 101) <= chanceToThrowAway)
        {
            target.DiedByExplosion(hitPosition,throwAwayPower,Killable.DiedBy.Grenade,false);
        }
        target.ExplodedByGrenade(canKill);
    }
}

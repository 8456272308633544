/*
 * Moves a trigger body along x toward the squad's target and reports objects entering or leaving
 * its two range boxes to the owning CanonSquad. Initialize must run first, since FixedUpdate uses
 * rb.
 */
using UnityEngine;

public class CanonSquadRangeOfShoot : MonoBehaviour
{
    float speed = 1.5f;
    private CanonSquad headSquadScript;

    private Rigidbody2D rb;

    private Vector2 targetToMove;

    [SerializeField] BoxCollider2D leftRange;
    [SerializeField] BoxCollider2D rightRange;
    Vector2 shootRangeMinMax;

    public float Range => shootRangeMinMax.y;

    public void Initialize(CanonSquad squadScript, bool isTeam1, GeneralFieldCanonInfo fieldCanonInfo)
    {
        rb = GetComponent<Rigidbody2D>();
        headSquadScript = squadScript;
        speed = fieldCanonInfo.MoveSpeed;
        shootRangeMinMax = fieldCanonInfo.ShootDistanceRange;
        // The layer is chosen per team, which sets the objects these triggers meet.
        if (isTeam1)
        {
            gameObject.layer = LayerMask.NameToLayer("FindTeam2AndSoldier");
        }
        else
        {
            gameObject.layer = LayerMask.NameToLayer("FindTeam1AndSoldier");
        }

        // The boxes cover the band from minimum to maximum range on each side. Example: range (4,
        // 12) gives size 8 and centre 8, so the right box spans 4 to 12 and the left box -12 to
        // -4.
        float size = shootRangeMinMax.y - shootRangeMinMax.x;
        float offset = shootRangeMinMax.x + size/2f;
        rightRange.offset = new Vector2(offset, rightRange.offset.y);
        rightRange.size = new Vector2(size, rightRange.size.y);

        leftRange.offset = new Vector2(-offset, leftRange.offset.y);
        leftRange.size = new Vector2(size, leftRange.size.y);
    }

    private void FixedUpdate()
    {
        rb.MovePosition(Vector2.MoveTowards(rb.position, targetToMove, speed * Time.fixedDeltaTime));
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if(col != null)
        {
            CanonSquad squadScript = headSquadScript;
            if (squadScript != null)
            {
                // The collider's parent object is what gets tracked.
                squadScript.AddEnenmy(col.transform.parent.gameObject);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D col)
    {
        if(col != null)
        {
            if(col.transform.parent != null)
            {
                headSquadScript.RemoveEnemy(col.transform.parent.gameObject);
            }
        }
    }

    public void SetTargetToMove(Vector2 targetToMove)
    {
        // Only x follows the target; y stays where SetPosition put it, at 0.
        this.targetToMove.x = targetToMove.x;
    }

    public void SetPosition(Vector2 pos)
    {
        pos.y = 0;
        rb.position = pos;
    }
}

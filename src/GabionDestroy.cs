/*
 * Makes a gabion take two hits. The first hit swaps in a damaged sprite. The last hit leaves a
 * destroyed sprite on the ground layer and removes the collider, the cover and this component.
 */
using UnityEngine;

public class GabionDestroy : Destroyable
{
    [SerializeField] private int HP = 2;
    private SpriteRenderer spriteRenderer;
    private bool destroyed;

    private void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        // Example: at y = 2 the order is -2100 and at y = 1 it is -1100, so gabions lower on
        // screen draw on top.
        spriteRenderer.sortingOrder = (int)(transform.position.y * -1000 - 100);
    }

    /// <summary>
    /// Decreases HP and sets appropriate sprites.
    /// When hitpoints are 0, destroys gabion leaving destroyed sprite.
    /// </summary>
    public override void Eliminate(Vector2 senderPosition, bool byTeam1)
    {
        // Ignores hits that arrive before Destroy(this) takes effect at the end of the frame.
        if (destroyed) { return; }
        HP--;
        // Only HP 1 keeps the gabion standing. Any other value after the decrement destroys it at
        // once: 0 from the default of 2, or 2 from a serialized 3.
        switch (HP)
        {
            case 1:
                spriteRenderer.sprite = EnviormentManager.instance.GetGabionHitedSprite();
                break;
            default:
                spriteRenderer.sprite = EnviormentManager.instance.GetGabionDestroyedSprite();
                Collider2D collider = GetComponent<Collider2D>();
                if (collider != null)
                    Destroy(collider);
                CoverManager cover = GetComponent<CoverManager>();
                if (cover != null)
                    cover.CoverDestroyed();
                spriteRenderer.sortingOrder = CachedMath.GetSortingOrderForBackgroundOnGround(transform.position.y);
                destroyed = true;
                Destroy(this);
                break;
        }
    }
}

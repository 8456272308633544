/*
 * Gives a garbage prop a random sprite at start. One hit swaps in the destroyed sprite, moves it
 * to the ground layer and tells its CoverManager the cover is gone. It then removes the collider
 * and this component, so later hits do nothing.
 */
using UnityEngine;

public class GarbageDestroy : Destroyable
{
    private SpriteRenderer sprite;

    private void Start()
    {
        sprite = GetComponent<SpriteRenderer>();
        sprite.sprite = EnviormentManager.instance.GetRandomGarbageSprite();
        sprite.sortingOrder = CachedMath.GetSortingOrderByPosition(transform.position.y);
    }

    public override void Eliminate(Vector2 senderPosition, bool byTeam1)
    {
        sprite.sprite = EnviormentManager.instance.GetDestroyedGarbageSprite();
        sprite.sortingOrder = CachedMath.GetSortingOrderForBackgroundOnGround(transform.position.y);
        GetComponent<CoverManager>().CoverDestroyed();
        Destroy(GetComponent<Collider2D>());
        Destroy(this);
    }
}

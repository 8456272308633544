/*
 * Sets a destroyable prop's depth, a random gray tint and optional random mirroring at start. A
 * hit replaces its sprite with the destroyed sprite for its VillageStuffType, or removes the
 * object if there is none.
 */
using UnityEngine;

/// <summary>
/// General destroyable object.
/// Has setup instance in editor.
/// </summary>

public class ObjectDestroy : Destroyable
{
    [SerializeField] private VillageStuffType stuffType = VillageStuffType.HaystackBig;
    [SerializeField] private bool setRandomFlipX;
    private SpriteRenderer sprite;

    private void Start()
    {
        sprite = GetComponent<SpriteRenderer>();
        sprite.sortingOrder = CachedMath.GetSortingOrderByPosition(transform.position.y);
        // The same value in all three channels gives a gray tint between 80% and 100% brightness,
        // so copies of a prop differ slightly.
        float random = Random.Range(0.8f, 1f);
        sprite.color = new Color(random, random, random);
        // The int overload of Random.Range returns 0 or 1, so the sprite is mirrored half the
        // time.
        if (setRandomFlipX)
            sprite.flipX = Random.Range(0, 2) == 1 ? true : false;
    }

    public override void Eliminate(Vector2 senderPosition, bool byTeam1)
    {
        sprite.sprite = EnviormentManager.instance.GetDestroyedVillageStuffSprite(stuffType);
        Destroy(GetComponent<Collider2D>());
        // Without a destroyed sprite for this type, the whole GameObject is destroyed. Otherwise
        // it stays as debris on the ground layer.
        if (sprite.sprite == null)
        {
            Destroy(gameObject);
        }
        else
        {
            sprite.sortingOrder = CachedMath.GetSortingOrderForBackgroundOnGround(transform.position.y);
        }
    }
}

/*
 * A village prop with a random gray tint between 70% and 100%. One hit replaces its sprite with
 * the destroyed sprite for its type, reports the cover gone, and removes the collider and this
 * component.
 */
using UnityEngine;

public class StuffDestroy : Destroyable
{
    [SerializeField] private VillageStuffType stuffType = VillageStuffType.HaystackBig;
    private SpriteRenderer sprite;

    private void Start()
    {
        sprite = GetComponent<SpriteRenderer>();
        sprite.sortingOrder = CachedMath.GetSortingOrderByPosition(transform.position.y);
        float random = Random.Range(0.7f, 1f);
        sprite.color = new Color(random, random, random);
    }

    public override void Eliminate(Vector2 senderPosition, bool byTeam1)
    {
        sprite.sprite = EnviormentManager.instance.GetDestroyedVillageStuffSprite(stuffType);
        GetComponent<CoverManager>().CoverDestroyed();
        Destroy(GetComponent<Collider2D>());
        Destroy(this);
    }
}

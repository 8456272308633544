/*
 * Sandbags lose one of three hit points per hit and show a sprite chosen by the remaining hp. At
 * zero they lose their collider and this component. The Side variant draws with two child
 * renderers and also reports its cover destroyed.
 */
using UnityEngine;

public class SandbagsDestroy : Destroyable
{
    [SerializeField] private int hp = 3;
    [SerializeField] private SandBags sandBagsType;
    private SpriteRenderer[] sprites;

    public enum SandBags
    {
        Front,
        Side
    }

    private void Start()
    {
        // Front uses this object's own renderer. Side expects renderers on child indices 0 and 1.
        if (sandBagsType == SandBags.Front)
        {
            sprites = new SpriteRenderer[1];
            sprites[0] = GetComponent<SpriteRenderer>();
        }
        else
        {
            sprites = new SpriteRenderer[2];
            sprites[0] = transform.GetChild(0).GetComponent<SpriteRenderer>();
            sprites[1] = transform.GetChild(1).GetComponent<SpriteRenderer>();
        }

        for (int i = 0; i < sprites.Length; i++)
        {
            sprites[i].sortingOrder = CachedMath.GetSortingOrderByPosition(sprites[i].transform.position.y);
        }
    }

    public override void Eliminate(Vector2 senderPosition, bool byTeam1)
    {
        // Starting from 3, successive hits show the sprites for hp 2, 1 and 0. Removing the
        // component at 0 stops further calls.
        hp--;
        if (sandBagsType == SandBags.Front)
        {
            sprites[0].sprite = EnviormentManager.instance.GetSandBagsFrontSprite(hp);
            if (hp == 0)
            {
                Destroy(GetComponent<Collider2D>());
                Destroy(this);
            }
        }
        else
        {
            sprites[0].sprite = EnviormentManager.instance.GetSandBagsSideUpSprites(hp);
            sprites[1].sprite = EnviormentManager.instance.GetSandBagsSideUpSprites(hp);
            if (hp == 0)
            {
                GetComponent<CoverManager>().CoverDestroyed();
                Destroy(GetComponent<Collider2D>());
                Destroy(this);
            }
        }
    }
}

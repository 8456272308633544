/*
 * Wheat plant that is trampled by entering colliders tagged ActiveZone and flattened by
 * eliminations, switching to sprites from the environment manager. Plants outside the playable
 * band stay as decoration, without a collider or this script. In the final state the plant's
 * sorting order drops far below the rest, and its collider and this component are removed.
 */
using UnityEngine;

public class WheatDestroy : Destroyable
{
    private bool FullHealth = true;
    [SerializeField]
    private int PressedCount = 0;
    private SpriteRenderer thisSpriteRenderer;
    private SpriteAnimator thisAnimator;
    public int LeftSide = 0;

    // Start is called before the first frame update
    void Start()
    {
        thisSpriteRenderer = GetComponent<SpriteRenderer>();
        thisAnimator = GetComponent<SpriteAnimator>();
        // CreateWheat sets LeftSide right after spawning, before Start runs, so higher columns
        // sort lower within a row. The +750 offset is cut by 500 at 20 presses and replaced by
        // -3000 when the plant is fully flattened.
        thisSpriteRenderer.sortingOrder = CachedMath.GetSortingOrderByPosition(transform.position.y) - LeftSide + 750;
        thisAnimator.Speed = Random.Range(0.7f, 1.3f);
        // Gives each plant a slight random grey tint, from 225 to 254 on each channel.
        byte color = (byte)Random.Range(225, 255);
        thisSpriteRenderer.color = new Color32(color, color, color, 255);

        float yPos = transform.position.y;
        // Plants below -7 or above 3.5 stay static: their collider and this component are removed,
        // and above 5 the animation stops too.
        if (yPos < -7 || yPos > 3.5f)
        {
            if(yPos > 5)
            {
                Destroy(thisAnimator);
            }
            thisSpriteRenderer = null;
            thisAnimator = null;
            Destroy(GetComponent<Collider2D>());
            Destroy(this);
        }
    }

    /// <summary>
    /// The first elimination flattens the plant to sprite 1 and jumps PressedCount to 12, so
    /// trampling then changes sprites at 16, 20 and 24. A second elimination finishes the plant
    /// outright.
    /// </summary>
    public override void Eliminate(Vector2 senderPosition, bool byTeam1)
    {
        if (FullHealth)
        {
            FullHealth = false;
            PressedCount = 12;
            DestroyAnimator();
            thisSpriteRenderer.sprite = EnviormentManager.instance.GetWheatSprite(1);
        }
        else
        {
            DestroyCollider();
            thisSpriteRenderer.sprite = EnviormentManager.instance.GetWheatSprite(3);
            thisSpriteRenderer.sortingOrder = CachedMath.GetSortingOrderByPosition(transform.position.y) - LeftSide - 3000;
            Destroy(this);
        }
    }

    /// <summary>
    /// Sprites change only when the count is exactly 8, 16, 20 or 24. From 13 presses on, the next
    /// elimination goes straight to the final state.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.CompareTag("ActiveZone"))
        {
            PressedCount++;

            if (PressedCount >= 13)
            {
                FullHealth = false;
            }
            SetWheetSprite();
        }
    }

    private void SetWheetSprite()
    {
        switch(PressedCount)
        {
            case (8):
                DestroyAnimator();
                thisSpriteRenderer.sprite = EnviormentManager.instance.GetWheatSprite(0);
                break;
            
            case (16):
                DestroyAnimator();
                thisSpriteRenderer.sprite = EnviormentManager.instance.GetWheatSprite(1);
                break;

            case (20):
                DestroyAnimator();
                thisSpriteRenderer.sprite = EnviormentManager.instance.GetWheatSprite(2);
                thisSpriteRenderer.sortingOrder -= 500;
                break;
            
            case (24):
                DestroyAnimator();
                thisSpriteRenderer.sprite = EnviormentManager.instance.GetWheatSprite(3);

                DestroyCollider();

                thisSpriteRenderer.sortingOrder = CachedMath.GetSortingOrderByPosition(transform.position.y) - LeftSide - 3000;

                Destroy(this);
                break;
        }
    }

    /// <summary>
    /// The null check makes repeated calls from later stages do nothing.
    /// </summary>
    private void DestroyAnimator()
    {
        if (thisAnimator != null)
        {
            Destroy(thisAnimator);
            thisAnimator = null;
        }
    }

    private void DestroyCollider()
    {
        if (gameObject.GetComponent<Collider2D>() != null)
        {
            Destroy(gameObject.GetComponent<Collider2D>());
        }
    }
}

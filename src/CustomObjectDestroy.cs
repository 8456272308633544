/*
 * Destructible prop that advances through a list of damaged sprites, one step per damageEveryNHit
 * eliminations, and removes its collider and itself after the last. Each step first runs the
 * chosen ActionOnDestroy, then shows the next sprite.
 */
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

public class CustomObjectDestroy : Destroyable
{
    enum ActionOnDestroy
    {
        None,
        ActivateNextChildObject,
        DestroySpriteAnimator
    }
    #region VAR
    [Range(1f, 100f)]
    [SerializeField]
    private int damageEveryNHit = 1;
    [SerializeField]
    private Sprite[] destroyedSprites = { };
    [SerializeField]
    private bool setRandomFlipX = true;

    [Space]
    [SerializeField]
    private ActionOnDestroy actionOnDestroy = ActionOnDestroy.None;

    /// <summary>
    /// Counts eliminations since the last step; reset to zero at each step.
    /// </summary>
    private int hitCount;
    /// <summary>
    /// Index of the next destroyedSprites entry to show.
    /// </summary>
    private int currentSprite;

    private SpriteRenderer spriteRenderer;

    /// <summary>
    /// Blocks further eliminations in the gap before Destroy takes effect at the end of the frame.
    /// </summary>
    private bool destroyed;
    #endregion

    #region CODE & METHODS
    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();

        spriteRenderer.sortingOrder = CachedMath.GetSortingOrderByPosition(transform.position.y);

        float shade = Random.Range(0.8f, 1f);
        spriteRenderer.color = new Color(shade, shade, shade);

        if (setRandomFlipX)
        {
            spriteRenderer.flipX = CachedMath.RandomBool;
        }
    }
    public override void Eliminate(Vector2 senderPosition, bool byTeam1)
    {
        if (destroyed) return;

        hitCount++;

        // With damageEveryNHit 3 and two sprites, hits 3 and 6 show sprites 0 and 1, and hit 6
        // finishes the object.
        if (hitCount >= damageEveryNHit)
        {
            hitCount = 0;

            DoActionOnDestroy();

            spriteRenderer.sprite = destroyedSprites[currentSprite];


            currentSprite++;
            if (currentSprite >= destroyedSprites.Length)
            {
                destroyed = true;
                Destroy(GetComponent<Collider2D>());
                Destroy(this);
                // A null last sprite leaves nothing to show, so the whole GameObject goes.
                if (spriteRenderer.sprite == null) Destroy(gameObject);
            }
        }
    }
    private void DoActionOnDestroy()
    {
        switch (actionOnDestroy)
        {
            case ActionOnDestroy.ActivateNextChildObject:
                Transform thisTransform = transform;
                int childrensCount = thisTransform.childCount;
                // Activates only the first inactive child in hierarchy order, so successive steps
                // reveal children one by one.
                for (int i = 0; i < childrensCount; i++)
                {
                    GameObject tryChild = thisTransform.GetChild(i).gameObject;
                    if (!tryChild.activeSelf)
                    {
                        tryChild.SetActive(true);
                        break;
                    }
                }
                break;
            case ActionOnDestroy.DestroySpriteAnimator:
                SpriteAnimator spriteAnimator = GetComponent<SpriteAnimator>();
                if (spriteAnimator != null)
                {
                    spriteAnimator.enabled = false;
                    Destroy(spriteAnimator);
                }
                break;
            default:
            case ActionOnDestroy.None:
                break;
        }
    }
    #endregion
}

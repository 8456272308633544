/*
 * Destructible wall that takes hp damage from shots, explosions, grenades and cannon shrapnel. At
 * start it registers with the multiplayer object manager, mirrors its hitboxes and kill zone for
 * team 2, and scatters decorative item sprites along itself. Each time hp falls below the next
 * quarter threshold, about a quarter of the items step to a more damaged sprite. At zero hp every
 * item shows its last sprite and all colliders are destroyed. Once dead, it ignores further
 * damage.
 */
using System;
using UnityEngine;

public class UnskipableWall : Killable, IHandableMultiplayerObject
{
    /// <summary>
    /// Count of hit objects till full destroy
    /// </summary>
    [Range(0, 1000)]
    [SerializeField] private int hp = 200;

    [Range(0.1f, 10f)]
    [SerializeField] private float moneyMultiplyer = 1.5f;

    [Space]
    [SerializeField] private bool team1Wall;

    [Space]
    [SerializeField] private Vector2 hitBoxOffset = new Vector2(1.2f, 0);

    [SerializeField] private Vector2 killZoneOffset = new Vector2(-1f, 0);

    [Space]
    [SerializeField] private DestroyableSpritesManagerSO sprites;

    [SerializeField] private int itemsCount = 50;
    [SerializeField] private float itemSpreadX = 0.8f;

    [SerializeField] private GameObject[] hitBoxes = Array.Empty<GameObject>();
    [Space]
    [SerializeField] private GameObject killZone;

    private ItemInWall[] itemsInWall = Array.Empty<ItemInWall>();

    /// <summary>
    /// hp is split into this many equal steps, and each step crossed damages itemsCount / this many
    /// items.
    /// </summary>
    private int damageObjectsIterations = 4;
    private int startHp;
    private int targetHpToDamage;

    public ushort MultiplayerId { get; set; }

    private void Start()
    {
        MultiplayerObjectManager.Instance.GetObjectsHandler<UnskipableWall>().RegisterNewObjectDelayed(this);

        // startHp must be captured before UpdateTargetToDamage runs. Example: hp 200 gives a first
        // threshold of 200 - 50 = 150.
        startHp = hp;
        targetHpToDamage = startHp;
        
        UpdateTargetToDamage();
        InitializeTeams();
        CreateItemsInWall();
    }

    /// <summary>
    /// Team 2 gets the other tag and layers, and its offsets are negated so the hitboxes and kill
    /// zone sit on the mirrored side.
    /// </summary>
    private void InitializeTeams()
    {
        string hitBoxLayer;
        string killZoneLayer;
        
        if (team1Wall)
        {
            gameObject.tag = "Team1";
            hitBoxLayer = "Team1AZ";
            killZoneLayer = "FindTeam2AndSoldier";
        }
        else
        {
            gameObject.tag = "Team2";
            hitBoxLayer = "Team2AZ";
            killZoneLayer = "FindTeam1AndSoldier";
            // These lines negate the serialized fields themselves, so this method must run only
            // once per wall.
            hitBoxOffset = -hitBoxOffset;
            killZoneOffset = -killZoneOffset;
        }
        
        UpdateHitBoxesPosiitonByOffsetAndLayer(hitBoxOffset, LayerMask.NameToLayer(hitBoxLayer));
        UpdateKillZonePositionByOffsetAndLayer(killZoneOffset, LayerMask.NameToLayer(killZoneLayer));
    }


    public void UpdateStateFromMultiplayer(byte newState)
    {
        // DO nothing
    }

    public void Hit(int damage)
    {
        SetHp(hp - damage);
    }

    /// <summary>
    /// Moves at most one threshold step per call. Example with hp 200: a drop to 149 sets the
    /// target to 100 and marks 50 / 4 = 12 random items. A drop from 200 straight to 90 still moves
    /// the target only to 100, and the next hit below 100 advances it again.
    /// </summary>
    public void SetHp(int value)
    {
        if (!IsAlive)
        {
            return;
        }
        
        hp = value;
        if (hp <= 0)
        {
            SetAllItemsInWallToDestroyedState();
            DestroyAllColliders();
            IsAlive = false;
        }
        else if (hp < targetHpToDamage)
        {
            UpdateTargetToDamage();
            SetPartOfItemsInWallHitedState();
        }
    }

    /// <summary>
    /// A single bullet costs one hp.
    /// </summary>
    public override void Shooted(bool canBeKilled)
    {
        if (!canBeKilled)
        {
            return;
        }
        
        Hit(1);
    }

    public override void Exploded(int damage, bool canBeKilled)
    {
        if (!canBeKilled)
        {
            return;
        }
        
        Hit(damage);
    }

    /// <summary>
    /// A grenade counts as one shot, not as explosion damage.
    /// </summary>
    public override void ExplodedByGrenade(bool canBeKilled)
    {
        if (!canBeKilled)
        {
            return;
        }
        
        Shooted(canBeKilled);
    }

    /// <summary>
    /// Shrapnel hurts the wall only when it comes from a cannon.
    /// </summary>
    public override void ShrapnelHit(bool byCanon, bool canBeKilled)
    {
        if (!canBeKilled)
        {
            return;
        }
        
        if (byCanon)
        {
            Shooted(canBeKilled);
        }
    }

    public override int CalculateExtraChanceToLive()
    {
        return -100; // No one can survive in this wall ;)
    }

    private void CreateItemsInWall()
    {
        Transform parent = GetComponent<Transform>();

        itemsInWall = new ItemInWall[itemsCount];

        // Each item gets a random depth yOffset between -7 and 2.7, is placed along the wall's
        // line by CachedMath, and is shifted sideways by up to itemSpreadX. Its sorting order
        // comes from the same yOffset, not from its final y.
        Vector2 startPosition = parent.position;
        Transform itemTransform;
        SpriteRenderer itemSpriteRenderer;

        float yOffset;
        Vector2 newItemPosition;
        
        for (int i = 0; i < itemsCount; i++)
        {
            itemTransform = new GameObject("Wall Item", typeof(SpriteRenderer)).GetComponent<Transform>();
            itemSpriteRenderer = itemTransform.GetComponent<SpriteRenderer>();
            itemTransform.SetParent(parent);

            yOffset = UnityEngine.Random.Range(-7f, 2.7f);

            newItemPosition = CachedMath.GetPositionInNonstarightLine(startPosition, yOffset);
            newItemPosition.x += UnityEngine.Random.Range(-itemSpreadX, itemSpreadX);

            itemTransform.position = newItemPosition;
            itemSpriteRenderer.sortingOrder = CachedMath.GetSortingOrderByPosition(yOffset);

            itemsInWall[i] = new ItemInWall(itemSpriteRenderer, GetRandomDestroyableSprites(), team1Wall);
        }
    }

    /// <summary>
    /// Offsets are added to the existing local positions, so a second call would shift the hitboxes
    /// further.
    /// </summary>
    private void UpdateHitBoxesPosiitonByOffsetAndLayer(Vector3 offset, int layerIndex)
    {
        for (int i = 0; i < hitBoxes.Length; i++)
        {
            hitBoxes[i].transform.localPosition += offset;
            hitBoxes[i].layer = layerIndex;
        }
    }

    private void UpdateKillZonePositionByOffsetAndLayer(Vector3 offset, int layerIndex)
    {
        killZone.transform.localPosition += offset;
        killZone.layer = layerIndex;
    }

    /// <summary>
    /// Entries are nulled so the arrays stop referencing destroyed objects.
    /// </summary>
    private void DestroyAllColliders()
    {
        Destroy(killZone);
        killZone = null;

        for (int i = hitBoxes.Length - 1; i >= 0; i--)
        {
            Destroy(hitBoxes[i]);
            hitBoxes[i] = null;
        }
    }

    private void SetAllItemsInWallToDestroyedState()
    {
        foreach (var item in itemsInWall)
        {
            item.SetDestroyedSprite();
        }
    }

    /// <summary>
    /// Indices are drawn independently, so one call can hit the same item several times while
    /// others stay untouched.
    /// </summary>
    private void SetPartOfItemsInWallHitedState()
    {
        int hitedCount = itemsInWall.Length / damageObjectsIterations;

        for (int i = 0; i < hitedCount; i++)
        {
            itemsInWall[UnityEngine.Random.Range(0, itemsInWall.Length)].SetNextHitSprite();
        }
    }

    /// <summary>
    /// The index range comes from the asset's destroyableSprites array.
    /// </summary>
    private DestroyableSprites GetRandomDestroyableSprites()
    {
        return sprites[UnityEngine.Random.Range(0, sprites.destroyableSprites.Length)];
    }

    /// <summary>
    /// Lowers the threshold by one step of startHp / damageObjectsIterations, using integer
    /// division.
    /// </summary>
    private void UpdateTargetToDamage()
    {
        targetHpToDamage -= startHp / damageObjectsIterations;
    }
    
    /// <summary>
    /// One decorative sprite in the wall that advances through its sprite set as the wall takes
    /// damage.
    /// </summary>
    [Serializable]
    private class ItemInWall
    {
        private readonly DestroyableSprites sprites;
        private readonly SpriteRenderer spriteRenderer;

        /// <summary>
        /// Index of the shown sprite; it can grow past spritesCount, and after that the sprite
        /// stays on the last one set.
        /// </summary>
        private int spriteState;
        private readonly int spritesCount = 2;

        public ItemInWall(SpriteRenderer spriteRenderer, DestroyableSprites sprites, bool team1Wall)
        {
            this.sprites = sprites;
            this.spriteRenderer = spriteRenderer;

            spritesCount = sprites.destroyableSprites.Length;
            spriteState = 0;
            this.spriteRenderer.sprite = sprites[spriteState];

            // Sets marked onlyRotateOnTeam2 are flipped exactly on team 2 walls; other sets get a
            // random flip.
            if (sprites.onlyRotateOnTeam2)
            {
                spriteRenderer.flipX = !team1Wall;
            }
            else
            {
                spriteRenderer.flipX = CachedMath.RandomBool;
            }
        }

        /// <summary>
        /// The counter keeps rising after the last sprite, but the sprite no longer changes.
        /// </summary>
        public void SetNextHitSprite()
        {
            spriteState++;
            
            if (spriteState < spritesCount)
            {
                spriteRenderer.sprite = sprites[spriteState];
            }
        }

        public void SetDestroyedSprite()
        {
            // Moves the state past the end, so later hits leave the final sprite in place.
            spriteState = spritesCount;
            spriteRenderer.sprite = sprites[spritesCount - 1];
        }
    }
}

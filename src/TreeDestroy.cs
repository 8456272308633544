/*
 * A tree built on the resource state machine. Each hit subtracts 100 from its Recource. Every
 * state change raises OnTreeStateChanged, swaps the tree and shadow sprites, plays falling effects
 * near the camera and scatters ground decals. The first change, or setting TallPine, removes the
 * animator and tints the tree. FullDestroy later removes children, covers, the collider, the
 * Recource and this component after a short wait, leaving only the last sprite.
 */
using System.Collections;
using UnityEngine;

public class TreeDestroy : RecourceDestroy
{
    public UnityIntEvent OnTreeStateChanged = new UnityIntEvent();
    private Tree.TreeType treeType;
    private SpriteAnimator thisAnimator;

    public Tree.TreeType TreeType
    {
        get => treeType;
        set
        {
            treeType = value;
            // The coroutine waits one frame and then clears the animator and tint.
            if (treeType == Tree.TreeType.TallPine)
            {
                StartCoroutine(ClearTree());
            }
        }
    }

    protected override void OnAwake()
    {
        thisAnimator = GetComponent<SpriteAnimator>();
    }

    public override void Eliminate(Vector2 senderPosition, bool byTeam1)
    {
        recources.MinusRecource(100, true);
    }

    private void SetTreeEmpty()
    {
        Destroy(thisAnimator);
        // A null animator marks the tree as cleared. StateUpdated checks this, so the clearing
        // runs once.
        thisAnimator = null;

        // Applies a gray tint between 70% and 90% brightness, which later decal colors are derived
        // from.
        float random = Random.Range(0.7f, 0.9f);
        thisSpriteRenderer.color = new Color(random, random, random);

        TreeFadeCover fadeCover = GetComponent<TreeFadeCover>();
        if (fadeCover != null)
            fadeCover.TreeDestroyed();
    }

    /// <summary>
    /// Plays the fall effect and decals for a state that was jumped over, so a tree going from 1 to
    /// 3 still shows the effects for state 2.
    /// </summary>
    protected override void SkippedState(int skippedStateIndex)
    {
        // Show particles 
        if (CachedMath.InCameraViewBig(transform.localPosition.x))
            Effects.instance.ShowTreeFall(transform.localPosition, treeType, skippedStateIndex,
                thisSpriteRenderer.color);

        if (Pool.instance)
        {
            CreateDecalsNearTree();
        }
    }

    protected override void StateUpdated(int newState)
    {
        OnTreeStateChanged.Invoke(newState);
        thisSpriteRenderer.sprite = EnviormentManager.instance.GetTreeEmpty((int) treeType, newState);

        // The animator is still set only before the first state change, unless choosing TallPine
        // already cleared it.
        if (thisAnimator != null)
            SetTreeEmpty();

        Vector2 transformPosition = transform.localPosition;
        // States below 4 update the shadow sprite on child 0. State 4 instead moves the tree to
        // the ground sorting layer.
        if (newState != 4 && transform.childCount >= 1)
        {
            transform.GetChild(0).GetComponent<SpriteRenderer>().sprite =
                EnviormentManager.instance.GetTreeShadowSprite(treeType, newState);
        }
        else if (newState == 4)
        {
            thisSpriteRenderer.sortingOrder = CachedMath.GetSortingOrderForBackgroundOnGround(transformPosition.y);
        }

        // Show particles
        if (CachedMath.InCameraViewBig(transformPosition.x))
            Effects.instance.ShowTreeFall(transform.localPosition, treeType, newState, thisSpriteRenderer.color);

        if (Pool.instance)
        {
            CreateDecalsNearTree();
        }
    }

    public override bool TryChangeColorsToBurned(float duration)
    {
        // A tree that has not reached any state yet (-1) is not burned and the method returns
        // false. Otherwise the tree darkens from its current red channel to 0.35 over the given
        // duration.
        if (CurrentState < 0)
        {
            return false;
        }

        float targetColor = thisSpriteRenderer.color.r;
        const float fadedTargetColor = 0.35f;
        Effects.instance.AddTargetToBurn(thisSpriteRenderer, targetColor, fadedTargetColor, duration);
        return true;
    }

    public override void FullDestroy()
    {
        if (recources.Destroying) { return; }
        StartCoroutine(DestroyTree());
    }

    private void CreateDecalsNearTree()
    {
        // The int overload excludes 12, so 5 to 11 decals are made.
        int count = Random.Range(5, 12);
        const float x = 1.25f, y = x * 1.6f;
        Sprite[] sprites = EnviormentManager.instance.GetDestroyedTreeDecals(treeType);
        Vector2 position = Position;
        // Example: with red 0.8, newR is 0.7 and newR2 is 0.45, and each decal gets a gray between
        // them.
        float newR = Mathf.Clamp01(thisSpriteRenderer.color.r - 0.1f);
        float newR2 = Mathf.Clamp01(newR - 0.25f);
        for (int i = 0; i < count; i++)
        {
            Vector2 newPosition = position;
            // Points come from a circle of radius 1.25 with x stretched by 1.6, so x spreads up to
            // ±2.0 and y up to ±1.25 around the cached position.
            var insideCircle = Random.insideUnitCircle * x;
            insideCircle.x *= y / x;
            newPosition.x += insideCircle.x;
            newPosition.y += insideCircle.y;

            // Caps the decal y at 2.826.
            if (newPosition.y > 2.826f) { newPosition.y = 2.826f; }

            Color newColor = CachedColors.RepeatedColor(Random.Range(newR2, newR), 1f);

            float seconds = Random.Range(1f, 3f);

            // Each decal fades from invisible to its color over 1 to 3 seconds and is then baked.
            Pool.instance.CreateColorChangingDecal(sprites.RandomItem(),
                newPosition, CachedMath.RandomBool,
                CachedColors.invisible, newColor, seconds,
                ColorChangingDecal.ToDoOnEnd.Bake, true);
        }
    }
    
    private IEnumerator DestroyTree()
    {
        recources.Destroying = true;
        // Destroying is set before the wait, so FullDestroy calls during the 0.05 s wait return
        // early.
        yield return CachedWaitTime.PointPointFiveSeconds;

        // Destroy children
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            // Walks the children from the last index down to 0.
            Destroy(transform.GetChild(i).gameObject);
        }

        if (OnRecourceDestroyed != null)
        {
            // Listeners are invoked and then cleared, so they fire only once.
            OnRecourceDestroyed.Invoke();
            OnRecourceDestroyed.RemoveAllListeners();
        }

        // Destroy covers
        CoverManager cover = GetComponent<CoverManager>();
        if (cover != null)
        {
            cover.CoverDestroyed();
        }

        Destroy(GetComponent<Collider2D>());
        Destroy(recources);
        recources = null;
        Destroy(GetComponent<TreeDestroy>());
    }

    private IEnumerator ClearTree()
    {
        yield return null;
        SetTreeEmpty();
    }
}

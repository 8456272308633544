/*
 * Burned tree that gives up its whole resource on one hit, swaps to a fallen sprite at state 4 and
 * later strips its own components. OnStart picks the look, and Eliminate drains the Recource,
 * whose state changes come back through StateUpdated. FullDestroy runs DestroyTree once, guarded
 * by the Destroying flag shared with the Recource.
 */
using System.Collections;
using UnityEngine;

public class BurnedTreeDestroy : RecourceDestroy
{
    public override void Eliminate(Vector2 senderPosition, bool byTeam1)
    {
        // Asking for one more than the starting count empties the resource in a single call.
        recources.MinusRecource(recources.StartCountOfRecource + 1, true);
    }
    public override void FullDestroy()
    {
        if (recources.Destroying == false) StartCoroutine(DestroyTree());
    }
    protected override void StateUpdated(int newState)
    {
        if (newState == 4)
        {
            Vector2 thisPosition = transform.localPosition;
            thisSpriteRenderer.sprite = EnviormentManager.instance.GetTreeEmpty(1, newState);
            thisSpriteRenderer.sortingOrder = CachedMath.GetSortingOrderForBackgroundOnGround(thisPosition.y);
            if (CachedMath.InCameraViewBig(thisPosition.x)) Effects.instance.ShowTreeFall(transform.localPosition, Tree.TreeType.Pine, newState, thisSpriteRenderer.color);
        }
    }
    protected override void OnStart()
    {
        thisSpriteRenderer = GetComponent<SpriteRenderer>();
        recources = GetComponent<Recource>();

        int randomState = Random.Range(2, 4);
        // Rerolling a 3 makes state 2 come up three times in four: one half, plus one half of one
        // half.
        if (randomState == 3) randomState = Random.Range(2, 4);
        thisSpriteRenderer.sprite = EnviormentManager.instance.GetTreeEmpty(1, randomState);

        thisSpriteRenderer.sortingOrder = CachedMath.GetSortingOrderByPosition(transform.position.y);
        thisSpriteRenderer.flipX = Random.Range(0, 2) == 1;

        float randomColor = Random.Range(0.7f, 1f);
        thisSpriteRenderer.color = new Color(randomColor, randomColor, randomColor);

    }
    private IEnumerator DestroyTree()
    {
        // Set before the wait, so a second FullDestroy during it starts no second coroutine.
        recources.Destroying = true;
        yield return CachedWaitTime.PointPointFiveSeconds;

        OnRecourceDestroyed?.Invoke();
        OnRecourceDestroyed?.RemoveAllListeners();

        // Only the collider, the Recource and this component go; the GameObject and its sprite
        // stay.
        Destroy(GetComponent<Collider2D>());
        Destroy(recources);
        recources = null;
        Destroy(this);
    }
}

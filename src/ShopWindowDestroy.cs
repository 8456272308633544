/*
 * A shop or shack window that loses a fixed share of its resources on each hit and picks its
 * sprite by shopType and state. On full destruction it removes its collider, its Recource and
 * itself after a short wait.
 */
using System.Collections;
using UnityEngine;

public class ShopWindowDestroy : RecourceDestroy
{
    private int minusRec;
    [Range(0, 2)]
    [SerializeField] private int shopType; // 2 for shack, 1 or 0 for houses

    protected override void OnStart()
    {
        thisSpriteRenderer = GetComponent<SpriteRenderer>();
        recources = GetComponent<Recource>();
        // Seeds Unity's shared random generator from the position, so the draw below depends on
        // where the window stands.
        Random.InitState(Recource.GetSeedByPosition(transform.position));
        // Integer Range excludes the maximum and the division truncates. With RandomRecCount (8,
        // 20) the draw is 8 to 19, so minusRec is 2 to 4.
        minusRec = Random.Range(recources.RandomRecCount.x, recources.RandomRecCount.y) / 4;
    }

    public override void Eliminate(Vector2 senderPosition, bool byTeam1)
    {
        recources.MinusRecource(minusRec, true);
    }

    protected override void StateUpdated(int currentState)
    {
        thisSpriteRenderer.sprite = EnviormentManager.instance.GetShopWindowEmpty(shopType, currentState);
    }

    public override void FullDestroy()
    {
        // Destroying is set when the coroutine starts, so repeated calls do nothing.
        if (recources.Destroying) { return; }
        StartCoroutine(DestroyWindow());
    }

    private IEnumerator DestroyWindow()
    {
        recources.Destroying = true;
        yield return CachedWaitTime.PointPointFiveSeconds;
        Destroy(GetComponent<Collider2D>());
        Destroy(recources);
        recources = null;
        Destroy(this);
    }
}

/*
 * A window that stays hidden until its first hit. On that hit it disables its collider, shows a
 * bullet hit and becomes visible. Start randomly flips it on the allowed axes and, by default,
 * sorts it one above its parent building's renderer.
 */
using UnityEngine;

public class WindowShootable : MonoBehaviour, IShootable
{
    [SerializeField] private bool takeSortingOrderFromParentBuilding = true;

    enum FlipType { XY, X, Y, None}
    [SerializeField] private FlipType canFlipOnAxis = default;

    SpriteRenderer sprite;
    bool shooted;

    private void Start()
    {
        sprite = GetComponent<SpriteRenderer>();

        // The None case leaves both flips at whatever the renderer already had.
        switch (canFlipOnAxis)
        {
            case FlipType.XY:
                sprite.flipX = CachedMath.RandomBool;
                sprite.flipY = CachedMath.RandomBool;
                break;
            case FlipType.X:
                sprite.flipX = CachedMath.RandomBool;
                break;
            case FlipType.Y:
                sprite.flipY = CachedMath.RandomBool;
                break;
        }

        // Requires the parent to carry a SpriteRenderer, because its sorting order is read
        // directly.
        if(takeSortingOrderFromParentBuilding)
        {
            var building = transform.parent.GetComponent<SpriteRenderer>();
            sprite.sortingOrder = building.sortingOrder + 1;
        }

        // Hidden until shot, so an intact window shows as part of the building and the shot-out
        // sprite appears only after a hit.
        sprite.enabled = false;
    }

    public void Shooted(Vector3 globalShootPosition)
    {
        // Only the first hit counts. Later calls return before touching the collider or the hit
        // effect.
        if (shooted)
            return;

        shooted = true;
        GetComponent<Collider2D>().enabled = false;

        ShootsManager.instance.ShowBulletHit(globalShootPosition, sprite.sortingOrder + 1, false);

        sprite.enabled = true;
    }
}

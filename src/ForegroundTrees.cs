using UnityEngine;

/// <summary>
/// Sets up the sprites under a group of foreground trees: sorting order by each one's height, a
/// random grey tint and, when asked, a random flip.
/// </summary>
public static class ForegroundTrees
{
    public static void SetChildsSortingOrder(Transform parent, bool setSortingOrder, float minColor, float maxColor, bool randomFlipX)
    {
        SpriteRenderer[] sprites = parent.GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < sprites.Length; i++)
        {
            SpriteRenderer sprite = sprites[i];
            if (setSortingOrder)
                sprite.sortingOrder = CachedMath.GetSortingOrderByPosition(sprite.transform.position.y);

            float color = Random.Range(minColor, maxColor);
            sprite.color = new Color(color, color, color);

            if (randomFlipX)
                sprite.flipX = CachedMath.RandomBool;
        }
    }
}

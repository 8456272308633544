/*
 * Draws a straight connector between two world points as a tiled sprite. The sprite is placed at
 * the midpoint, rotated to the segment's angle, and sized so its width equals the distance and its
 * height is lineHeight.
 */
using UnityEngine;

[System.Serializable]
public class LineBetweenObjectsCreator
{
    [SerializeField] private float lineHeight = 1f / 6f;
    [SerializeField] private int sortingOrder = 1;
    [SerializeField] private Sprite lineSprite = null;
    [SerializeField] private Transform linesParent = null;

    public void CreateLineBetween(Vector2 worldPoint1, Vector2 worldPoint2)
    {
        var distance = Vector2.Distance(worldPoint1, worldPoint2);
        // From (0,0) to (3,4) this gives a distance of 5, an angle of about 53.13°, and a midpoint
        // of (1.5,2).
        var radianAngle = Mathf.Atan2(worldPoint2.y - worldPoint1.y, worldPoint2.x - worldPoint1.x);
        var angle = radianAngle * Mathf.Rad2Deg;

        var mid = (worldPoint1 + worldPoint2) / 2f;
        var lineTransform = new GameObject("Line", typeof(SpriteRenderer)).transform;
        lineTransform.SetParent(linesParent);
        lineTransform.position = mid;
        // The angle is applied as a rotation local to linesParent, while the position is set in
        // world space.
        lineTransform.localRotation = Quaternion.Euler(0, 0, angle);
        var spriteRenderer = lineTransform.GetComponent<SpriteRenderer>();
        spriteRenderer.sprite = lineSprite;
        // Tiled mode makes the size setting repeat the sprite along the length instead of scaling
        // it.
        spriteRenderer.drawMode = SpriteDrawMode.Tiled;
        spriteRenderer.size = new Vector2(distance, lineHeight);
        spriteRenderer.sortingOrder = sortingOrder;
    }
}

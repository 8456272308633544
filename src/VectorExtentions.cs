using UnityEngine;

public static class VectorExtentions
{
    public static float SqrDistance2D(this Vector2 from, Vector2 to)
    {
        float x = to.x - from.x;
        float y = to.y - from.y;
        return x * x + y * y;
    }

    public static float Distance2D(this Vector2 from, Vector2 to)
    {
        return System.MathF.Sqrt(SqrDistance2D(from, to));
    }

    public static bool SqrDistanceBetweenLessThen(this Vector2 from, Vector2 to, float sqrDistance)
    {
        return SqrDistance2D(from, to) < sqrDistance;
    }

    /// <summary>
    /// A random value from x to y.
    /// </summary>
    public static float AsRangeRandomValue(this Vector2 range)
    {
        return Random.Range(range.x, range.y);
    }

    /// <summary>
    /// A random whole number from x to y, both included.
    /// </summary>
    public static int AsRangeRandomValue(this Vector2Int range)
    {
        return Random.Range(range.x, range.y + 1);
    }

    public static Vector3 Vector3FromSingleNumber(this float value)
    {
        return new Vector3(value, value, value);
    }

    /// <summary>
    /// The rectangle the RectTransform covers in world space.
    /// </summary>
    public static Rect GetWorldRect(this RectTransform rectTransform)
    {
        Vector3[] corners = new Vector3[4];
        rectTransform.GetWorldCorners(corners);
        return new Rect(corners[0].x, corners[0].y, corners[2].x - corners[0].x, corners[2].y - corners[0].y);
    }
}

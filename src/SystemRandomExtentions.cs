using UnityEngine;

/// <summary>
/// Floats and points from a System.Random, so a seeded generator repeats the same pattern.
/// </summary>
public static class SystemRandomExtentions
{
    /// <summary>
    /// From 0 (inclusive) to 1 (exclusive).
    /// </summary>
    public static float NextFloat(this System.Random random)
    {
        return (float)random.NextDouble();
    }

    public static float NextFloat(this System.Random random, float min, float max)
    {
        return min + (max - min) * (float)random.NextDouble();
    }

    /// <summary>
    /// A point spread evenly over the circle of this radius around zero. Draws the angle, then the
    /// distance.
    /// </summary>
    public static Vector2 RandomInsideCircle(this System.Random random, float radius)
    {
        float angle = (float)random.NextDouble() * 2f * System.MathF.PI;
        float distance = System.MathF.Sqrt((float)random.NextDouble()) * radius;
        return new Vector2(System.MathF.Cos(angle) * distance, System.MathF.Sin(angle) * distance);
    }
}

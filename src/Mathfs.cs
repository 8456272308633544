using UnityEngine;

public static class Mathfs
{
    public static float Cos(float angle)
    {
        return System.MathF.Cos(angle);
    }

    /// <summary>
    /// The angle of a direction in radians, counter-clockwise from +x.
    /// </summary>
    public static float DirToAng(Vector2 direction)
    {
        return Mathf.Atan2(direction.y, direction.x);
    }

    /// <summary>
    /// Maps value from the range iMin..iMax to oMin..oMax, unclamped.
    /// </summary>
    public static float Remap(float iMin, float iMax, float oMin, float oMax, float value)
    {
        float t = (value - iMin) / (iMax - iMin);
        return oMin + (oMax - oMin) * t;
    }
}

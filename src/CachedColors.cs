using UnityEngine;

/// <summary>
/// Shared colours, and greys built from one value.
/// </summary>
public static class CachedColors
{
    public static readonly Color white = Color.white;
    public static readonly Color invisible = new Color(0f, 0f, 0f, 0f);
    public static readonly Color invisibleWhite = new Color(1f, 1f, 1f, 0f);
    public static readonly Color semiTransperent = new Color(1f, 1f, 1f, 0.5f);
    public static readonly Color deadBody = new Color(0.6f, 0.6f, 0.6f, 1f);
    public static readonly Color explodedGrenadePit = new Color(0.5f, 0.5f, 0.5f, 1f);
    public static readonly Color explodedBarrelPit = new Color(0.4f, 0.4f, 0.4f, 1f);
    public static readonly Color canonTrailColor = new Color(1f, 1f, 1f, 0.6f);

    /// <summary>
    /// The value repeated in red, green and blue, fully opaque.
    /// </summary>
    public static Color RepeatedColor(float value)
    {
        return new Color(value, value, value, 1f);
    }

    public static Color RepeatedColor(float value, float alpha)
    {
        return new Color(value, value, value, alpha);
    }
}

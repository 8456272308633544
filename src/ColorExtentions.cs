using UnityEngine;

/// <summary>
/// Packs a colour into one int (8 bits each of red, green, blue and alpha, red highest) and back,
/// so colours can be saved and compared as ints.
/// </summary>
public static class ColorExtentions
{
    public static int ColorToInt(this Color color)
    {
        Color32 c = color;
        return (c.r << 24) | (c.g << 16) | (c.b << 8) | c.a;
    }

    public static Color IntToColor(this int value)
    {
        return new Color32((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
    }
}

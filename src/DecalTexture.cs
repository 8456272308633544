using UnityEngine;

/// <summary>
/// One ground tile of a DecalTexturesGroup: a texture shown by its own renderer and the pixel copy
/// the bake thread stamps decals into. ApplyTextureChangesFromThread uploads the copy on the main
/// thread.
/// </summary>
public class DecalTexture
{
    private readonly Texture2D texture;
    private readonly Color32[] pixels;
    private readonly int width;
    private readonly int height;
    private readonly int pixelsPerUnit;
    private readonly Vector2 leftBottom;

    public DecalTexture(Texture2D texture, Vector2 leftBottom, int pixelsPerUnit)
    {
        this.texture = texture;
        this.leftBottom = leftBottom;
        this.pixelsPerUnit = pixelsPerUnit;
        width = texture.width;
        height = texture.height;
        pixels = texture.GetPixels32();
    }

    public Texture2D Texture => texture;

    public float Left => leftBottom.x;
    public float Bottom => leftBottom.y;
    public float Right => leftBottom.x + (float)width / pixelsPerUnit;
    public float Top => leftBottom.y + (float)height / pixelsPerUnit;

    /// <summary>
    /// Works out on the main thread where the sprite, drawn with its pivot at position, lands in
    /// this texture's pixels.
    /// </summary>
    public BakeThreadInfo GetBakeThreadInfo(Vector2 position, SpriteDecalInfo spriteInfo, bool flipX, Color color, DecalsGroupBaker.TempDecal decal)
    {
        float spriteLeft = position.x + spriteInfo.GetDistanceToLeftBorder(flipX);
        float spriteBottom = position.y + spriteInfo.distanceToBottomBorder;

        BakeThreadInfo info;
        info.texture = this;
        info.spriteDecalInfo = spriteInfo;
        info.flipX = flipX;
        info.color = color;
        info.startPixelX = Mathf.RoundToInt((spriteLeft - leftBottom.x) * pixelsPerUnit);
        info.startPixelY = Mathf.RoundToInt((spriteBottom - leftBottom.y) * pixelsPerUnit);
        info.scale = pixelsPerUnit / spriteInfo.sprite.pixelsPerUnit;
        info.tempDecal = decal;
        return info;
    }

    /// <summary>
    /// Runs on the bake thread: blends the tinted sprite over the pixels it covers, skipping the
    /// transparent ends of each sprite row.
    /// </summary>
    public void Bake(BakeThreadInfo info)
    {
        SpriteDecalInfo sprite = info.spriteDecalInfo;
        Color32[] colors = sprite.GetColors(info.flipX);
        SpriteDecalInfo.SolidColorStartEndIndex[] rows = sprite.GetColorStartEndIndexes(info.flipX);
        int spriteWidth = sprite.spriteWidth;

        int targetWidth = Mathf.RoundToInt(spriteWidth * info.scale);
        int targetHeight = Mathf.RoundToInt(sprite.spriteHeight * info.scale);
        int fromX = Mathf.Max(info.startPixelX, 0);
        int toX = Mathf.Min(info.startPixelX + targetWidth, width);
        int fromY = Mathf.Max(info.startPixelY, 0);
        int toY = Mathf.Min(info.startPixelY + targetHeight, height);

        lock (pixels)
        {
            for (int y = fromY; y < toY; y++)
            {
                int spriteY = Mathf.Min((int)((y - info.startPixelY) / info.scale), sprite.spriteHeight - 1);
                var row = rows[spriteY];
                if (row.startIndexInclusive < 0)
                {
                    continue;
                }

                for (int x = fromX; x < toX; x++)
                {
                    int spriteX = Mathf.Min((int)((x - info.startPixelX) / info.scale), spriteWidth - 1);
                    if (spriteX < row.startIndexInclusive || spriteX >= row.endIndexExclusive)
                    {
                        continue;
                    }

                    Color32 source = colors[spriteX + spriteWidth * spriteY];
                    if (source.a == 0)
                    {
                        continue;
                    }

                    int index = x + width * y;
                    pixels[index] = Blend(pixels[index], source, info.color);
                }
            }
        }
    }

    /// <summary>
    /// Main thread only: uploads the pixels baked so far.
    /// </summary>
    public void ApplyTextureChangesFromThread()
    {
        lock (pixels)
        {
            texture.SetPixels32(pixels);
        }
        texture.Apply();
    }

    /// <summary>
    /// The source pixel tinted by the decal colour, as a sprite renderer draws it, laid over the
    /// destination ("over" blending).
    /// </summary>
    private static Color32 Blend(Color32 destination, Color32 source, Color32 tint)
    {
        float sourceA = source.a * tint.a / 65025f;
        float sourceR = source.r * tint.r / 255f;
        float sourceG = source.g * tint.g / 255f;
        float sourceB = source.b * tint.b / 255f;

        float destinationA = destination.a / 255f;
        float outA = sourceA + destinationA * (1f - sourceA);
        if (outA <= 0f)
        {
            return destination;
        }

        float destinationWeight = destinationA * (1f - sourceA);
        byte r = (byte)Mathf.RoundToInt((sourceR * sourceA + destination.r * destinationWeight) / outA);
        byte g = (byte)Mathf.RoundToInt((sourceG * sourceA + destination.g * destinationWeight) / outA);
        byte b = (byte)Mathf.RoundToInt((sourceB * sourceA + destination.b * destinationWeight) / outA);
        byte a = (byte)Mathf.RoundToInt(outA * 255f);
        return new Color32(r, g, b, a);
    }
}

/*
 * Precomputes per-sprite pixel data for decal baking and caches it by sprite. SpritesForDecals
 * reads a texture's pixels once, caches them and then calls Apply with makeNoLongerReadable, so
 * later sprites of that texture take their pixels from the cache. SpriteDecalInfo cuts the
 * sprite's rectangle out of that pixel array, keeps a horizontally mirrored copy, and records
 * per-row spans of non-transparent pixels and pivot-to-border distances in world units, each
 * offered in a flipped and an unflipped form chosen by flipX. Nothing here removes cache entries.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;

public class SpriteDecalInfo
{
    public readonly Sprite sprite;
    public readonly Vector2 pivot;
    /// <summary>
    /// Set only from the first and last non-transparent pixel of each row, so semi-transparent
    /// pixels inside a span are not reported.
    /// </summary>
    public readonly bool hasSemiTransperentPixels;
    /// <summary>
    /// Row stride of the source pixel array the sprite was copied from.
    /// </summary>
    public readonly int textureWidth;
    public readonly int spriteWidth;
    public readonly int spriteHeight;
    /// <summary>
    /// Both measured from the pivot in world units; bottom equals -pivot.y / pixelsPerUnit, so it
    /// is negative whenever pivot.y is above 0.
    /// </summary>
    public readonly float distanceToTopBorder;
    public readonly float distanceToBottomBorder;

    /// <summary>
    /// Signed: left is -pivot.x / pixelsPerUnit and right is (rect width - pivot.x) /
    /// pixelsPerUnit.
    /// </summary>
    private readonly float distanceToLeftBorder;
    private readonly float distanceToRightBorder;
    private readonly Color32[] nonFlippedColors;
    private readonly Color32[] flippedColors;
    private readonly SolidColorStartEndIndex[] nonFlippedIndexes;
    private readonly SolidColorStartEndIndex[] flippedIndexes;

    public SpriteDecalInfo(Sprite sprite, int textureWidth, Color32[] textureColors)
    {
        this.sprite = sprite;
        pivot = sprite.pivot;
        this.textureWidth = textureWidth;

        Rect rect;
        // Packed sprites are read from the area they occupy in the atlas texture rather than from
        // their own rect.
        if (sprite.packed)
        {
            rect = sprite.textureRect;
        }
        else
        {
            rect = sprite.rect;
        }

        spriteWidth = Mathf.RoundToInt(rect.width);
        spriteHeight = Mathf.RoundToInt(rect.height);

        nonFlippedColors = GetSpritesColorsFromTexture(textureColors, textureWidth, rect);

        // The mirrored copy is built once here so GetColors can hand out either array with no work
        // per call.
        flippedColors = new Color32[spriteWidth * spriteHeight];
        nonFlippedColors.CopyTo(flippedColors, 0);
        FlipColorsHorizontaly(flippedColors, spriteWidth);

        GetHorizontalSize(sprite, out this.distanceToLeftBorder, out this.distanceToRightBorder);
        GetVerticalSize(sprite, out this.distanceToTopBorder, out this.distanceToBottomBorder);
        nonFlippedIndexes = GetSolidColorsIndexes(nonFlippedColors, spriteWidth, out hasSemiTransperentPixels);
        // Mirroring swaps each row's first and last opaque pixels, so this pass yields the same
        // flag value as the one above.
        flippedIndexes = GetSolidColorsIndexes(flippedColors, spriteWidth, out hasSemiTransperentPixels);
    }

    /// <summary>
    /// Returns the cached arrays themselves, so a caller that writes into them changes the cached
    /// data.
    /// </summary>
    public Color32[] GetColors(bool flipX)
    {
        if (flipX)
            return flippedColors;

        return nonFlippedColors;
    }

    public SolidColorStartEndIndex[] GetColorStartEndIndexes(bool flipX)
    {
        if (flipX)
            return flippedIndexes;

        return nonFlippedIndexes;
    }

    //We put minus distanceToRightBorder so that the object is left alignment 
    public float GetDistanceToRightBorder(bool flipX)
    {
        if (!flipX)
        {
            return this.distanceToRightBorder;
        }
        else
        {
            return -this.distanceToLeftBorder;
        }
    }

    /// <summary>
    /// Example: a 32-pixel-wide rect with pivot.x 8 at 16 pixels per unit gives left -0.5 and right
    /// 1.5; flipped, left becomes -1.5 and right 0.5.
    /// </summary>
    public float GetDistanceToLeftBorder(bool flipX)
    {
        if (!flipX)
        {
            return this.distanceToLeftBorder;
        }
        else
        {
            return -this.distanceToRightBorder;
        }
    }

    private static void GetHorizontalSize(Sprite sprite, out float distanceToLeftBorder, out float distanceToRightBorder)
    {
        Rect rect = sprite.rect;
        float horizontalCoordOfPivot = rect.xMin + sprite.pivot.x;

        float pixelsPerUnit = sprite.pixelsPerUnit;
        distanceToRightBorder = (rect.xMax - horizontalCoordOfPivot) / pixelsPerUnit;
        distanceToLeftBorder = (rect.xMin - horizontalCoordOfPivot) / pixelsPerUnit;
    }

    private static void GetVerticalSize(Sprite sprite, out float distanceToTopBorder, out float distanceToBottomBorder)
    {
        Rect rect = sprite.rect;
        float verticalCoordOfPivot = rect.yMin + sprite.pivot.y;

        float pixelsPerUnit = sprite.pixelsPerUnit;
        distanceToTopBorder = (rect.yMax - verticalCoordOfPivot) / pixelsPerUnit;
        distanceToBottomBorder = (rect.yMin - verticalCoordOfPivot) / pixelsPerUnit;
    }

    /// <summary>
    /// Swaps pixel i with pixel width-1-i inside each row; for width 5 that swaps 0 with 4 and 1
    /// with 3, leaving the middle pixel in place.
    /// </summary>
    private static void FlipColorsHorizontaly(Color32[] colors, int width)
    {
        var height = colors.Length / width;
        for (int j = 0; j < height; j++)
        {
            for (int i = 0; i < width / 2; i++)
            {
                var firstPixelIndex = i + width * j;
                var lastPixelIndex = width - 1 - i + width * j;
                var temp = colors[firstPixelIndex];

                colors[firstPixelIndex] = colors[lastPixelIndex];
                colors[lastPixelIndex] = temp;
            }
        }
    }

    /// <summary>
    /// Copies the rect row by row out of a row-major array; for rect (4, 2, 3, 2) in a texture 10
    /// wide, sprite pixel (0, 0) comes from index 24 and (2, 1) from index 36.
    /// </summary>
    private static Color32[] GetSpritesColorsFromTexture(Color32[] textureColors, int textureWidth, Rect spriteRect)
    {
        int spriteWidth = Mathf.RoundToInt(spriteRect.width);
        int spriteHeight = Mathf.RoundToInt(spriteRect.height);

        Color32[] spriteColors = new Color32[spriteWidth  * spriteHeight];
        
        int textureStartY = Mathf.RoundToInt(spriteRect.y);
        int textureStartX = Mathf.RoundToInt(spriteRect.x);

        for (int y = 0, row = textureStartY; y < spriteHeight; y++, row++)
        {
            for (int x = 0, column = textureStartX; x < spriteWidth; x++, column++)
            {
                int textureIndex = column + textureWidth * row;
                int spriteColorIndex = x + spriteWidth * (y);
                spriteColors[spriteColorIndex] = textureColors[textureIndex];
            }
        }

        return spriteColors;
    }

    /// <summary>
    /// For each row stores the first opaque index and one past the last; row alphas 0, 0, 255, 128,
    /// 0 give (2, 4) and set the flag, and a fully transparent row gives (-1, 0).
    /// </summary>
    private static SolidColorStartEndIndex[] GetSolidColorsIndexes(Color32[] spriteColors, int spriteWidth, out bool hasSemiTransperentPixels)
    {
        hasSemiTransperentPixels = false;
        
        var height = spriteColors.Length / spriteWidth;
        SolidColorStartEndIndex[] indexes = new SolidColorStartEndIndex[height];
        for (int j = 0; j < height; j++)
        {
            int solidPixelStartIndex = -1;
            for (int i = 0; i < spriteWidth; i++)
            {
                int pixelIndex = i + spriteWidth * j;
                byte alpha = spriteColors[pixelIndex].a;
                if (alpha != 0)
                {
                    solidPixelStartIndex = i;
                    if (alpha < 255)
                    {
                        hasSemiTransperentPixels = true;
                    }
                    break;
                }
            }

            int solidPixelEndIndex = -1;
            if (solidPixelStartIndex != -1)
            {
                for (int i = spriteWidth - 1; i >= 0 ; i--)
                {
                    int pixelIndex = i + spriteWidth * j;
                    byte alpha = spriteColors[pixelIndex].a;
                    if (alpha != 0)
                    {
                        solidPixelEndIndex = i;
                        if (alpha < 255)
                        {
                            hasSemiTransperentPixels = true;
                        }
                        break;
                    }
                }
            }
            
            //Exclusive end index
            solidPixelEndIndex = solidPixelEndIndex + 1;

            indexes[j] = new SolidColorStartEndIndex(solidPixelStartIndex, solidPixelEndIndex);
        }
        return indexes;
    }

    private static SolidColorStartEndIndex[] GetFlippedSolidColorsIndexes(SolidColorStartEndIndex[] indexes)
    {
        SolidColorStartEndIndex[] flippedIndexes = new SolidColorStartEndIndex[indexes.Length]; 
        for (int i = 0; i < flippedIndexes.Length; i++)
        {
            var oldIndex = indexes[i];
            flippedIndexes[i] = new SolidColorStartEndIndex(oldIndex.endIndexExclusive - 1, oldIndex.startIndexInclusive + 1);
        }

        return flippedIndexes;
    }

    /// <summary>
    /// Half-open span from startIndexInclusive up to endIndexExclusive covering one row's
    /// non-transparent pixels.
    /// </summary>
    public struct SolidColorStartEndIndex
    {
        public int startIndexInclusive;
        public int endIndexExclusive;
        public SolidColorStartEndIndex(int startIndexInclusive, int endIndexExclusive)
        {
            this.startIndexInclusive = startIndexInclusive;
            this.endIndexExclusive = endIndexExclusive;
        }
    }
}

/// <summary>
/// Asset holding a list of sprites, created from the Managers/SpritesContainer menu entry.
/// </summary>
[CreateAssetMenu(fileName = "New Sprites Container", menuName = "Managers/SpritesContainer")]
public class SpritesContainer : ScriptableObject
{
    public Sprite[] sprites;
}

public static class SpritesForDecals
{
    /// <summary>
    /// Builds and caches the info on first request, reading the sprite's whole texture through
    /// GetTexturePixels.
    /// </summary>
    public static SpriteDecalInfo GetSpriteDecalInfo(Sprite sprite)
    {
        if (cachedSpritesInfo.ContainsKey(sprite))
        {
            return cachedSpritesInfo[sprite];
        }

        var spriteInfo = CreateSpriteInfo(sprite);
        cachedSpritesInfo.Add(sprite, spriteInfo);
        return spriteInfo;
    }

    public static void AddSprite(Sprite sprite)
    {    
        // Same as GetSpriteDecalInfo without returning; a sprite already cached is left as it is.
        if (cachedSpritesInfo.ContainsKey(sprite) == false)
        {
            cachedSpritesInfo.Add(sprite, CreateSpriteInfo(sprite));
        }
    }

    public static void AddSpritesFromAtlas(SpriteAtlas spriteAtlas)
    {
        // An empty atlas is rejected too, with the same message.
        if (Application.isPlaying == false || spriteAtlas.spriteCount == 0)
        {
            Debug.LogError("Couldnt add sprites from atlas NOT in runtime!");
            return;
        }

        var sprites = new Sprite[spriteAtlas.spriteCount];
        spriteAtlas.GetSprites(sprites);
        // Every atlas sprite is cut from the first sprite's texture pixels and width.
        var texture = sprites[0].texture;
        int textureWidth = texture.width;
        var texturePixels = GetTexturePixels(texture);

        foreach (var sprite in sprites)
        {
            // Sprites already cached keep their existing info.
            if (cachedSpritesInfo.ContainsKey(sprite) == false)
            {
                cachedSpritesInfo.Add(sprite, CreateSpriteInfo(sprite, textureWidth, texturePixels));
            }
        }
    }

    private static SpriteDecalInfo CreateSpriteInfo(Sprite sprite, int textureWidth, Color32[] textureColors)
    {
        return new SpriteDecalInfo(sprite, textureWidth, textureColors);
    }
    
    //Used like that because there is no need to get texturePixels from AddSprite function but in SpriteInfo
    private static SpriteDecalInfo CreateSpriteInfo(Sprite sprite)
    {
        var texture = sprite.texture;
        var texturePixels = GetTexturePixels(texture);

        return CreateSpriteInfo(sprite, texture.width, texturePixels);
    }

    private static Color32[] GetTexturePixels(Texture2D texture)
    {
        if (cachedTexturePixels.ContainsKey(texture))
        {
            return cachedTexturePixels[texture];
        }

        // The pixels must be read before the Apply below, which with makeNoLongerReadable true
        // frees the CPU copy; afterwards only this cached array holds them.
        var texturePixels = texture.GetPixels32();
        cachedTexturePixels.Add(texture, texturePixels);

        texture.Apply(false, true);
        
        return texturePixels;
    }

    /// <summary>
    /// Static, so cached data outlives any single scene.
    /// </summary>
    private static readonly Dictionary<Sprite, SpriteDecalInfo> cachedSpritesInfo = new Dictionary<Sprite, SpriteDecalInfo>(32);
    private static readonly Dictionary<Texture2D, Color32[]> cachedTexturePixels = new Dictionary<Texture2D, Color32[]>();
}

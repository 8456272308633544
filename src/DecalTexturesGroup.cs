/*
 * Builds a grid of point-filtered textures, each filled with startColor and shown by its own child
 * SpriteRenderer, and keeps a DecalTexture per tile with its world rectangle.
 * FindTexturesToBakeDecal reads the textures array, so Initialize must run first, either from
 * Start or from the caller. The tiles are stored row by row.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A grid of ground textures, TextureCountX by TextureCountY, laid from this object's position to
/// the right and upward. Decals are baked into their pixels, so craters and bodies stay on the
/// ground for free. Each tile sorts one order above the previous one, starting at
/// StartSortingOrder.
/// </summary>
public class DecalTexturesGroup : MonoBehaviour
{
    /// <summary>
    /// When false, nothing builds the grid until someone calls Initialize.
    /// </summary>
    [SerializeField] private bool initializeOnStart = true;
    [SerializeField] private int textureCountX;
    [SerializeField] private int textureCountY;
    /// <summary>
    /// Pixels by which neighbouring tiles overlap.
    /// </summary>
    [SerializeField] private int texturePixelOffset;
    [SerializeField] private int texturePixelsPerUnit = 24;
    [SerializeField] private Vector2Int textureSizeInPixels = new Vector2Int(64, 64);
    [SerializeField] private Vector2 texturePivot = new Vector2(0.5f, 0.5f);
    [SerializeField] private Color32 startColor = new Color32(255, 255, 255, 0);
    [SerializeField] private int startSortingOrder;

    private DecalTexture[] textures;

    /// <summary>
    /// These write-only setters matter only before Initialize, which reads the fields once to build
    /// the grid.
    /// </summary>
    public bool InitializeOnStart { set => initializeOnStart = value; }
    public int TextureCountX { set => textureCountX = value; }
    public int TextureCountY { set => textureCountY = value; }
    public int TexturePixelOffset { set => texturePixelOffset = value; }
    public int TexturePixelsPerUnit { set => texturePixelsPerUnit = value; }
    public Vector2Int TextureSizeInPixels { set => textureSizeInPixels = value; }
    public Vector2 TexturePivot { set => texturePivot = value; }
    public Color32 StartColor { set => startColor = value; }
    public int StartSortingOrder { set => startSortingOrder = value; }

    private void Start()
    {
        if (initializeOnStart)
        {
            Initialize();
        }
    }

    public void Initialize()
    {
        // The index is x + textureCountX * y. A zero count gives an empty array, so no tile is
        // ever found.
        textures = new DecalTexture[textureCountX * textureCountY];

        // The distance between tile positions is the tile size minus the overlap, in world units.
        // With 64 pixels, an offset of 4 and 24 pixels per unit, that is 60 / 24 = 2.5 units.
        float stepX = (float)(textureSizeInPixels.x - texturePixelOffset) / texturePixelsPerUnit;
        float stepY = (float)(textureSizeInPixels.y - texturePixelOffset) / texturePixelsPerUnit;
        // This is the pivot's distance from the tile's bottom-left corner in units. With pivot 0.5
        // and 64 pixels at 24 per unit, it is about 1.333 on each axis.
        Vector2 pivotInUnits = new Vector2(texturePivot.x * textureSizeInPixels.x, texturePivot.y * textureSizeInPixels.y) / texturePixelsPerUnit;
        Vector2 origin = transform.position;

        // The fill buffer is built once and reused for every tile.
        var startPixels = new Color32[textureSizeInPixels.x * textureSizeInPixels.y];
        for (int i = 0; i < startPixels.Length; i++)
        {
            startPixels[i] = startColor;
        }

        for (int y = 0; y < textureCountY; y++)
        {
            for (int x = 0; x < textureCountX; x++)
            {
                int index = x + textureCountX * y;
                Vector2 position = origin + new Vector2(stepX * x, stepY * y);

                var texture = new Texture2D(textureSizeInPixels.x, textureSizeInPixels.y);
                texture.filterMode = FilterMode.Point;
                texture.SetPixels32(startPixels);
                // Apply makes the filled pixels visible in the sprite.
                texture.Apply();

                var gameObject = new GameObject("Decal Texture " + index, new System.Type[] { typeof(SpriteRenderer) });
                gameObject.transform.SetParent(transform);
                gameObject.transform.position = position;
                var spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
                spriteRenderer.sprite = Sprite.Create(texture, new Rect(0, 0, textureSizeInPixels.x, textureSizeInPixels.y), texturePivot, texturePixelsPerUnit);
                // Each later tile sorts above the earlier ones, so where tiles overlap, the higher
                // index covers the lower.
                spriteRenderer.sortingOrder = startSortingOrder + index;

                // The DecalTexture gets the tile's bottom-left corner, which is the sprite
                // position minus the pivot offset. In the example above, that corner is about
                // 1.333 units left of and below position.
                textures[index] = new DecalTexture(texture, position - pivotInUnits, texturePixelsPerUnit);
            }
        }
    }

    /// <summary>
    /// Pushes every tile the sprite's rectangle touches when drawn with its pivot at position.
    /// </summary>
    public void FindTexturesToBakeDecal(Stack<DecalTexture> result, Vector2 position, Sprite sprite, bool flipX, Color color)
    {
        SpriteDecalInfo info = SpritesForDecals.GetSpriteDecalInfo(sprite);
        float left = position.x + info.GetDistanceToLeftBorder(flipX);
        float right = position.x + info.GetDistanceToRightBorder(flipX);
        float bottom = position.y + info.distanceToBottomBorder;
        float top = position.y + info.distanceToTopBorder;

        for (int i = 0; i < textures.Length; i++)
        {
            DecalTexture texture = textures[i];
            // This is a rectangle overlap test. The comparisons are strict, so a tile that only
            // touches an edge is not pushed.
            if (texture.Left < right && texture.Right > left && texture.Bottom < top && texture.Top > bottom)
            {
                result.Push(texture);
            }
        }
    }
}

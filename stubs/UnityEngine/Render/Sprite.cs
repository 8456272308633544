// Stand-in for Unity's Sprite: a rect of a Texture2D with a pivot and pixels-per-unit; holds the values, draws nothing.
using System;

namespace UnityEngine
{
    public partial class Sprite : Object
    {
        private Texture2D textureValue;
        private Rect rectValue;
        private Vector2 pivotPixels;
        private float pixelsPerUnitValue;

        private Sprite() { }

        // pivot is normalized (0..1 of the rect); the pivot property reads back in pixels.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (texture == null)
                throw new ArgumentNullException(nameof(texture));
            if (rect.xMin < 0f || rect.yMin < 0f || rect.xMax > texture.width || rect.yMax > texture.height)
            {
                Debug.LogError($"Could not create sprite ({rect.x}, {rect.y}, {rect.width}, {rect.height}) from a {texture.width}x{texture.height} texture.");
                return null;
            }
            if (pixelsPerUnit <= 0f)
                pixelsPerUnit = 100f;
            return new Sprite
            {
                textureValue = texture,
                rectValue = rect,
                pivotPixels = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnitValue = pixelsPerUnit,
            };
        }

        public Texture2D texture => textureValue;

        public Rect rect => rectValue;

        // Sprites made by Sprite.Create are not packed, so their place in the texture is their rect.
        public Rect textureRect => rectValue;

        public bool packed => false;

        public Vector2 pivot => pivotPixels;

        public float pixelsPerUnit => pixelsPerUnitValue;

        // Local bounds in world units, centred relative to the pivot.
        public Bounds bounds
        {
            get
            {
                Vector2 size = rectValue.size / pixelsPerUnitValue;
                Vector2 center = (rectValue.size * 0.5f - pivotPixels) / pixelsPerUnitValue;
                return new Bounds(center, size);
            }
        }

        internal Sprite Clone() => new Sprite
        {
            name = name + "(Clone)",
            textureValue = textureValue,
            rectValue = rectValue,
            pivotPixels = pivotPixels,
            pixelsPerUnitValue = pixelsPerUnitValue,
        };
    }
}

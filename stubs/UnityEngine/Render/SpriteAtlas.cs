// Stand-in for Unity's SpriteAtlas: a list of sprites handed out as copies, as the real atlas does.
using System.Collections.Generic;

namespace UnityEngine.U2D
{
    public partial class SpriteAtlas : Object
    {
        private readonly List<Sprite> sprites = new List<Sprite>();

        public int spriteCount => sprites.Count;

        // Fills the array with copies of the packed sprites, up to its length; returns how many were written.
        public int GetSprites(Sprite[] result)
        {
            int count = System.Math.Min(result.Length, sprites.Count);
            for (int i = 0; i < count; i++)
                result[i] = sprites[i].Clone();
            return count;
        }
    }
}

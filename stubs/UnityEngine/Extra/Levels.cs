// Stand-in for Unity's Texture2D.whiteTexture (the shoot-range perk draws its strip with it).
namespace UnityEngine
{
    public partial class Texture2D
    {
        private static Texture2D white;

        /// <summary>A 4x4 texture of opaque white, made once.</summary>
        public static Texture2D whiteTexture
        {
            get
            {
                if (white == null)
                {
                    white = new Texture2D(4, 4) { name = "UnityWhite" };
                    Color32[] colors = new Color32[16];
                    for (int i = 0; i < colors.Length; i++)
                        colors[i] = new Color32(255, 255, 255, 255);
                    white.SetPixels32(colors);
                    white.Apply();
                }
                return white;
            }
        }
    }
}

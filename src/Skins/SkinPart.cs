/*
 * Asset for one wearable skin part: an animator controller plus the colors it may be shown in,
 * white by default. ContainsIntColor compares a color given as an int by converting each listed
 * color with ColorToInt, so matches follow that conversion rather than float equality.
 */
using UnityEngine;

namespace Skins
{
    [CreateAssetMenu(fileName = "New Skin Part", menuName = "Managers/Skins/Skin Part")]
    public class SkinPart : ScriptableObject
    {
        [Header("Controller")]
        [SerializeField] private SpriteAnimatorController controller;

        public SpriteAnimatorController Controller => controller;


        [Header("Colors")]
        [SerializeField] private Color[] possibleColors = new Color[] { CachedColors.white };
        

        public Color[] PossibleColors => possibleColors;


        /// <summary>
        /// Returns true at the first match; an empty color list gives false.
        /// </summary>
        public bool ContainsIntColor(int colorInt)
        {
            foreach(Color color in possibleColors)
            {
                int intColor = color.ColorToInt();

                if(colorInt == intColor)
                {
                    return true;
                }
            }

            return false;
        }
    }
}

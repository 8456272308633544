// Stand-in for Unity's UI ColorBlock: the tint colours the game reads and replaces.
using System;

namespace UnityEngine.UI
{
    [Serializable]
    public partial struct ColorBlock
    {
        /// <summary>
        /// Unlike Unity's ColorBlock, this holds no selected or disabled colour, multiplier or fade
        /// duration.
        /// </summary>
        [SerializeField] private Color normal;
        [SerializeField] private Color highlighted;
        [SerializeField] private Color pressed;

        public Color normalColor { get => normal; set => normal = value; }
        public Color highlightedColor { get => highlighted; set => highlighted = value; }
        public Color pressedColor { get => pressed; set => pressed = value; }

        internal static ColorBlock Default => new ColorBlock
        {
            normal = Color.white,
            highlighted = new Color(0.96f, 0.96f, 0.96f, 1f),
            pressed = new Color(0.78f, 0.78f, 0.78f, 1f),
        };
    }
}

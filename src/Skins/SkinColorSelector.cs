using System;
using UnityEngine;
using UnityEngine.UI;

namespace Skins
{
    /// <summary>
    /// Colour swatches of the part being edited: one button per possible colour. A tap on a
    /// swatch raises ColorChanged with its colour.
    /// </summary>
    public class SkinColorSelector : MonoBehaviour
    {
        [SerializeField] private Button[] colorButtons = new Button[0];

        private Color[] colors = new Color[0];

        public event Action<Color> ColorChanged;

        private void Awake()
        {
            for (int i = 0; i < colorButtons.Length; i++)
            {
                int index = i;
                colorButtons[i].onClick.AddListener(() => ColorChanged?.Invoke(colors[index]));
            }
        }

        /// <summary>
        /// Buttons past the last colour are hidden; colours past the last button are not offered.
        /// </summary>
        public void SetColors(Color[] colors)
        {
            this.colors = colors;

            for (int i = 0; i < colorButtons.Length; i++)
            {
                bool used = i < colors.Length;
                colorButtons[i].gameObject.SetActive(used);

                if (used)
                    colorButtons[i].targetGraphic.color = colors[i];
            }
        }
    }
}

/*
 * Registers itself as its tent's interior on Start and plays the menu click when the attention
 * sign is closed.
 */
using UnityEngine;

namespace MainMenu
{
    public class LevelEditorTent : TentInterior
    {
        void Start()
        {
            tent.SetInterior(this);
        }

        public void CloseAttentionSign()
        {
            AudioManager.instance.PlayMenuClick();
        }
    }
}

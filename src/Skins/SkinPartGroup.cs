/*
 * Asset holding every part group of one skin, in the same order as the skin data arrays.
 * GetDefaultSkin builds one pair (part index, color int) per group from that group's default part.
 */
using UnityEngine;

namespace Skins
{
    [CreateAssetMenu(fileName = "New Skin Part Group", menuName = "Managers/Skins/Skin Part Group")]
    public class SkinPartGroup : ScriptableObject
    {
		[SerializeField] private SkinPartGroupOnGeneral[] allParts;


        public int Count => allParts.Length;

        public SkinPartGroupOnGeneral this[int index]
        {
            get => allParts[index];
        }


        public Vector2Int[] GetDefaultSkin()
        {
            Vector2Int[] parts = new Vector2Int[allParts.Length];
            for(int i = 0; i < parts.Length; i++)
            {
                SkinPartGroupOnGeneral data = allParts[i];
                parts[i] = data.GetDefaultSkinAsVector();
            }
            return parts;
        }
    }
}

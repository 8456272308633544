/*
 * Describes one slot of a skin: the parts that can be chosen, a default part and an optional
 * taken-off item. Both public vectors come from SkinPartAsVector, which turns a part into its
 * index in AllParts paired with the color int of its first possible color.
 */
using System;
using UnityEngine;

namespace Skins
{
    [Serializable]
    public class SkinPartGroupOnGeneral
    {
        [SerializeField] private string name;

        [SerializeField] private SkinPart[] allParts;
        [Space]
        [SerializeField] private SkinPart defaultPart;

        [Space]
        [SerializeField] private bool canTakeOff;
        [SerializeField] private SkinPart takedOffItem;


        public string Name => name;

        public SkinPart[] AllParts => allParts;

        public SkinPart DefaultPart => defaultPart;

        public bool CanTakeOff => canTakeOff;
        public SkinPart TakedOffItem => takedOffItem;
        

        public Vector2Int GetDefaultSkinAsVector()
        {
            return SkinPartAsVector(defaultPart);
        }
        public Vector2Int GetTekedOffSkinAsVector()
        {
            return SkinPartAsVector(takedOffItem);
        }


        /// <summary>
        /// A null part gives (-1, white). A part missing from AllParts gets -1 from Array.IndexOf
        /// but keeps its own first color. For example, a takedOffItem listed fourth gives x = 3.
        /// </summary>
        private Vector2Int SkinPartAsVector(SkinPart skinPart)
        {
            bool contains = skinPart != null;
            int index = contains ? Array.IndexOf(allParts, skinPart) : -1; 


            // A non-null part needs at least one entry in PossibleColors.
            int colorInt = (contains ? skinPart.PossibleColors[0] : CachedColors.white).ColorToInt();


            return new Vector2Int(index, colorInt);
        }
    }
}

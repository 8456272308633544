/*
 * Holds a selection limit, a count of slots in use and an outline color for a set of info rows,
 * serialized for the Unity inspector. The UsedSlotsCount setter keeps the count between 0 and the
 * maximum, and SlotsLeft is derived from both values. Copy builds a new group with the same
 * values.
 */
using System;
using UnityEngine;

namespace ArmySelector
{
    [Serializable]
    public class SelectableGroup
    {
        public Color outlineColor = Color.white;
        [Space]
        [Min(1)]
        [SerializeField] private int maxSelectCount = 1;
        [Space]
        public InfoGroupBase[] rows;
        [Space]
        [SerializeField] private int usedSlotsCount;
        

        public SelectableGroup(Color outlineColor, InfoGroupBase[] rows, int maxSelectCount, int usedSlotsCount)
        {
            this.outlineColor = outlineColor;
            this.rows = rows;
            this.maxSelectCount = maxSelectCount;
            this.usedSlotsCount = usedSlotsCount;
        }


        /// <summary>
        /// For example, max 3 with 1 used gives 2.
        /// </summary>
        public int SlotsLeft => maxSelectCount - usedSlotsCount;

        public int MaxSelectCount => maxSelectCount;

        public int UsedSlotsCount
        {
            get => usedSlotsCount; 
            set
            {
                if (value < 0) throw new ArgumentOutOfRangeException("Selectables Used Slots Are Below 0;");
                if (value > maxSelectCount) throw new ArgumentOutOfRangeException($"Selectables Used Slots Are Greater Then Max! Used: {value} Max: {maxSelectCount}");

                usedSlotsCount = value;
            }
        }


        public SelectableGroup Copy()
        {
            // Passes the same rows array reference, so the copy and the original share one rows
            // array.
            return new SelectableGroup(outlineColor, rows, maxSelectCount, usedSlotsCount);
        }
    }
}

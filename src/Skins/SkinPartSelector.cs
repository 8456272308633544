/*
 * Edits one part group at a time. It shows the group's localized name and the names of its
 * neighbors, dims configured sprites while the group is open, and reports each part or color
 * choice through SkinPartChanged, which SkinGroupSelector applies. ActivateSkinPart sets the state
 * (group index, group, part index) that stepping, default and take-off read, so it must run before
 * them. Each change raises the event first and then re-runs ActivateSkinPart to refresh the UI.
 * Moving to another group restores the sprites' alpha and goes through
 * SkinGroupSelector.OpenSkinPartSelector, which calls back into ActivateSkinPart.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Skins
{
    public class SkinPartSelector : MonoBehaviour
    {
        [SerializeField] private SkinGroupSelector skinGroupSelector;
        [SerializeField] private SkinColorSelector skinColorSelector;

        [Space]
        [SerializeField] private GameObject colorSelector;
        [SerializeField] private Image colorImage;
        
        [Space]
        [SerializeField] private Text partName;

        [Space]
        [SerializeField] private Button takeOffButton;
        [SerializeField] private Text toPreviousPart;
        [SerializeField] private Text toNextPart;

        [Space]
        [SerializeField] private Button[] changeItem;

        /// <summary>
        /// Indexed by the same global part index as the skin data; entries marked ignoreThis are
        /// skipped when moving between groups.
        /// </summary>
        [Space]
        [SerializeField] private PartInfo[] partsInfo;


        /// <summary>
        /// Global index of the open group; RestoreSpritesAlpha checks it against partsInfo before
        /// use.
        /// </summary>
        private int currentSkinPartGroupIndex;
        private SkinPartGroupOnGeneral currentSkinPartOnGeneral;
        /// <summary>
        /// -1 while the open group has nothing worn.
        /// </summary>
        private int currentPartIndex;


        public event System.Action<int, int, Color> SkinPartChanged;


        public int CurrentSkinPartGroupIndex => currentSkinPartGroupIndex;


        public void Initialize()
        {
            // Keeps the swatch in step with the picker; AddToNextSkinPart later reads the swatch
            // color to carry it over to another part.
            skinColorSelector.ColorChanged += (Color col) => { colorImage.color = col; };
        }


        public void ActivateSkinPart(SkinPartGroupOnGeneral skinPartGroupGeneral, int partGlobalIndex, int partIndex, Color color)
        {
            currentSkinPartGroupIndex = partGlobalIndex;
            currentSkinPartOnGeneral = skinPartGroupGeneral;
            takeOffButton.interactable = skinPartGroupGeneral.CanTakeOff;

            SetLocalizationText(partName, partsInfo[partGlobalIndex]);
            SetLocalizationText(toPreviousPart, GetPreviousPartInfo(partGlobalIndex));
            SetLocalizationText(toNextPart, GetNextPartInfo(partGlobalIndex));

            // Dims this group's listed sprites to its configured alpha until RestoreSpritesAlpha
            // is called.
            partsInfo[partGlobalIndex].MakeSpritesInvisible();



            // Stepping through parts is offered only when the group has two or more.
            bool canChangePart = skinPartGroupGeneral.AllParts.Length > 1;

            currentPartIndex = partIndex;

            // With part -1 the color picker hides and the change buttons stay enabled even for a
            // one-part group, so that part can be put back on.
            if (partIndex >= 0)
            {
                SkinPart activePart = skinPartGroupGeneral.AllParts[partIndex];

                colorSelector.SetActive(activePart.PossibleColors.Length > 1);
                colorImage.color = color;
                skinColorSelector.SetColors(activePart.PossibleColors);
            }
            else
            {
                colorSelector.SetActive(false);
                canChangePart = true;
            }


            foreach (Button button in changeItem)
            {
                button.interactable = canChangePart;
            }
        }


        public void NextSkin()
        {
            AddToNextSkinPart(1);
        }

        public void PreviousSkin()
        {
            AddToNextSkinPart(-1);
        }


        public void ActivateNextSkinPartGroup()
        {
            PartInfo nextPartInfo = GetNextPartInfo(currentSkinPartGroupIndex);

            // Restores alpha first, because the next ActivateSkinPart replaces
            // currentSkinPartGroupIndex.
            RestoreSpritesAlpha();
            // IndexOf turns the found entry back into its global index.
            skinGroupSelector.OpenSkinPartSelector(System.Array.IndexOf(partsInfo, nextPartInfo));
        }

        public void ActivatePreviousSkinPartGroup()
        {
            PartInfo previousPart = GetPreviousPartInfo(currentSkinPartGroupIndex);

            RestoreSpritesAlpha();
            skinGroupSelector.OpenSkinPartSelector(System.Array.IndexOf(partsInfo, previousPart));
        }


        public void SetDefaultSkin()
        {
            ActivateSkinPartByVector(currentSkinPartOnGeneral.GetDefaultSkinAsVector());
        }

        public void RemoveSkin()
        {
            ActivateSkinPartByVector(currentSkinPartOnGeneral.GetTekedOffSkinAsVector());
        }



        public void RestoreSpritesAlpha()
        {
            if (currentSkinPartGroupIndex < 0 || currentSkinPartGroupIndex >= partsInfo.Length) return;

            partsInfo[currentSkinPartGroupIndex].MakeSpritesVisible();
        }

        private void ActivateSkinPartByVector(Vector2Int skinPartId)
        {
            Color color = skinPartId.y.IntToColor();

            // The event fires first so SkinGroupSelector stores the pair; the UI refresh follows.
            SkinPartChanged?.Invoke(currentSkinPartGroupIndex, skinPartId.x, color);
            ActivateSkinPart(currentSkinPartOnGeneral, currentSkinPartGroupIndex, skinPartId.x, color);
        }


        private void AddToNextSkinPart(int amount)
        {
            // Wraps within the group. With 3 parts, stepping +1 from 2 gives 0 and -1 from 0 gives
            // 2. From -1, next gives 0 and previous gives the last part.
            int groupLength = currentSkinPartOnGeneral.AllParts.Length;

            currentPartIndex += amount;
            if (currentPartIndex >= groupLength)
            {
                currentPartIndex = 0;
            }
            else if(currentPartIndex < 0)
            {
                currentPartIndex = groupLength - 1;
            }


            SkinPart part = currentSkinPartOnGeneral.AllParts[currentPartIndex];


            Color color;
            // Keeps the swatch color when the new part allows it; otherwise uses the part's first
            // possible color.
            if (part.ContainsIntColor(colorImage.color.ColorToInt()))
            {
                color = colorImage.color;
            }
            else
            {
                color = part.PossibleColors[0];
            }


            SkinPartChanged?.Invoke(currentSkinPartGroupIndex, currentPartIndex, color);
            ActivateSkinPart(currentSkinPartOnGeneral, currentSkinPartGroupIndex, currentPartIndex, color);
        }
        
        
        private void SetLocalizationText(Text textItem, PartInfo partInfo)
        {
            // Shows defaultName when the localization has no phrase for the key.
            if (Localization.Instance.HasPhrase(partInfo.localizationKey))
            {
                textItem.text = Localization.Instance.GetPhrase(partInfo.localizationKey);
            }
            else
            {
                textItem.text = partInfo.defaultName;
            }
        }


        /// <summary>
        /// Searches forward from index + 1, then wraps to the start and stops before index. For
        /// example, with 4 entries and entry 3 ignored, starting from 2 returns entry 0. Gives null
        /// when every other entry is ignored.
        /// </summary>
        private PartInfo GetNextPartInfo(int index)
        {
            for(int i = index + 1; i < partsInfo.Length; i++)
            {
                PartInfo info = partsInfo[i];
                if (!info.ignoreThis)
                {
                    return info;
                }
            }
            for(int i = 0; i < index; i++)
            {
                PartInfo info = partsInfo[i];
                if (!info.ignoreThis)
                {
                    return info;
                }
            }

            Debug.LogError("Cant Find Next Skin Part! Start Index: " + index, this);
            return null;
        }

        /// <summary>
        /// Mirrors GetNextPartInfo, searching backward from index - 1 and then wrapping from the
        /// end down to index + 1.
        /// </summary>
        private PartInfo GetPreviousPartInfo(int index)
        {
            for(int i = index - 1; i >= 0; i--)
            {
                PartInfo info = partsInfo[i];
                if (!info.ignoreThis)
                {
                    return info;
                }
            }
            for(int i = partsInfo.Length - 1; i > index; i--)
            {
                PartInfo info = partsInfo[i];
                if (!info.ignoreThis)
                {
                    return info;
                }
            }

            Debug.LogError("Cant Find Previous Skin Part! Start Index: " + index, this);
            return null;
        }



        [System.Serializable]
        private class PartInfo
        {
            public string defaultName;
            public string localizationKey;

            [Space]
            public bool ignoreThis;

            [Space]
            [SerializeField] private SpriteRenderer[] toHalfVisible;
            [Range(0f, 1f)]
            [SerializeField] private float alpha = 1f;


            public void MakeSpritesInvisible()
            {
                SetSpritesAlpha(alpha);
            }
            public void MakeSpritesVisible()
            {
                SetSpritesAlpha(1f);
            }

            private void SetSpritesAlpha(float alpha)
            {
                foreach (SpriteRenderer spriteRenderer in toHalfVisible)
                {
                    Color color = spriteRenderer.color;
                    color.a = alpha;
                    spriteRenderer.color = color;
                }
            }
        }
    }
}

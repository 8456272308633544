/*
 * Drives the skin editing screen for two teams. The current team's skin is an array of pairs (part
 * index, color as int), and each change is written into it and pushed to a preview. Start
 * subscribes to the part and color selectors, loads the last used team, and then snapshots both
 * teams so that leaving without saving can put them back. On save, both teams are read back from
 * LevelData and written to PlayerPrefs as text in the form "x,y;" per part. LoadSkinData parses
 * that text, or falls back to the group defaults when nothing is stored.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

namespace Skins
{
    public class SkinGroupSelector : MonoBehaviour
    {
        /// <summary>
        /// This is only the initial StringBuilder capacity; longer text still fits.
        /// </summary>
        private const int reservedCharsCount = 128;
        /// <summary>
        /// Each part is written as x, this splitter, y, then skinDataSplitter. For example, part 2
        /// with color int 5 gives "2,5;".
        /// </summary>
        private const char partIndexSplitter = ',';
        private const char skinDataSplitter = ';';


        [SerializeField] private SkinPartGroup frenchSkins;
        [SerializeField] private SkinPartGroup russianSkins;
        
        [Space]
        [SerializeField] private bool isTeam1;

        [Space]
        [SerializeField] private GeneralSkin skinPreview;

        [Header("UI")]
        [SerializeField] private GameObject itemSelectorGroup;
        [SerializeField] private GameObject skinGroupSelector;
        [SerializeField] private SkinPartSelector skinPartSelector;
        [SerializeField] private GameObject countryButtons;
        
        [Space]
        [SerializeField] private SkinColorSelector colorSelector;

        [Header("Buttons")]
        [SerializeField] private GameObject frenchOutline;
        [SerializeField] private GameObject russianOutline;

        
        private SkinPartGroup currentSkinGroup;
        /// <summary>
        /// Live data for the current team. x is the part index inside the matching group, with -1
        /// meaning nothing worn, and y is the color from ColorToInt. Each array index is also the
        /// index into currentSkinGroup and the preview.
        /// </summary>
        private Vector2Int[] skinPartsId;
        /// <summary>
        /// Set in Start as copies into new arrays, so later edits to the live arrays leave these
        /// snapshots unchanged.
        /// </summary>
        private Vector2Int[] team1OriginalSkin;
        private Vector2Int[] team2OriginalSkin;


        private void Start()
        {
            skinPartSelector.Initialize();
            skinPartSelector.SkinPartChanged += OnSkinPartChanged;
            
            colorSelector.ColorChanged += OnColorChnaged;


            // This call must come before the snapshots are sized, because it assigns skinPartsId.
            SetSkinGroup(LevelData.Instance.LastUsedSkinIsTeam1);


            // Both snapshots take their size from the current team's array, so both teams need the
            // same part count for CopyTo to fit.
            team1OriginalSkin = new Vector2Int[skinPartsId.Length];
            team2OriginalSkin = new Vector2Int[skinPartsId.Length];
            LevelData.Instance.GetSkinDataOfTeam(true).CopyTo(team1OriginalSkin, 0);
            LevelData.Instance.GetSkinDataOfTeam(false).CopyTo(team2OriginalSkin, 0);

            AdjustCameraSize();
        }


        private void OnColorChnaged(Color newColor)
        {
            // The new color applies to whichever part group the part selector has open.
            int index = skinPartSelector.CurrentSkinPartGroupIndex;
            skinPartsId[index].y = newColor.ColorToInt();
            skinPreview.SetSkinColor(index, newColor);
        }

        private void OnSkinPartChanged(int globalPartIndex, int newPartIndex, Color color)
        {
            SpriteAnimatorController controller;
            // -1 means nothing worn, so the preview gets a null controller.
            if (newPartIndex == -1)
            {
                controller = null;
            }
            else
            {
                controller = currentSkinGroup[globalPartIndex].AllParts[newPartIndex].Controller;
            }


            // The color is stored as an int so that SaveSkins can write it as text.
            Vector2Int skinId = new Vector2Int(newPartIndex, color.ColorToInt());
            skinPartsId[globalPartIndex] = skinId;


            skinPreview.SetSkin(globalPartIndex, controller, color);
        }

        
        public void OpenSkinPartSelector(int index)
        {
            itemSelectorGroup.SetActive(true);
            
            colorSelector.gameObject.SetActive(false);
            skinGroupSelector.SetActive(false);
            countryButtons.SetActive(false);
            skinPartSelector.gameObject.SetActive(true);
            

            // Unpacks the stored pair so the part selector opens on the current part and color.
            Vector2Int skinPartId = skinPartsId[index];
            Color color = skinPartId.y.IntToColor();
            skinPartSelector.ActivateSkinPart(currentSkinGroup[index], index, skinPartId.x, color);
        }

        public void OpenGroupSelector()
        {
            itemSelectorGroup.SetActive(true);

            colorSelector.gameObject.SetActive(false);
            skinGroupSelector.SetActive(true);
            countryButtons.SetActive(true);
            skinPartSelector.gameObject.SetActive(false);

            // Returns the open group's dimmed sprites to full alpha before switching back to the
            // group view.
            skinPartSelector.RestoreSpritesAlpha();
        }


        public void SetSkinGroup(bool team1Group)
        {
            frenchOutline.SetActive(team1Group);
            russianOutline.SetActive(!team1Group);

            isTeam1 = team1Group;
            currentSkinGroup = team1Group ? frenchSkins : russianSkins;


            // The chosen team's data becomes the live array that later edits write into.
            skinPartsId = LevelData.Instance.GetSkinDataOfTeam(team1Group);
            // The loop starts at 1, so entry 0 is not pushed to the preview.
            for (int i = 1; i < skinPartsId.Length; i++)
            {
                Vector2Int info = skinPartsId[i];

                SpriteAnimatorController controller;
                if (info.x == -1)
                {
                    controller = null;
                }
                else
                {
                    controller = currentSkinGroup[i].AllParts[info.x].Controller;
                }

                Color color = info.y.IntToColor();

                skinPreview.SetSkin(i, controller, color);
            }


            // Recorded so that the next Start opens on the same team.
            LevelData.Instance.LastUsedSkinIsTeam1 = team1Group;
        }

        public void CloseColorSelector()
        {
            colorSelector.gameObject.SetActive(false);
            itemSelectorGroup.SetActive(true);
        }

        public void OpenColorSelector()
        {
            colorSelector.gameObject.SetActive(true);
            itemSelectorGroup.SetActive(false);
        }


        public void RandomSkin()
        {
            // Like SetSkinGroup, this skips entry 0.
            for(int i = 1; i < skinPartsId.Length; i++)
            {
                SkinPartGroupOnGeneral groupOnGeneral = currentSkinGroup[i];
                // When the group can be taken off, one extra slot stands for that state. With 3
                // parts, indices 0 to 3 are drawn and 3 means take off.
                int partsCount = groupOnGeneral.AllParts.Length;
                if (groupOnGeneral.CanTakeOff)
                {
                    partsCount++;
                }
                int partIndex = UnityEngine.Random.Range(0, partsCount);
                // For group 1, a take-off result is drawn a second time, which makes it less
                // likely but still possible.
                if (i == 1 && partIndex == groupOnGeneral.AllParts.Length)
                {
                    partIndex = UnityEngine.Random.Range(0, partsCount);
                }


                Color color;
                // The extra slot uses the takedOffItem vector, whose x is its index in AllParts,
                // or -1 when there is no such item.
                if (partIndex == groupOnGeneral.AllParts.Length)
                {
                    Vector2Int tekOff = groupOnGeneral.GetTekedOffSkinAsVector();
                    partIndex = tekOff.x;
                    color = tekOff.y.IntToColor();
                }
                else
                {
                    color = groupOnGeneral.AllParts[partIndex].PossibleColors.RandomItem();
                }
                
                // Goes through the same handler as the selector, so skinPartsId and the preview
                // change together.
                OnSkinPartChanged(i, partIndex, color);
            }
        }


        public void ReturnToMenu(bool saveSkins)
        {
            // Saving writes both teams and the last used team to PlayerPrefs. Leaving without
            // saving puts the Start snapshots back into LevelData.
            if (saveSkins)
            {
                SaveSkins();
                SaveLastUsedTeam();
            }
            else
            {
                ResetSkins();
            }

            ChangeLevel.instance.LoadLevel(Levels.MultiplayerTent, 0.5f);
        }


        private void ResetSkins()
        {
            LevelData.Instance.SetSkinData(true, team1OriginalSkin);
            LevelData.Instance.SetSkinData(false, team2OriginalSkin);
        }

        private void SaveSkins()
        {
            Vector2Int[] team1Skin = LevelData.Instance.GetSkinDataOfTeam(true);
            Vector2Int[] team2Skin = LevelData.Instance.GetSkinDataOfTeam(false);

            // One builder serves both teams; clearing it between them keeps team 1 text out of
            // team 2.
            StringBuilder builder = new StringBuilder(reservedCharsCount);
            string team1Info = ArrayToString(team1Skin, builder);


            builder.Clear();
            string team2Info = ArrayToString(team2Skin, builder);


            // LoadSkinData reads these keys back.
            PlayerPrefs.SetString("t1skin", team1Info);
            PlayerPrefs.SetString("t2skin", team2Info);
        }

        private void SaveLastUsedTeam()
        {
            int value = LevelData.Instance.LastUsedSkinIsTeam1 ? 1 : 0;
            // Stored as 1 or 0. LoadLastUsedSkinTeam treats a missing key as 1, so team 1 is the
            // default.
            PlayerPrefs.SetInt("lskinT", value);
        }
        private static string ArrayToString(Vector2Int[] array, StringBuilder builder)
        {
            for (int i = 0; i < array.Length; i++)
            {
                Vector2Int skinPart = array[i];
                builder.Append(skinPart.x);
                builder.Append(partIndexSplitter);
                builder.Append(skinPart.y);
                builder.Append(skinDataSplitter);
            }
            // Every pair ends with ';', including the last one, which the parser needs in order to
            // add it.
            return builder.ToString();
        }


        public static bool LoadLastUsedSkinTeam()
        {
            int value = PlayerPrefs.GetInt("lskinT", 1);
            return value == 1;
        }

        public static Vector2Int[] LoadSkinData(bool isTeam1, SkinPartGroup allSkins)
        {
            // "empty" is the fallback when the key is missing; in that case the group's default
            // skin is returned.
            string skinData = PlayerPrefs.GetString(isTeam1 ? "t1skin" : "t2skin", "empty");
            if (skinData == "empty")
            {
                return allSkins.GetDefaultSkin();
            }


            StringBuilder builder = new StringBuilder(16);

            int chunksStartSize = 16;
            List<Vector2Int> skinParts = new List<Vector2Int>(chunksStartSize);
            Vector2Int skinPart = default(Vector2Int);
            // Digits collect in the builder, ',' closes x and ';' closes y and adds the pair. For
            // example, "-1,7;0,5;" gives (-1,7) and (0,5). Text after the last ';' is dropped, and
            // non-numeric text makes int.Parse throw.
            foreach(char symb in skinData)
            {
                if (symb == partIndexSplitter)
                {
                    skinPart.x = int.Parse(builder.ToString());
                    builder.Clear();
                }
                else if (symb == skinDataSplitter)
                {
                    skinPart.y = int.Parse(builder.ToString());
                    builder.Clear();
                    skinParts.Add(skinPart);
                }
                else
                {
                    builder.Append(symb);
                }
            }

            return skinParts.ToArray();
        }


        private void AdjustCameraSize()
        {
            Camera camera = Camera.main;


            // 16:9 expressed as width over height.
            float equalPercent = 1.7777778f;
            float currentPercent = camera.aspect;

            // Screens at least as wide as 16:9 keep the camera's current size.
            if (currentPercent > equalPercent)
            {
                return;
            }


            // Maps 16:9 to 0 and 1:1 to 1, clamped. For example, a 4:3 aspect of about 1.333 gives
            // about 0.571 and a size of about 1.223.
            float currentSizePercent = Mathf.InverseLerp(equalPercent, 1f, currentPercent);
            float size = Mathf.Lerp(1.125721f, 1.295699f, currentSizePercent);


            camera.orthographicSize = size;
        }
    }
}

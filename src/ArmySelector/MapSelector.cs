/*
 * Cycles through a fixed list of map assets, shows the selected map's preview, name and
 * description in the UI, and reports its scene name through SceneNameChanged. Initialize must run
 * first, either from Start or from a caller. It copies each asset's info into an array once and
 * then shows entry 0. Next and previous wrap around the list and always raise the event, while
 * selecting by scene name updates the display without raising it. Every selection goes through
 * SetMapByIndex, which also records the current index.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ArmySelector
{
    public class MapSelector : MonoBehaviour
    {
        /// <summary>
        /// When set, Start initializes and raises SceneNameChanged for the first map; otherwise a
        /// caller must call Initialize before any selection method.
        /// </summary>
        [SerializeField] private bool initializeOnStart;
        
        [Space]
        [SerializeField] private Image preview;
        /// <summary>
        /// Every label in this array receives the same map name.
        /// </summary>
        [SerializeField] private Text[] mapNames;
        [SerializeField] private Text mapDescription;
        /// <summary>
        /// SetInteractive switches all of these buttons together.
        /// </summary>
        [SerializeField] private Button[] interactableButtons;

        [Space]
        [SerializeField] private Sprite defaultIconPreview;
        
        [Space]
        [SerializeField] private MapInfoSO[] allMaps;
        
        
        /// <summary>
        /// Filled once by Initialize in the same order as allMaps, so indices in both arrays refer
        /// to the same map.
        /// </summary>
        private MapInfo[] aviableMaps;

        private bool initialized;
        private int currentIndex;


        public event Action<string> SceneNameChanged;


        private void Start()
        {
            if (initializeOnStart)
            {
                Initialize(true);
            }
        }

        private void OnDestroy()
        {
            SceneNameChanged = null;
        }


        public void Initialize(bool invokeEvent)
        {
            // Repeat calls return here, so the array is built and map 0 is shown only once.
            if (initialized) return;
            initialized = true;

            aviableMaps = new MapInfo[allMaps.Length];
            for(int i = 0; i < aviableMaps.Length; i++)
            {
                aviableMaps[i] = allMaps[i].Info;
            }

            // Showing index 0 needs at least one entry in allMaps.
            SetMapByIndex(0, invokeEvent);
        }


        public void SelectNextMap()
        {
            // Wraps forward: with 3 maps, index 2 becomes 3 and is reset to 0.
            currentIndex++;
            if (currentIndex >= aviableMaps.Length)
            {
                currentIndex = 0;
            }

            SetMapByIndex(currentIndex, true);
        }

        public void SelectPreviousMap()
        {
            // Wraps backward: with 3 maps, index 0 becomes -1 and is set to 2.
            currentIndex--;
            if (currentIndex < 0)
            {
                currentIndex = aviableMaps.Length - 1;
            }

            SetMapByIndex(currentIndex, true);
        }


        public void SetMapBySceneName(string sceneName)
        {
            // Calls made before Initialize, and null or empty names, are ignored.
            if (!initialized || string.IsNullOrEmpty(sceneName)) return;

            int matchingMapIndex = -1;
            // If two maps share a scene name, the first one wins.
            for (int i = 0; i < aviableMaps.Length; i++)
            {
                if (aviableMaps[i].SceneName == sceneName)
                {
                    matchingMapIndex = i;
                    break;
                }
            }

            if (matchingMapIndex < 0)
            {
                Debug.LogError("Cant Find Map With Name: " + sceneName, this);
                return;
            }

            // Passes false, so SceneNameChanged is not raised for a name the caller already knows.
            SetMapByIndex(matchingMapIndex, false);
        }


        public void SetInteractive(bool value)
        {
            foreach(Button button in interactableButtons)
            {
                button.interactable = value;
            }
        }


        private void SetMapByIndex(int index, bool invokeEvent)
        {
            // The index must lie inside aviableMaps; every caller keeps it in range.
            MapInfo info = aviableMaps[index];


            Sprite mapPreview = info.PreviewSprite;
            if (mapPreview == null)
            {
                mapPreview = defaultIconPreview;
            }
            preview.sprite = mapPreview;


            string name = info.Name;
            foreach(Text mapName in mapNames)
            {
                mapName.text = name;
            }


            mapDescription.text = info.Description;


            // Storing the index here lets next and previous step from whichever map is shown,
            // including one chosen by scene name.
            currentIndex = index;
            if (invokeEvent)
            {
                SceneNameChanged?.Invoke(info.SceneName);
            }
        }
    }
}

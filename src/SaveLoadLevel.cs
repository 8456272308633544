using UnityEngine;

/// <summary>
/// Level-editor save slots: the name and save date of each slot, read from PlayerPrefs. Slots
/// 0 to 2 are the player's; slot 3 only loads. An empty date is an empty slot.
/// </summary>
public class SaveLoadLevel : MonoBehaviour
{
    public static SaveLoadLevel instance;

    private const int slotsCount = 4;

    public LevelSlot[] levelData;

    [System.Serializable]
    public class LevelSlot
    {
        public string Name;
        public string Date;
    }

    private void Awake()
    {
        instance = this;

        levelData = new LevelSlot[slotsCount];
        for (int i = 0; i < slotsCount; i++)
        {
            levelData[i] = new LevelSlot
            {
                Name = PlayerPrefs.GetString("LELevelName" + i, ""),
                Date = PlayerPrefs.GetString("LELevelDate" + i, ""),
            };
        }
    }
}

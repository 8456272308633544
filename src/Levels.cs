/*
 * On Start, takes its children as the map's level nodes and hides them. It then reveals levels
 * from 0 up to the first one not yet completed, based on progress read from ChangeLevel. Each
 * revealed level gets a number label and a line from the previous level. The newest reachable
 * level also gets the current-level sprite and a new-level marker. The static LevelInfo fields
 * name special levels, and UpdateLevelsIndex is an inspector button that rewrites each child's
 * LoadLevel indices.
 */
using UnityEngine;

public class Levels : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the last Levels to wake is the one referenced.
    /// </summary>
    public static Levels instance;

    [SerializeField] private GameObject newLevel = null;
    [SerializeField] private Sprite currentLevel = null;
    [SerializeField] private Sprite completedLevel = null;

    [Space]
    [SerializeField] private LevelNumber levelNumbers = new LevelNumber();

    [Space]
    [SerializeField] private LineBetweenObjectsCreator linesBetweenLevelsCreator = new LineBetweenObjectsCreator();

    [Space]
    [SerializeField] private GameObject[] levels = null;

    public static readonly MainMenu.LevelInfo BetaLevelEditor = new MainMenu.LevelInfo(MainMenu.LevelType.Other, "betaLevelEditor");
    public static readonly MainMenu.LevelInfo BetaUserLevel = new MainMenu.LevelInfo(MainMenu.LevelType.Level, "betaUserLevel");

    public static readonly MainMenu.LevelInfo Intro =            new MainMenu.LevelInfo(MainMenu.LevelType.Story,    "Intro",            0);
    public static readonly MainMenu.LevelInfo Training1 =        new MainMenu.LevelInfo(MainMenu.LevelType.Training, "Training 1",       1, null, new int[] { 2 });
    public static readonly MainMenu.LevelInfo MultiplayerTent =  new MainMenu.LevelInfo(MainMenu.LevelType.Other,    "MultiplayerTent");
    public static readonly MainMenu.LevelInfo SkinSelector =     new MainMenu.LevelInfo(MainMenu.LevelType.Other,    "SkinSelector");

    private int aviableLevel;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        int length = transform.childCount;
        // Replaces the serialized array with the children found at runtime.
        levels = new GameObject[length];
        for (int i = 0; i < length; i++)
        {
            // Every child is recorded; children that are active at start are hidden first.
            levels[i] = transform.GetChild(i).gameObject;
            if (transform.GetChild(i).gameObject.activeInHierarchy)
            {
                GameObject level = transform.GetChild(i).gameObject;
                level.SetActive(false);
            }
        }

        int lastCompletedLevel = ChangeLevel.instance.GetLastCompletedLevelIndex;

        // With 10 levels, last completed 4 gives 5, and last completed 9 or higher gives 9.
        aviableLevel = lastCompletedLevel >= levels.Length - 1 ? levels.Length - 1 : lastCompletedLevel + 1;

        // Catches a negative index, for example a last completed value of -5, which gives -4
        // above.
        if (aviableLevel < 0)
            aviableLevel = 0;

        for (int i = 0; i <= aviableLevel; i++)
        {
            GameObject level = levels[i];
            levelNumbers.CreateLevelNumber(i, level.transform);

            level.SetActive(true);
            // Shows child 0 on every revealed level. The current level hides it again below.
            level.transform.GetChild(0).gameObject.SetActive(true);

            if (i > 0)
            {
                Vector2 previousLevelPosition = levels[i - 1].transform.position;

                linesBetweenLevelsCreator.CreateLineBetween(previousLevelPosition, level.transform.position);
            }
        }

        // True when the reachable level is not yet completed, or is level 0. With every level
        // completed, aviableLevel is clamped to the last index, so neither test holds and no
        // marker is placed.
        if (aviableLevel - 1 == lastCompletedLevel || aviableLevel == 0)
        {
            GameObject level = levels[aviableLevel];
            level.SetActive(true);
            level.transform.GetChild(0).gameObject.SetActive(false);

            var levelSpriteRenderer = level.GetComponent<SpriteRenderer>();
            levelSpriteRenderer.sprite = currentLevel;

            Instantiate(newLevel, level.transform.position, Quaternion.identity, transform);

        }
    }

    /// <summary>
    /// Index chosen in Start, so this is meaningful only after Start has run.
    /// </summary>
    public GameObject GetCurrentLevel() => levels[aviableLevel];

    [NaughtyAttributes.Button("Update Level Indexes")]
    public void UpdateLevelsIndex()
    {
        int length = transform.childCount;

        for (int i = 0; i < length; i++)
        {
            var component = transform.GetChild(i).GetComponent<MainMenu.LoadLevel>();
            component.LevelIndex = i;
            // Each level unlocks the next index, including the last one, whose next index lies
            // beyond the children.
            component.OpenLevels = new int[] { i + 1 };
        }
    }
}

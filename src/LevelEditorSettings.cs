using UnityEngine;

/// <summary>
/// Settings of a level made in the level editor, carried into the scene that plays it. It outlives
/// scene loads; whatever leaves for the main menu destroys it.
/// </summary>
public class LevelEditorSettings : MonoBehaviour
{
    public static LevelEditorSettings instance;

    /// <summary>
    /// Index into LevelSettings' camera end positions, used in place of the level's own size.
    /// </summary>
    [SerializeField] private int levelSize;

    public int LevelSize { get { return levelSize; } }

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }
}

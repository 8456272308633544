using System.Collections;
using System.Collections.Generic;
using MainMenu;
using Perks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Persistent root of the game, held by the first scene (StartLogo). It switches scenes behind a
/// fade, keeps the campaign progress in PlayerPrefs and carries the level's perks into the level.
/// </summary>
public class ChangeLevel : MonoBehaviour
{
    public enum MainMenuStartPoint { NearMapTent, Map, RandomInBase }

    /// <summary>
    /// PlayerPrefs key of the last completed level index. OpenAllGame writes 100 here, which opens
    /// every level on the map.
    /// </summary>
    public const string DemoSavePlayerPrefs = "DemoSave";

    public static ChangeLevel instance;

    /// <summary>
    /// Where the main menu camera starts; CameraMoveMap reads it after the menu scene loads.
    /// </summary>
    public static MainMenuStartPoint StartPoint = MainMenuStartPoint.RandomInBase;

    const string MainMenuScene = "MainMenu";
    const string StartLogoScene = "StartLogo";

    /// <summary>
    /// Full-screen black image; its alpha is the fade.
    /// </summary>
    [SerializeField] private Image fadeImage;

    /// <summary>
    /// The dialog panel starts inactive, so it gets no Awake of its own.
    /// </summary>
    [SerializeField] private DialogSystem dialogSystem;

    /// <summary>
    /// Level index that LevelFinished saves; -1 saves nothing.
    /// </summary>
    int levelToSave = -1;

    /// <summary>
    /// True from a load request until the new scene is in; other load requests are ignored then.
    /// </summary>
    bool loading;

    Coroutine fade;

    LevelInfo currentLevel;

    List<PerkScriptable> team1Perks = new List<PerkScriptable>();
    List<PerkScriptable> team2Perks = new List<PerkScriptable>();

    /// <summary>
    /// -1 before any level is completed, so the map opens the first level.
    /// </summary>
    public int GetLastCompletedLevelIndex { get { return PlayerPrefs.GetInt(DemoSavePlayerPrefs, -1); } }

    /// <summary>
    /// Keeps one instance for the whole game; a later copy destroys its whole GameObject.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            SceneManager.sceneLoaded += OnSceneLoaded;
            dialogSystem.Initialize();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        // The logo scene only leads to the main menu, with the general somewhere in the camp.
        if (GetLevelName() == StartLogoScene)
            LoadMainMenu(MainMenuStartPoint.RandomInBase, 1);
    }

    /// <summary>
    /// AudioManager in turn resets the dialog and question systems for the new scene.
    /// </summary>
    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        AudioManager.instance.LevelLoaded();
    }

    public string GetLevelName()
    {
        return SceneManager.GetActiveScene().name;
    }

    public void LoadMainMenu(MainMenuStartPoint startPoint, float fadeTime)
    {
        if (loading)
            return;

        StartPoint = startPoint;
        StartCoroutine(Load(MainMenuScene, fadeTime));
    }

    public void LoadLevel(LevelInfo levelInfo, float fadeTime)
    {
        if (loading)
            return;

        currentLevel = levelInfo;
        StartCoroutine(Load(levelInfo.LevelName, fadeTime));
    }

    /// <summary>
    /// Loads the level chained after the current one, to be recorded as completed in its turn, or
    /// the map when there is none.
    /// </summary>
    public void LoadNextLevel()
    {
        if (loading)
            return;

        LevelInfo nextLevel = currentLevel == null ? null : currentLevel.LoadLevelOnEnd;
        if (nextLevel == null)
        {
            LoadMainMenu(MainMenuStartPoint.Map, 1);
            return;
        }

        SaveNextLevelOnFinish(nextLevel.LevelIndex);
        LoadLevel(nextLevel, 1);
    }

    /// <summary>
    /// The lists are kept as given; the level's LevelSettings takes them in its Start.
    /// </summary>
    public void AddLevelPerks(List<PerkScriptable> team1LevelPerks, List<PerkScriptable> team2LevelPerks)
    {
        team1Perks = team1LevelPerks;
        team2Perks = team2LevelPerks;
    }

    public List<PerkScriptable> GetTeamPerks(bool team1)
    {
        return team1 ? team1Perks : team2Perks;
    }

    /// <summary>
    /// Reloads the current scene. A restart from the pause menu comes with time stopped and audio
    /// paused, and neither survives into the restarted level.
    /// </summary>
    public void ResetLevel()
    {
        if (loading)
            return;

        Time.timeScale = 1;
        AudioListener.pause = false;
        StartCoroutine(Load(GetLevelName(), 1));
    }

    /// <summary>
    /// The level to record as completed when LevelFinished is called.
    /// </summary>
    public void SaveNextLevelOnFinish(int levelIndex)
    {
        levelToSave = levelIndex;
    }

    /// <summary>
    /// Saves the level given to SaveNextLevelOnFinish as completed. Progress never goes back:
    /// replaying an earlier level keeps the later levels open.
    /// </summary>
    public void LevelFinished()
    {
        if (levelToSave > GetLastCompletedLevelIndex)
            PlayerPrefs.SetInt(DemoSavePlayerPrefs, levelToSave);
    }

    /// <summary>
    /// Fades to black over fadeInTime, stays black for fadedTime and clears over fadeOutTime, in real
    /// time, so a paused game fades too. A new fade replaces one that is running.
    /// </summary>
    public void FadeInOut(float fadeInTime, float fadeOutTime, float fadedTime)
    {
        if (fade != null)
            StopCoroutine(fade);

        fade = StartCoroutine(Fade(fadeInTime, fadeOutTime, fadedTime));
    }

    IEnumerator Fade(float fadeInTime, float fadeOutTime, float fadedTime)
    {
        yield return FadeTo(1f, fadeInTime);
        yield return new WaitForSecondsRealtime(fadedTime);
        yield return FadeTo(0f, fadeOutTime);
        fade = null;
    }

    IEnumerator FadeTo(float alpha, float time)
    {
        Color color = fadeImage.color;
        float startAlpha = color.a;
        float t = 0;
        while (t < 1)
        {
            yield return null;
            t += Time.unscaledDeltaTime / time;
            color.a = Mathf.Lerp(startAlpha, alpha, t);
            fadeImage.color = color;
        }
    }

    /// <summary>
    /// The scene is switched once the screen is black, fadeTime seconds after the request.
    /// </summary>
    IEnumerator Load(string sceneName, float fadeTime)
    {
        loading = true;
        FadeInOut(fadeTime, fadeTime, 0.1f);
        yield return new WaitForSecondsRealtime(fadeTime);

        SceneManager.LoadScene(sceneName);
        // The stand-in, like Unity, switches the scene at the start of the next frame.
        yield return null;
        loading = false;
    }
}

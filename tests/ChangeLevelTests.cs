/*
 * StartWorld.Boot sets the build scenes, adds each loaded scene's name to loaded, and boots
 * through Program.Boot, which returns the ChangeLevel root. The ChangeLevelTests check the first
 * fade into MainMenu, the rules for saving progress under DemoSavePlayerPrefs, and that a second
 * load request is ignored while one is pending. Frames steps time, and the asserts read what has
 * loaded so far.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The persistent root as the StartLogo scene holds it (the host's boot object), and the scenes loaded.</summary>
public abstract class StartWorld : World
{
    protected readonly List<string> loaded = new List<string>();

    protected ChangeLevel Boot(params string[] scenes)
    {
        // Without arguments the build holds StartLogo, MainMenu and Intro.
        SceneManager.SetBuildScenes(scenes.Length > 0 ? scenes : new[] { "StartLogo", "MainMenu", "Intro" });
        SceneManager.sceneLoaded += (scene, mode) => loaded.Add(scene.name);
        return Program.Boot();
    }

    /// <summary>An active object under parent (null: the scene root).</summary>
    protected static GameObject Active(string name, Transform parent, params System.Type[] components)
    {
        GameObject go = Make(name, components);
        go.transform.SetParent(parent);
        // The object is parented before it is activated, so it wakes under its parent.
        go.SetActive(true);
        return go;
    }
}

// The start: the boot object of the first scene, ChangeLevel's scene switches and saved progress.
public class ChangeLevelTests : StartWorld
{
    [Fact]
    public void BootObjectLoadsTheMainMenuBehindAFadeAndOutlivesTheLoad()
    {
        ChangeLevel changeLevel = Boot();
        Image fade = changeLevel.GetComponentInChildren<Image>();

        Frames(58);
        Assert.Empty(loaded);
        // After 58 frames nothing has loaded yet and the fade is still close to opaque.
        Assert.True(fade.color.a > 0.9f);

        Frames(5);
        // By frame 63 MainMenu has loaded.
        Assert.Equal(new[] { "MainMenu" }, loaded);
        Assert.Equal("MainMenu", changeLevel.GetLevelName());
        Assert.Equal(ChangeLevel.MainMenuStartPoint.RandomInBase, ChangeLevel.StartPoint);
        Assert.Same(changeLevel, ChangeLevel.instance);

        Frames(75);
        // After 75 more frames the fade is fully clear.
        Assert.Equal(0f, fade.color.a);
        Assert.Empty(Errors);
    }

    [Fact]
    public void ProgressIsSavedOnceFinishedAndNeverGoesBack()
    {
        ChangeLevel changeLevel = Boot();
        // -1 means no level is completed.
        Assert.Equal(-1, changeLevel.GetLastCompletedLevelIndex);

        changeLevel.LevelFinished();
        // LevelFinished writes nothing until SaveNextLevelOnFinish has named an index.
        Assert.False(PlayerPrefs.HasKey(ChangeLevel.DemoSavePlayerPrefs));

        changeLevel.SaveNextLevelOnFinish(3);
        Assert.Equal(-1, changeLevel.GetLastCompletedLevelIndex);
        changeLevel.LevelFinished();
        Assert.Equal(3, PlayerPrefs.GetInt(ChangeLevel.DemoSavePlayerPrefs));

        // A lower index than the one saved does not overwrite it.
        changeLevel.SaveNextLevelOnFinish(1);
        changeLevel.LevelFinished();
        Assert.Equal(3, changeLevel.GetLastCompletedLevelIndex);

        // OpenAllGame's unlock.
        PlayerPrefs.SetInt(ChangeLevel.DemoSavePlayerPrefs, 100);
        changeLevel.SaveNextLevelOnFinish(4);
        changeLevel.LevelFinished();
        // A save of 100 stays, because 4 is lower.
        Assert.Equal(100, changeLevel.GetLastCompletedLevelIndex);
    }

    [Fact]
    public void LoadsWhileOneIsUnderWayAreIgnoredAndARestartUnpauses()
    {
        ChangeLevel changeLevel = Boot();
        Frames(64);
        Assert.Equal(new[] { "MainMenu" }, loaded);

        changeLevel.LoadMainMenu(ChangeLevel.MainMenuStartPoint.Map, 1);
        // Both calls after the first come while its load is pending and change nothing; StartPoint
        // keeps Map.
        changeLevel.LoadMainMenu(ChangeLevel.MainMenuStartPoint.NearMapTent, 1);
        changeLevel.ResetLevel();
        Frames(64);
        Assert.Equal(new[] { "MainMenu", "MainMenu" }, loaded);
        Assert.Equal(ChangeLevel.MainMenuStartPoint.Map, ChangeLevel.StartPoint);

        // A restart from the pause menu: time stopped and audio paused.
        Time.timeScale = 0;
        AudioListener.pause = true;
        changeLevel.ResetLevel();
        // ResetLevel restores time and audio at once, before the new scene loads.
        Assert.Equal(1f, Time.timeScale);
        Assert.False(AudioListener.pause);
        Frames(64);
        Assert.Equal(3, loaded.Count);
        Assert.Empty(Errors);
    }
}

using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does Unity's part and no more: the build's scene list, the saved PlayerPrefs, the boot object
/// that the first scene (StartLogo) holds, and the frames. The game's own ChangeLevel then loads
/// the main menu. Prints the game's Debug.Log output and each scene change, and exits after the
/// given number of frames (default 300, five seconds at 60 fps).
/// Usage: dotnet run --project host [frames]
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : 300;

        // The scene names the game's code loads: ChangeLevel's, and the levels in Levels.cs.
        SceneManager.SetBuildScenes("StartLogo", "MainMenu", "Intro", "Training 1", "MultiplayerTent", "SkinSelector", "betaLevelEditor", "betaUserLevel");
        PlayerPrefs.LoadFrom(Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt"));

        Debug.writeToConsole = false;
        Application.logMessageReceived += (condition, stackTrace, type) =>
            Console.WriteLine(type == LogType.Log ? condition : "[" + type + "] " + condition);
        SceneManager.sceneLoaded += (scene, mode) =>
            Console.WriteLine("[frame " + Time.frameCount + "] scene loaded: " + scene.name);

        CreateBootObject();

        for (int i = 0; i < frames; i++)
            Engine.Tick(1f / 60f);

        PlayerPrefs.Save();
        Console.WriteLine("[frame " + Time.frameCount + "] exit in scene " + SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// The persistent root: ChangeLevel with its fade image. Built inactive and woken once its
    /// fields are set, as a loaded scene is.
    /// </summary>
    static void CreateBootObject()
    {
        GameObject boot = new GameObject("Boot");
        boot.SetActive(false);

        GameObject fade = new GameObject("Fade");
        fade.transform.SetParent(boot.transform);
        Image fadeImage = fade.AddComponent<Image>();
        fadeImage.color = new Color(0, 0, 0, 0);

        ChangeLevel changeLevel = boot.AddComponent<ChangeLevel>();
        Set(changeLevel, "fadeImage", fadeImage);

        boot.SetActive(true);
    }

    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}

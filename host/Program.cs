using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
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
            Console.WriteLine(type == LogType.Log ? condition : "[" + type + "] " + condition + "\n" + stackTrace);
        SceneManager.sceneLoaded += (scene, mode) =>
            Console.WriteLine("[frame " + Time.frameCount + "] scene loaded: " + scene.name);

        Boot();

        for (int i = 0; i < frames; i++)
            Engine.Tick(1f / 60f);

        PlayerPrefs.Save();
        Console.WriteLine("[frame " + Time.frameCount + "] exit in scene " + SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// The persistent root: ChangeLevel with its fade image, and beside it the audio (AudioManager
    /// with its mixers, clips and sources, DynamicSoundUpdater) and the dialog, question and
    /// objective panels. Built inactive and woken once its fields are set, as a loaded scene is.
    /// </summary>
    public static ChangeLevel Boot()
    {
        GameObject boot = Child(null, "Boot");
        ChangeLevel changeLevel = boot.AddComponent<ChangeLevel>();
        Image fade = Child(boot, "Fade", typeof(Image)).GetComponent<Image>();
        fade.color = new Color(0, 0, 0, 0);
        Set(changeLevel, "fadeImage", fade);

        AudioManager audio = Child(boot, "Audio", typeof(AudioSource), typeof(AudioManager)).GetComponent<AudioManager>();
        AudioManagerSO clips = Clips(ScriptableObject.CreateInstance<AudioManagerSO>());
        audio.GetComponent<AudioSource>().clip = clips.MusicBackground[0];
        Set(audio, "manager", clips);
        Set(audio, "voice", Clips(ScriptableObject.CreateInstance<VoiceManagerSO>()));
        Set(audio, "soundsMixer", Activator.CreateInstance(typeof(AudioMixer), true));
        Set(audio, "musicsMixer", Activator.CreateInstance(typeof(AudioMixer), true));
        Set(audio, "objectForAudioSources", Child(boot, "Audio Sources"));
        Child(boot, "Dynamic Sounds", typeof(DynamicSoundUpdater));

        DialogSystem dialog = Child(boot, "Dialog", typeof(RectTransform), typeof(DialogSystem)).GetComponent<DialogSystem>();
        Set(changeLevel, "dialogSystem", dialog);
        Set(dialog, "skipButton", Child(dialog.gameObject, "Skip", typeof(Button)));
        foreach (string text in new[] { "mainText", "speaker" })
            Set(dialog, text, Child(dialog.gameObject, text, typeof(Text)).GetComponent<Text>());
        GameObject head = Child(dialog.gameObject, "Head", typeof(RectTransform), typeof(Image));
        Set(dialog, "head", head.GetComponent<Image>());
        Set(dialog, "headRect", head.GetComponent<RectTransform>());

        QuestionSystem question = Child(boot, "Question", typeof(RectTransform), typeof(QuestionSystem)).GetComponent<QuestionSystem>();
        Set(question, "questionText", Child(question.gameObject, "Text", typeof(Text)).GetComponent<Text>());
        Set(question, "backgroundRect", question.GetComponent<RectTransform>());
        GameObject[] answers = new GameObject[3];
        for (int i = 0; i < answers.Length; i++)
        {
            answers[i] = Child(question.gameObject, "Answer " + i, typeof(Image), typeof(Button));
            Child(answers[i], "Text", typeof(Text));
        }
        Set(question, "answers", answers);

        Objective objective = Child(boot, "Objective", typeof(RectTransform), typeof(Objective)).GetComponent<Objective>();
        Set(objective, "text", Child(objective.gameObject, "Text", typeof(Text)).GetComponent<Text>());
        Set(objective, "moveCurve", AnimationCurve.EaseInOut(0, 0, 1, 1));

        boot.SetActive(true);
        return changeLevel;
    }

    /// <summary>Children are active; the root stays inactive until Boot wakes it.</summary>
    static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        go.transform.SetParent(parent?.transform);
        foreach (Type type in components)
            go.AddComponent(type);
        go.SetActive(parent != null);
        return go;
    }

    /// <summary>The game's sound assets as silent one-second clips, one per clip field (two per list).</summary>
    static T Clips<T>(T asset)
    {
        foreach (FieldInfo f in typeof(T).GetFields())
            if (f.FieldType == typeof(AudioClip))
                f.SetValue(asset, AudioClip.Create(f.Name, 44100, 1, 44100, false));
            else if (f.FieldType == typeof(AudioClip[]))
                f.SetValue(asset, new[] { AudioClip.Create(f.Name + " 1", 44100, 1, 44100, false), AudioClip.Create(f.Name + " 2", 44100, 1, 44100, false) });
        return asset;
    }

    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}

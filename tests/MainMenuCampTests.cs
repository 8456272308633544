/*
 * Builds a main-menu camp by hand and drives it with simulated touches. The camp has an audio
 * manager, a dialog system, the general, a camera, a tent with its interior and exit button, and a
 * secret OpenAllGame object. Each Tap turns a world point into screen coordinates. It sends a
 * Began touch, then an Ended touch one frame later, then clears touches. The test checks four
 * things in order: the general walks to a ground tap; he enters the tent and the camera moves to
 * the interior point; the exit button returns him to the exit point; only the fifth secret tap
 * sets DevMode to 1 and shows the sign.
 */
using MainMenu;
using UnityEngine;
using Xunit;

/// <summary>taps in the main-menu camp walk the general, take him into a tent and out again; the fifth tap on OpenAllGame sets DevMode.</summary>
public class MainMenuCampTests : World
{
    /// <summary>
    /// Converts tap points from world to screen space. It is assigned in the test before the first
    /// Tap, so Tap must not run earlier.
    /// </summary>
    Camera camera;

    /// <summary>
    /// Creates an object with the given components through Make and places it at a 2D position.
    /// </summary>
    static GameObject At(string name, Vector2 position, params System.Type[] components)
    {
        GameObject go = Make(name, components);
        go.transform.position = position;
        return go;
    }

    /// <summary>
    /// A full tap takes two frames, press then release, so every Tap advances the scene by two
    /// frames.
    /// </summary>
    void Tap(Vector2 world)
    {
        Vector2 screen = camera.WorldToScreenPoint(world);
        Input.SetTouches(new Touch { position = screen, phase = TouchPhase.Began });
        Frames(1);
        Input.SetTouches(new Touch { position = screen, phase = TouchPhase.Ended });
        Frames(1);
        // With no arguments this clears the touch list, so later frames see no finger down.
        Input.SetTouches();
    }

    [Fact]
    public void TapsWalkTheGeneralIntoATentAndOutAndTheFifthSecretTapSetsDevMode()
    {
        GameObject audio = Make("Audio", typeof(AudioSource), typeof(AudioManager));
        AudioManager audioManager = audio.GetComponent<AudioManager>();
        audioManager.enabled = false; // only Awake's setup: Start wants the battle's dynamic sounds
        AudioManagerSO sounds = ScriptableObject.CreateInstance<AudioManagerSO>();
        sounds.uiMenuClick = AudioClip.Create("click", 100, 1, 44100, false);
        Set(audioManager, "manager", sounds);
        Set(audioManager, "objectForAudioSources", new GameObject("Sources"));
        // AudioMixer has no public constructor, so an instance is made through Activator with
        // nonPublic set to true.
        Set(audioManager, "soundsMixer", System.Activator.CreateInstance(typeof(UnityEngine.Audio.AudioMixer), true));
        Set(audioManager, "musicsMixer", System.Activator.CreateInstance(typeof(UnityEngine.Audio.AudioMixer), true));
        GameObject dialog = Make("Dialog", typeof(DialogSystem));
        dialog.GetComponent<DialogSystem>().Initialize();

        GameObject general = At("General", new Vector2(0, -2), typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(General));
        General g = general.GetComponent<General>();
        g.showDirt = false;
        Set(g, "speed", 4f);
        // Each hand field gets its own child object with a SpriteRenderer and an Animator. The
        // child is assigned into the General field of the same name.
        foreach (string hand in new[] { "itemIn1Hand", "itemIn2Hand" })
        {
            GameObject item = Make(hand, typeof(SpriteRenderer), typeof(Animator));
            item.transform.SetParent(general.transform);
            Set(g, hand, item);
        }

        GameObject cam = At("Camera", new Vector2(0, -2), typeof(Camera), typeof(CameraMoveMenu));
        cam.tag = "MainCamera";
        camera = cam.GetComponent<Camera>();
        camera.orthographicSize = 2.5f;
        Make("StartField").transform.SetParent(cam.transform);
        Set(cam.GetComponent<CameraMoveMenu>(), "minBounds", new Vector2(-20, -5));
        Set(cam.GetComponent<CameraMoveMenu>(), "maxBounds", new Vector2(20, 5));

        // The tent: its click zone, points and interior with the exit button.
        GameObject tent = At("Tent", new Vector2(6, 0), typeof(BoxCollider2D), typeof(Tent));
        // The tent, the exit button and the secret object all sit on the ClickZone layer.
        tent.layer = LayerMask.NameToLayer("ClickZone");
        tent.GetComponent<BoxCollider2D>().size = new Vector2(2, 2);
        Tent t = tent.GetComponent<Tent>();
        Set(t, "enterPoint", At("Enter", new Vector2(6, -2)).transform);
        Set(t, "insidePoint", At("Inside", new Vector2(6, -1.6f)).transform);
        Set(t, "interiorCameraPoint", At("InteriorCamera", new Vector2(50, 0)).transform);
        Set(t, "exitPoint", At("Exit", new Vector2(5, -2.5f)).transform);
        GameObject interior = At("Interior", new Vector2(50, 0), typeof(LevelEditorTent));
        Set(interior.GetComponent<LevelEditorTent>(), "tent", t);
        GameObject exit = At("ExitButton", new Vector2(51, 1), typeof(BoxCollider2D), typeof(ExitTent));
        exit.layer = tent.layer;
        exit.transform.SetParent(interior.transform);
        exit.SetActive(true);

        GameObject secret = At("Secret", new Vector2(-6, 0), typeof(BoxCollider2D), typeof(OpenAllGame));
        secret.layer = tent.layer;
        GameObject secretSign = Make("Sign");
        secretSign.transform.SetParent(secret.transform);

        foreach (GameObject go in new[] { audio, general, cam, tent, interior, secret })
            go.SetActive(true);
        // Lets the activated objects run through 70 frames before the first touch.
        Frames(70);

        // A tap on the ground walks him there.
        Tap(new Vector2(2, -2.5f));
        Assert.True(new Vector2(2, -2.5f) == g.TargetToMove);
        // The general starts at (0, -2), about 2.06 units from the target, and walks at speed 4.
        // Sixty frames are given for him to arrive exactly.
        Frames(60);
        Assert.True(new Vector2(2, -2.5f) == (Vector2)general.transform.position);

        // A tap on the tent walks him to its entry, in, and the interior opens.
        Tap(tent.transform.position);
        // The walk to the entry point at (6, -2) is about 4 units from (2, -2.5). The step inside
        // comes after that, so more frames are allowed.
        Frames(200);
        Assert.True(Get<bool>(interior.GetComponent<LevelEditorTent>(), "entered"));
        Assert.True(new Vector2(50, 0) == (Vector2)cam.transform.position);

        // The exit button puts him back in the camp.
        Tap(exit.transform.position);
        // Only Tap's own two frames have passed, yet he already stands on exitPoint (5, -2.5).
        Assert.True(new Vector2(5, -2.5f) == (Vector2)general.transform.position);
        Assert.False(Get<bool>(interior.GetComponent<LevelEditorTent>(), "entered"));

        // Four taps are not enough, so DevMode must still read 0.
        for (int i = 0; i < 4; i++)
            Tap(secret.transform.position);
        Assert.Equal(0, PlayerPrefs.GetInt("DevMode", 0));
        Tap(secret.transform.position);
        Assert.Equal(1, PlayerPrefs.GetInt("DevMode", 0));
        Assert.True(secretSign.activeSelf);
        Assert.Empty(Errors);
    }
}

/*
 * Each test registers content for "Battle 2" in Engine.SceneContent, boots a list of scenes and
 * advances frames before reading private fields by name. The first test checks several things in
 * turn: stored volume prefs reach the mixers, the menu and a city level pick their ambience and
 * music, and the team start voices are placed and panned. It also checks that charge voices and a
 * 2D effect fill the sound pool in order, and that no effect plays once the game has ended. The
 * second test plays a won field level to its end: casualty hill, winner text, camera descent, mass
 * grave cemetery, dead count, then loading and recording the next level.
 */
using MainMenu;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

// The audio of the boot object per scene, and a won level's end (winner screen, casualty hill,
// cemetery, next level), on levels holding only what these read.
public class LevelAudioAndEndTests : StartWorld
{
    /// <summary>
    /// Replaces the LevelSettings singleton with a fresh object. Team1Win is always true, so any
    /// end sequence run on this level is a win.
    /// </summary>
    static LevelSettings Level(LevelSettings.LevelType type, float cameraEndPose)
    {
        LevelSettings.instance = Make("Level Settings", typeof(LevelSettings)).GetComponent<LevelSettings>();
        LevelSettings.instance.levelType = type;
        LevelSettings.instance.CameraEndPose = cameraEndPose;
        LevelSettings.instance.Team1Win = true;
        return LevelSettings.instance;
    }

    [Fact]
    public void VolumesFromSettingsAmbienceAndMusicPerSceneVoicesPlacedAndPanned()
    {
        // These prefs must be set before Boot, because the mixers are expected to hold exactly
        // these values afterwards.
        PlayerPrefs.SetFloat("music", -5f);
        PlayerPrefs.SetFloat("sound", -3f);
        // This runs when "Battle 2" loads. It gives a city level and a camera tagged MainCamera.
        Engine.SceneContent["Battle 2"] = () =>
        {
            Level(LevelSettings.LevelType.City, 100);
            Active("Main Camera", null, typeof(Camera)).tag = "MainCamera";
        };
        ChangeLevel changeLevel = Boot("StartLogo", "MainMenu", "Battle 2");
        AudioManager audio = AudioManager.instance;
        // GetFloat returns false if the mixer has no exposed "volume" parameter, so the &&
        // requires that the parameter exists and holds the stored value.
        Assert.True(Get<AudioMixer>(audio, "musicsMixer").GetFloat("volume", out float music) && music == -5f);
        Assert.True(Get<AudioMixer>(audio, "soundsMixer").GetFloat("volume", out float sound) && sound == -3f);

        // The menu: field ambience, and on the first launch the music source's own clip.
        Frames(66);
        AudioSource background = Get<AudioSource>(audio, "background");
        AudioSource musicSource = Get<AudioSource>(audio, "musicSource");
        Assert.Equal("backgroundField", background.clip.name);
        Assert.True(background.isPlaying && musicSource.isPlaying);
        Assert.Equal("MusicBackground 1", musicSource.clip.name);
        // The launch counter is 1 after this single boot, which is the first-launch case that
        // plays the music source's own clip.
        Assert.Equal(1, PlayerPrefs.GetInt("starts"));

        // A city level: its ambience, the same track going on, the team start voices at both ends.
        changeLevel.LoadLevel(new LevelInfo(LevelType.Level, "Battle 2", 2), 1);
        Frames(100);
        Assert.Equal("backgroundCityBattle", background.clip.name);
        Assert.Equal("MusicBackground 1", musicSource.clip.name);
        // Components 1 and 2 on the updater are the two start voices. The first is at full volume
        // and centred; the second is silent and panned to 0.9.
        AudioSource[] voices = DynamicSoundUpdater.Instance.GetComponents<AudioSource>();
        Assert.Equal(new[] { 1f, 0f }, new[] { voices[1].volume, voices[1].panStereo });
        Assert.Equal(new[] { 0f, 0.9f }, new[] { voices[2].volume, voices[2].panStereo });

        // Voices by language and positional effects go to the pool.
        audio.PlayVoiceCharge(VoiceLanguage.Fr);
        audio.PlayVoiceCharge(VoiceLanguage.Ua);
        // Passing -20 as the last argument gives the shot a pan of -0.5, as asserted below.
        AudioSource shot = audio.PlaySound2D(audio.GetRandomShootSound(), 1f, -20f);
        // The pool fills in call order: the French charge in slot 0, the Ukrainian charge in slot
        // 1, the shot in slot 2.
        AudioSource[] pool = Get<AudioSource[]>(audio, "soundsSource");
        Assert.StartsWith("f_Charge", pool[0].clip.name);
        Assert.Equal("u_Charge", pool[1].clip.name);
        Assert.Same(pool[2], shot);
        Assert.Equal(-0.5f, shot.panStereo);

        // Once the game has ended no effect plays.
        LevelSettings.instance.GameEnded = true;
        // With GameEnded set, PlaySound2D hands back no source at all.
        Assert.Null(audio.PlaySound2D(audio.GetRandomShootSound(), 1f, 0f));
        Assert.Empty(Errors);
    }

    [Fact]
    public void WinnerScreenCasualtyHillThenTheChosenCemeteryAndTheNextLevelIsSaved()
    {
        // These locals are filled by the scene lambda when "Battle 2" loads, then read by the
        // assertions after the frames run.
        Text winLose = null;
        Transform camera = null, screenTransform = null;
        Engine.SceneContent["Battle 2"] = () =>
        {
            Level(LevelSettings.LevelType.Field, 60);
            AllSquadsController.instance = Make("Squads", typeof(AllSquadsController)).GetComponent<AllSquadsController>();
            // 300 dead is the count that raises the small hill. It is also the total the cemetery
            // count must stop at.
            AllSquadsController.instance.DeadPeople = 300;
            GameObject cam = Make("Main Camera", typeof(Camera), typeof(Animator), typeof(MoveCamera));
            Active("Start Field", cam.transform);
            // MoveCamera is disabled so the asserted camera positions come only from the end
            // sequence.
            cam.GetComponent<MoveCamera>().enabled = false;
            cam.SetActive(true);
            camera = cam.transform;

            // The environment's end prefabs: the small casualty hill, the end canvas (the cemetery
            // choice), the field cemetery with its mass grave.
            EnviormentManagerSO prefabs = ScriptableObject.CreateInstance<EnviormentManagerSO>();
            prefabs.SmallDeadHill = Make("Small Dead Hill");
            Active("Body", prefabs.SmallDeadHill.transform, typeof(SpriteRenderer));
            BattleScene.Seal(prefabs.SmallDeadHill);
            GameObject canvas = prefabs.EndScreenCanvas = Make("End Canvas", typeof(Animator), typeof(DeadBodiesCemetery));
            Active("Lost", canvas.transform, typeof(Animator)).GetComponent<Animator>().enabled = false;
            Active("Won", canvas.transform, typeof(Animator)).GetComponent<Animator>().enabled = false;
            DeadBodiesCemetery cemetery = canvas.GetComponent<DeadBodiesCemetery>();
            Set(cemetery, "description", Active("Description", canvas.transform, typeof(Text)).GetComponent<Text>());
            Set(cemetery, "descBackground", Make("Description Background"));
            Set(cemetery, "DeadsCountText", Active("Count", canvas.transform, typeof(Text)).GetComponent<Text>());
            Set(cemetery, "peopleDied", new TransformPositionChanger { transform = Active("Died", canvas.transform, typeof(RectTransform)).transform });
            BattleScene.Seal(canvas);
            prefabs.CemeteryHill = Make("Cemetery", typeof(Graves));
            Set(prefabs.CemeteryHill.GetComponent<Graves>(), "MassGrave", BattleScene.Seal(Make("Mass Grave")));
            BattleScene.Seal(prefabs.CemeteryHill);
            EnviormentManager.instance = Make("Enviorment", typeof(EnviormentManager)).GetComponent<EnviormentManager>();
            Set(EnviormentManager.instance, "manager", prefabs);

            GameObject screen = Make("Winner Screen", typeof(LevelWinnerBackground));
            LevelWinnerBackground winner = screen.GetComponent<LevelWinnerBackground>();
            Set(winner, "flagManager", ScriptableObject.CreateInstance<FlagManagerSO>());
            Set(winner, "flag", Active("Flag", screen.transform, typeof(SpriteRenderer), typeof(Animator)).transform);
            Set(winner, "flagpole", Active("Flagpole", screen.transform).transform);
            winLose = Active("Win Lose", screen.transform, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
            Set(winner, "winLoseText", new TransformPositionChanger { transform = winLose.transform });
            Set(winner, "battleTimeText", new TransformPositionChanger { transform = Active("Time", screen.transform, typeof(RectTransform), typeof(Text)).transform });
            // A linear curve makes the camera's descent speed proportional to its progress.
            Set(winner, "cameraSpeedCurve", AnimationCurve.Linear(0, 0, 1, 1));
            screen.SetActive(true);
            screenTransform = screen.transform;
        };
        ChangeLevel changeLevel = Boot("Intro", "Battle 2", "Battle 3");
        changeLevel.SaveNextLevelOnFinish(2);
        // The LevelInfo names "Battle 3", index 3, as the level that follows "Battle 2".
        changeLevel.LoadLevel(new LevelInfo(LevelType.Level, "Battle 2", 2, new LevelInfo(LevelType.Level, "Battle 3", 3), new[] { 3 }), 1);
        Frames(64);

        // 300 dead raise the small hill; the win text, the battle time, then the camera goes down to the buttons.
        Assert.NotNull(screenTransform.Find("Small Dead Hill(Clone)"));
        Frames(400);
        Assert.Equal(LocalizationManager.GetWinLoseText(true), winLose.text);
        // After 400 frames the camera has come down to the buttons at y -0.88, compared to three
        // decimals.
        Assert.Equal(-0.88f, camera.position.y, 3);
        DeadBodiesCemetery end = DeadBodiesCemetery.instance;
        Assert.True(end.transform.GetChild(1).GetComponent<Animator>().enabled);
        Assert.False(end.transform.GetChild(0).GetComponent<Animator>().enabled);

        // Button 0 is the mass grave; going to the graveyard twice makes one trip.
        end.SetGraveType(0);
        Assert.Equal(LocalizationManager.GetDeadBodiesGraveyardDescription(DeadBodiesCemetery.SoldiersGraveType.MassGrave), Get<Text>(end, "description").text);
        // The second call must not start another trip: the graves hold one mass grave clone, and
        // the camera stops once at (80, -44.9, -10).
        end.GoToGraveyard();
        end.GoToGraveyard();
        Frames(100);
        Graves graves = Object.FindObjectOfType<Graves>();
        Assert.Equal("Mass Grave(Clone)", graves.transform.GetChild(0).name);
        Assert.Equal(new Vector3(80, -44.9f, -10), camera.position);

        // A click ends the count at the total; the next loads the next level, recorded as completed.
        Input.PressMouseButton(0);
        Frames(1);
        Input.ReleaseMouseButton(0);
        Frames(40);
        Assert.Equal("300", Get<Text>(end, "DeadsCountText").text);
        // The first click only finishes the count at 300. Completion is still unrecorded, at -1.
        Assert.Equal(-1, changeLevel.GetLastCompletedLevelIndex);
        Input.PressMouseButton(0);
        Frames(1);
        Input.ReleaseMouseButton(0);
        Frames(64);
        // The second click loads the next level and records index 2, the value given to
        // SaveNextLevelOnFinish.
        Assert.Equal(2, changeLevel.GetLastCompletedLevelIndex);
        Assert.Equal("Battle 3", changeLevel.GetLevelName());
        Assert.Empty(Errors);
    }
}

/*
 * Tests the main-menu campaign map and the path from a map tap, through a loaded level, back to
 * the map with progress saved. Map builds a Levels object whose children are level buttons 4 units
 * apart, each with a "Completed" child at index 0. StartWorld.Boot sets the build scenes and
 * records each loaded scene name. Engine.SceneContent supplies the MainMenu objects that are built
 * when that scene loads. The save key DemoSavePlayerPrefs holds the last completed level index,
 * and the tests set it before the map is built, since the map reads it.
 */
using System.Collections.Generic;
using MainMenu;
using Perks;
using UnityEngine;
using Xunit;

// the campaign map in the main menu, and the flow from the map to a level and back through
// ChangeLevel's levels and perks.
public class ChangeLevelLevelsTests : StartWorld
{
    /// <summary>The campaign map: story levels 4 apart, each with its "completed" child, all to "Battle 2".</summary>
    static GameObject[] Map(int count)
    {
        GameObject map = Make("Levels", typeof(Levels));
        // Levels needs a new-level sign and a LevelNumber with ten sprite slots; the slots are
        // left empty.
        Set(map.GetComponent<Levels>(), "newLevel", Make("New Level Sign"));
        Set(Get<LevelNumber>(map.GetComponent<Levels>(), "levelNumbers"), "numbersSprites", new Sprite[10]);
        GameObject[] levels = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            // Each level gets the ClickZone layer and a BoxCollider2D, the setup that the tap in
            // the second test reaches.
            levels[i] = Active("Level " + i, map.transform, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(LoadLevel));
            levels[i].layer = LayerMask.NameToLayer("ClickZone");
            // Levels sit at x 0, 4 and 8; the camera later centres on 4, the position of level 1.
            levels[i].transform.position = new Vector3(i * 4, 0);
            Active("Completed", levels[i].transform);
            Set(levels[i].GetComponent<LoadLevel>(), "levelType", LevelType.Story);
            Set(levels[i].GetComponent<LoadLevel>(), "levelName", "Battle 2");
            Set(levels[i].GetComponent<LoadLevel>(), "levelIndex", i);
        }
        // The map is activated only after every child is set, so it reads a complete setup.
        map.SetActive(true);
        return levels;
    }

    [Fact]
    public void TheMapShowsLevelsUpToTheOneAfterTheLastCompletedAndMarksItOnlyWhileItIsOpen()
    {
        Boot("Intro", "MainMenu");
        // A save of -1 opens only level 0; a save of 0 marks level 0 done, makes 1 current and
        // hides 2; a save of 2 marks all three done.
        foreach ((int saved, string shown) in new[] { (-1, "current - -"), (0, "done current -"), (2, "done done done") })
        {
            PlayerPrefs.SetInt(ChangeLevel.DemoSavePlayerPrefs, saved);
            GameObject[] levels = Map(3);
            Frames(1);
            // A level reads "-" when hidden, "done" when its Completed child is active, and
            // otherwise "current".
            Assert.Equal(shown, string.Join(" ", System.Array.ConvertAll(levels, l => !l.activeSelf ? "-" : l.transform.GetChild(0).gameObject.activeSelf ? "done" : "current")));
            // Destroying the map lets the next round's Map(3) start fresh.
            Object.Destroy(levels[0].transform.parent.gameObject);
        }
        Assert.Empty(Errors);
    }

    [Fact]
    public void MapTentOpensTheMapWithLevelsUpToProgressAndATappedStoryLevelLoads()
    {
        ChangeLevel changeLevel = Boot("Intro", "MainMenu", "Battle 2");
        PlayerPrefs.SetInt(ChangeLevel.DemoSavePlayerPrefs, 0);
        GameObject[] levels = null;
        Camera camera = null;
        MapTent mapTent = null;
        IClickable openMap = null;
        // This delegate builds the menu's camera, close button, perk chooser, map and tent when
        // MainMenu loads.
        Engine.SceneContent["MainMenu"] = () =>
        {
            GameObject cam = Make("Main Camera", typeof(Camera), typeof(CameraMoveMenu), typeof(CameraMoveMap));
            Active("Start Field", cam.transform);
            // The menu camera is switched off, so only CameraMoveMap moves the view.
            cam.GetComponent<CameraMoveMenu>().enabled = false;
            camera = cam.GetComponent<Camera>();
            // Bounds of -20..20 by -10..10 leave the camera free to reach x 4.
            Set(cam.GetComponent<CameraMoveMap>(), "minBounds", new Vector2(-20, -10));
            Set(cam.GetComponent<CameraMoveMap>(), "maxBounds", new Vector2(20, 10));
            Set(cam.GetComponent<CameraMoveMap>(), "arrow", Make("Arrow", typeof(Arrow)).GetComponent<Arrow>());
            GameObject close = Make("Close Map", typeof(CloseMap));
            Set(close.GetComponent<CloseMap>(), "moneyUI", new GameObject("Money"));
            PerkChooser.instance = Make("Perk Chooser", typeof(PerkChooser)).GetComponent<PerkChooser>();

            levels = Map(3);
            GameObject tent = Make("Map Tent", typeof(MapTent));
            mapTent = tent.GetComponent<MapTent>();
            Set(mapTent, "tent", Make("Tent", typeof(Tent)).GetComponent<Tent>());
            Set(mapTent, "nearGeneral", Make("Officer", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>());
            // OpenMap is found by its assembly-qualified name in the Game assembly and is used
            // through IClickable.
            openMap = (IClickable)Active("Map", tent.transform, System.Type.GetType("OpenMap, Game")).GetComponent<IClickable>();
            // These roots are activated last, after every field on them is set.
            foreach (GameObject go in new[] { cam, close, tent })
                go.SetActive(true);
        };
        changeLevel.LoadMainMenu(ChangeLevel.MainMenuStartPoint.NearMapTent, 1);
        Frames(64);

        // Level 0 is completed, so level 1 is the one to play and level 2 is hidden.
        Assert.False(levels[2].activeSelf);

        // A click on the map before the tent is entered does nothing.

        openMap.OnClick(ClickState.EndSingle);
        Frames(30);
        // Before mapTent.Open the click leaves the map camera off.
        Assert.False(CameraMoveMap.instance.enabled);
        mapTent.Open();
        openMap.OnClick(ClickState.EndSingle);
        Frames(110);
        Assert.True(CameraMoveMap.instance.enabled);
        // The camera has centred on level 1 at x 4, to two decimal places.
        Assert.Equal(4f, camera.transform.position.x, 2);
        Assert.True(CloseMap.instance.gameObject.activeSelf);

        Vector2 screen = camera.WorldToScreenPoint(levels[1].transform.position);
        // A tap is a touch that begins and then ends on level 1's screen point, after which the
        // touches are cleared.
        Input.SetTouches(new Touch { position = screen, phase = TouchPhase.Began });
        Frames(1);
        Input.SetTouches(new Touch { position = screen, phase = TouchPhase.Ended });
        Frames(1);
        Input.SetTouches();
        Frames(64);
        Assert.Equal("Battle 2", changeLevel.GetLevelName());
        changeLevel.LevelFinished();
        // Finishing the tapped level saves its index, 1, as the last completed one.
        Assert.Equal(1, changeLevel.GetLastCompletedLevelIndex);
        Assert.Empty(Errors);
    }

    private ChangeLevel BootToMenu()
    {
        ChangeLevel changeLevel = Boot("StartLogo", "MainMenu", "Intro", "Battle 2", "Battle 3");
        Frames(64);
        return changeLevel;
    }

    [Fact]
    public void StoryLevelLoadsWithItsPerksIsSavedWhenFinishedAndReturnsToTheMap()
    {
        ChangeLevel changeLevel = BootToMenu();
        PerkScriptable perk = ScriptableObject.CreateInstance<PerkScriptable>();
        LevelInfo level = new LevelInfo(LevelType.Story, "Battle 2", 2);

        // The index to save is given before loading, and LevelFinished stores it.
        changeLevel.SaveNextLevelOnFinish(level.LevelIndex);
        // The first list gives team 1's perks and the second gives team 2's, here none.
        changeLevel.AddLevelPerks(new List<PerkScriptable> { perk }, new List<PerkScriptable>());
        changeLevel.LoadLevel(level, 1);
        Frames(64);
        Assert.Equal("Battle 2", changeLevel.GetLevelName());
        Assert.Equal(new[] { perk }, changeLevel.GetTeamPerks(true).ToArray());
        Assert.Empty(changeLevel.GetTeamPerks(false));

        changeLevel.LevelFinished();
        changeLevel.LoadNextLevel();
        Frames(64);
        Assert.Equal(2, PlayerPrefs.GetInt(ChangeLevel.DemoSavePlayerPrefs));
        // MainMenu at boot, then the level, then MainMenu again: after a story level LoadNextLevel
        // returns to the map.
        Assert.Equal(new[] { "MainMenu", "Battle 2", "MainMenu" }, loaded);
        Assert.Equal(ChangeLevel.MainMenuStartPoint.Map, ChangeLevel.StartPoint);
    }

    [Fact]
    public void NextLevelOfAChainIsLoadedAndBecomesTheOneToSave()
    {
        ChangeLevel changeLevel = BootToMenu();
        LevelInfo third = new LevelInfo(LevelType.Level, "Battle 3", 3);
        // The second level chains to the third, with the index 3 listed alongside.
        LevelInfo second = new LevelInfo(LevelType.Level, "Battle 2", 2, third, new[] { 3 });

        changeLevel.SaveNextLevelOnFinish(2);
        changeLevel.LoadLevel(second, 1);
        Frames(64);
        changeLevel.LevelFinished();
        changeLevel.LoadNextLevel();
        // The repeated call comes while a load is under way, and the asserts show only one load of
        // Battle 3.
        changeLevel.LoadNextLevel();
        Frames(64);
        Assert.Equal("Battle 3", changeLevel.GetLevelName());

        changeLevel.LevelFinished();
        // Finishing the chained level saves 3, its own index.
        Assert.Equal(3, changeLevel.GetLastCompletedLevelIndex);
    }
}

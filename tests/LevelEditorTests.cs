/*
 * Drives the level editor through simulated taps. A camera, the MoveCamera and Menu singletons, an
 * ObjectsManager filled with prefabs, controllers and sprites, and an LECreateManager are built,
 * activated and given one frame. Choosing a kind and tapping world points places a tree, a fence
 * and a squad, which are checked in the manager's record list; destroying one removes its record.
 * Slot names and dates stored in PlayerPrefs are then written into save and load lists by
 * LECanvasManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>the level editor places a tree, a fence and a squad where tapped and records them; the save slots are listed.</summary>
public class LevelEditorTests : World
{
    static GameObject Prefab(string name, params System.Type[] components)
    {
        GameObject go = Make(name, components);
        go.SetActive(true);
        return go;
    }

    /// <summary>
    /// Converts a world point to screen space, then presses for one frame and releases for one
    /// more, so placement happens on release.
    /// </summary>
    static void Release(Camera camera, Vector2 world)
    {
        Input.SetMousePosition(camera.WorldToScreenPoint(world));
        Input.PressMouseButton(0);
        Frames(1);
        Input.ReleaseMouseButton(0);
        Frames(1);
    }

    /// <summary>A save or load list: child 0 the header, then slots with a button, a name and a date.</summary>
    static GameObject SlotList(int children)
    {
        // Each child gets a Button plus "Name" and "Date" texts. Child 0 stands as the header, so
        // a list of 4 holds 3 slots and a list of 5 holds 4.
        GameObject list = new GameObject("List");
        for (int i = 0; i < children; i++)
        {
            GameObject slot = new GameObject("Slot" + i, typeof(Button));
            slot.transform.SetParent(list.transform);
            new GameObject("Name", typeof(Text)).transform.SetParent(slot.transform);
            new GameObject("Date", typeof(Text)).transform.SetParent(slot.transform);
        }
        return list;
    }

    [Fact]
    public void TapsPlaceTreeFenceAndSquadAndRecordThemAndSlotsAreListed()
    {
        GameObject cam = Make("Camera", typeof(Camera));
        cam.tag = "MainCamera";
        cam.GetComponent<Camera>().orthographicSize = 5;
        // The camera and pause menu only gate the taps here: no pan, no menu open.
        MoveCamera.instance = Make("CameraMove", typeof(MoveCamera)).GetComponent<MoveCamera>();
        Menu.instance = Make("Menu", typeof(Menu)).GetComponent<Menu>();

        GameObject objects = Make("Objects", typeof(ObjectsManager));
        ObjectsManager manager = objects.GetComponent<ObjectsManager>();
        Set(manager, "treePrefab", Prefab("Tree", typeof(SpriteRenderer), typeof(Animator), typeof(LEDestoy)));
        Set(manager, "fencePrefab", Prefab("Fence", typeof(SpriteRenderer)));
        Set(manager, "fenceParent", Prefab("Fences", typeof(LEDestoy)));
        Set(manager, "soldierPrefab", Prefab("Soldier", typeof(SpriteRenderer), typeof(Animator)));
        Set(manager, "squadParent", Prefab("Squad", typeof(LEDestoy)));
        // The first tree and soldier controllers are kept so the placed objects can be checked by
        // reference against them.
        var oak = new RuntimeAnimatorController();
        Set(manager, "treeControllers", new[] { oak, new RuntimeAnimatorController(), new RuntimeAnimatorController() });
        Sprite straight = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero), slant = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        Set(manager, "fence0Sprites", new[] { straight, straight, straight });
        Set(manager, "fence45Sprites", new[] { slant, slant, slant });
        var pvt = new RuntimeAnimatorController();
        Set(manager, "team1SoldierControllers", new[] { pvt, new RuntimeAnimatorController(), new RuntimeAnimatorController(), new RuntimeAnimatorController() });

        GameObject editor = Make("Editor", typeof(LECreateManager));
        LECreateManager create = editor.GetComponent<LECreateManager>();
        cam.SetActive(true);
        objects.SetActive(true);
        editor.SetActive(true);
        Frames(1);

        create.SetNewCurrentObject(LECreateManager.CurrentObject.Tree);
        create.SetTreeType(LECreateManager.TreeType.Oak);
        Release(cam.GetComponent<Camera>(), new Vector2(1, 1));
        create.SetNewCurrentObject(LECreateManager.CurrentObject.Fence);
        Release(cam.GetComponent<Camera>(), new Vector2(-2, 0));
        create.SetNewCurrentObject(LECreateManager.CurrentObject.Squad);
        create.SetSoldiersCount(5);
        Release(cam.GetComponent<Camera>(), new Vector2(3, -1));
        // A tap at the top edge places nothing.
        Release(cam.GetComponent<Camera>(), new Vector2(3, 4));

        // The record list is held by reference, so its count after the later Destroy shows whether
        // the record was dropped.
        var placed = Get<List<ObjectsManager.LevelObject>>(manager, "levelObjects");
        Assert.Equal(new[] { ObjectsManager.ObjectKind.Tree, ObjectsManager.ObjectKind.Fence, ObjectsManager.ObjectKind.Squad }, placed.ConvertAll(o => o.Kind));
        Assert.True(new Vector3(1, 1, 0) == placed[0].Object.transform.position);
        Assert.Same(oak, placed[0].Object.GetComponent<Animator>().runtimeAnimatorController);
        Assert.True(new Vector3(-2, 0, 0) == placed[1].Position);
        // A single fence tap builds 14 pieces. The squad gets one child per soldier from
        // SetSoldiersCount(5).
        Assert.Equal(14, placed[1].Object.transform.childCount);
        Assert.Equal(5, placed[2].Object.transform.childCount);
        Assert.Same(pvt, placed[2].Object.transform.GetChild(0).GetComponent<Animator>().runtimeAnimatorController);

        // Removing a placed object drops its record.
        Object.Destroy(placed[0].Object);
        // Destroy completes at the end of the frame, so a frame must pass before the record count
        // drops.
        Frames(1);
        Assert.Equal(2, placed.Count);

        // The save and load lists show each slot's name and date; an empty slot cannot be loaded.
        PlayerPrefs.SetString("LELevelName0", "Ford");
        PlayerPrefs.SetString("LELevelDate0", "01.05.2024");
        PlayerPrefs.SetString("LELevelDate3", "02.05.2024");
        Make("Slots", typeof(SaveLoadLevel)).SetActive(true);
        LECanvasManager canvas = Make("Canvas", typeof(LECanvasManager)).GetComponent<LECanvasManager>();
        GameObject save = SlotList(4), load = SlotList(5);
        Set(canvas, "SaveGame", save); // as its Start finds them in the settings panel
        Set(canvas, "LoadGame", load);
        canvas.SetLevelsNamesAndDates();
        Text Label(GameObject list, int slot, int line) => list.transform.GetChild(slot).GetChild(line).GetComponent<Text>();
        Assert.Equal(new[] { "Ford", "Ford", "01.05.2024", "", "02.05.2024" }, new[] { Label(save, 1, 0).text, Label(load, 1, 0).text, Label(load, 1, 1).text, Label(load, 2, 1).text, Label(load, 4, 1).text });
        bool[] loadable = new bool[4];
        for (int i = 1; i <= 4; i++)
            loadable[i - 1] = load.transform.GetChild(i).GetComponent<Button>().interactable;
        // Only slots with stored data are loadable. Key 3 has a date but no name and is still
        // loadable.
        Assert.Equal(new[] { true, false, false, true }, loadable);
        Assert.Empty(Errors);
    }
}
